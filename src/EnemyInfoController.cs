/*
 * Fills an enemy info panel. It shows the plane preview built from the enemy's plane
 * configuration, or hides it when there is no enemy. It writes a minutes:seconds countdown into a
 * localized template and sets the username, rating and wins texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyInfoController : MonoBehaviour
{

    public Text countdown;
    public Text rating;
    public Text wins;
    public Text nickname;
    public PlanePreviewController preview;

    public void Show(PlaneController enemy, int time)
    {
        if (enemy != null)
        {
            Debug.Log(time + ": " + enemy.planeBuilder.engineId);
            preview.RefreshPlane(enemy.planeBuilder);
            preview.gameObject.SetActive(true);
        }
        else
        {
            Debug.Log(time + ": enemy is null");
            preview.gameObject.SetActive(false);
        }
        // time is in seconds; for example, 125 becomes 125/60 = 2 and 125%60 = 5, giving "02:05".
        string s = string.Format("{0:D2}:{1:D2}", time / 60, time % 60);
        countdown.text = string.Format(Localizator.s("enemy_countdown"), s);
    }

    public void SetUserData(string username, string rating, string wins)
    {
        this.rating.text = rating;
        this.wins.text = wins;
        this.nickname.text = username;
    }
}

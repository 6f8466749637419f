using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On the Constants.SCREEN_TEXT_PREFAB prefab: a short message shown at a world position.
/// </summary>
public class ScreenText : MonoBehaviour
{
    // Seconds the message stays.
    public float lifeTime = 1.5f;

    public static void Show(string text, Color color, Vector3 worldPos)
    {
        GameObject screenText = Instantiate(Resources.Load<GameObject>(Constants.SCREEN_TEXT_PREFAB));
        screenText.transform.position = worldPos;
        Text label = screenText.GetComponentInChildren<Text>();
        label.color = color;
        label.text = text;
        Destroy(screenText, screenText.GetComponent<ScreenText>().lifeTime);
    }
}

/*
 * Shows this notification, animated in, at most once per 120 seconds while in offline mode, and
 * stores the room id that TryConnect later hands to the network controller's opponent check before
 * hiding the notification.
 */
using UnityEngine;

public class MultiplayerNotificationMessage : MonoBehaviour
{
    private const float MIN_SHOW_DELAY = 120f;

    /// <summary>
    /// Starts one delay back so the first Show passes the cooldown even at time zero.
    /// </summary>
    private float lastShowed = -MIN_SHOW_DELAY;
    private string roomId = "d16f6ae2-b827-4d2e-a331-e18515dbdb67";

	public MultiplayerNotificationMessage(){}

	public void Show( string roomId ){

        if (GameControllerChooser.instance.isOfflineMode && !this.gameObject.activeSelf && lastShowed < Time.time - MIN_SHOW_DELAY)
        {
            lastShowed = Time.time;
            this.gameObject.SetActive(true);
            GetComponent<Animator>().Play("notification_in");
            this.roomId = roomId;
        }
	}

	public void Hide(){

		this.gameObject.SetActive(false);
	}

	public void TryConnect(){
		if (GameControllerChooser.instance.isOfflineMode)
        {
            NetworkGameController.instance.CheckActiveOpponent(roomId);
        }
		Hide ();
	}

}

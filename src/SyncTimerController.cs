/*
 * Shows the network game's countdown as minutes and seconds, and leaves the text blank once it
 * reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class SyncTimerController:MonoBehaviour {

	public Text timer;

	void Update() {
		if (NetworkGameController.instance.networkCounter > 0) {
            // For example, 125 shows as 02:05.
            timer.text = string.Format("{0:D2}:{1:D2}",
                NetworkGameController.instance.networkCounter / 60,
                NetworkGameController.instance.networkCounter % 60);
		} else {
			timer.text = string.Empty;
		}
	}

}

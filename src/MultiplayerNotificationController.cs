/*
 * Starting three seconds after Start and every three seconds after that, polls for opened rooms
 * while not in one and shows the message with the found room id. It connects first if not already
 * connected.
 */
using UnityEngine;
using Dordevel.Multiplayer;

public class MultiplayerNotificationController : MonoBehaviour {

    public MultiplayerNotificationMessage message;

	// Use this for initialization
	void Start () {
		message.Hide ();
		InvokeRepeating ("CheckOpponents", 3f, 3f);
		if (!WANetworkManager.instance.isConnected) {
			WANetworkManager.instance.Connect (false);
		}
	}

	void CheckOpponents() {
		Debug.Log ("Checking...");
		if (WANetworkManager.instance.roomId == null) {
			WANetworkManager.instance.CheckOpenedRooms (
				delegate(string roomId) {
					message.Show(roomId);
				}
			);
		}

	}
}

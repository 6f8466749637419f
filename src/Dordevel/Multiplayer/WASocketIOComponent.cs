/*
 * Configures the Socket.IO component from the network manager's settings before the base Awake
 * runs. It builds websocket URLs for the cloud and local hosts, sets the ping timing, and disables
 * auto connect so that the manager decides when to connect. It picks the local URL when
 * useLocalServer is set.
 */
using SocketIO;
using UnityEngine;

namespace Dordevel.Multiplayer
{
	public class WASocketIOComponent : SocketIOComponent
	{
        public bool IsConnected
        {
            get
            {
                return this.Socket.IsConnected;
            }
        }
        public override void Awake()
        {
            CloudURL = string.Format("ws://{0}/socket.io/?EIO=4&transport=websocket", WANetworkManager.instance.serverUrl);
            LocalURL = string.Format("ws://{0}/socket.io/?EIO=4&transport=websocket", WANetworkManager.instance.localServerUrl);

            PingInterval = 0.5f;
            PingTimeout = 1f;
            AutoConnect = false;

            UseLocal = WANetworkManager.instance.useLocalServer;
            Debug.Log("Connect to: " + (UseLocal ? LocalURL : CloudURL));
            base.Awake();
        }
	}
}

/*
 * Runs room-based multiplayer over a Socket.IO connection. It connects, authenticates with a
 * per-reset user id, joins or leaves rooms, and sends and receives room messages. Outgoing room
 * events are wrapped in a packet with a receiver and, when lockstep is requested, a target
 * lockstep time. Incoming events are either parsed at once or queued in commands and run from
 * Update once their local time arrives. Parsed events are dispatched by code to the players list,
 * the object manager and the synchronizer. A resync starts when an event arrives late or names an
 * object that cannot be found.
 */
using SocketIO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel.Multiplayer
{
    /// <summary>
    /// This is the main class. All user's interactions with networking are carried out through this class.
    /// </summary>
	public class WANetworkManager : MonoBehaviour {
        /// <summary>
        /// Events / callbacks
        /// </summary>
#region Events
        public delegate void OnConnectedToServerDelegate();
        /// <summary>
        /// Each callback is a single delegate field that is invoked only when it is not null;
        /// assigning with = replaces earlier subscribers, while += adds to them.
        /// </summary>
        public OnConnectedToServerDelegate OnConnectedToServer;
        public delegate void OnDisconnectedFromServerDelegate();
        public OnDisconnectedFromServerDelegate OnDisconnectedFromServer;
        public delegate void OnConnectedToRoomDelegate(string roomId);
        public OnConnectedToRoomDelegate OnConnectedToRoom;
        public delegate void OnRoomJoinFailedDelegate();
        public OnRoomJoinFailedDelegate OnRoomJoinFailed;
        public delegate void OnLeavedFromRoomDelegate();
        public OnLeavedFromRoomDelegate OnLeavedFromRoom;
        public delegate void OnPlayerEnterRoomDelegate(string userId);
        public OnPlayerEnterRoomDelegate OnPlayerEnterRoom;
        public delegate void OnPlayerExitRoomDelegate(string userId);
        public OnPlayerExitRoomDelegate OnPlayerExitRoom;
        public delegate void OnGameStartsDelegate(bool isFirstTime);
        public OnGameStartsDelegate OnGameStarts;
#endregion
        /// <summary>
        /// Settings
        /// </summary>
#region Settings
        [Tooltip("Game identifier to choose room at server.")]
        private string gameId = string.Empty;
        /// <summary>
        /// Host and port without a scheme; the socket component wraps it into a websocket URL in
        /// its own Awake, so changes made after that component exists do not affect the connection.
        /// </summary>
        public string serverUrl = "203.0.113.10:4567";
        public string localServerUrl = "203.0.113.10:4567";
        public bool autoConnect = true;
        /// <summary>
        /// Read by the socket component's Awake to choose localServerUrl over serverUrl.
        /// </summary>
        public bool useLocalServer = false;
        public bool enableLogging = false;
#endregion
        /// <summary>
        /// Singletone instance
        /// </summary>
#region Instance
        private static WANetworkManager m_Instance = null;
        /// <summary>
        /// Looks up the scene's manager on first use and caches it; it returns null when none
        /// exists, and the lookup is retried if the cached object has been destroyed, because Unity
        /// compares destroyed objects equal to null.
        /// </summary>
        public static WANetworkManager instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = FindObjectOfType<WANetworkManager>();
                }
                return m_Instance;
            }
        }
#endregion
        private WASocketIOComponent m_SocketIOComponent;
        private WALockStepSyncer m_LockStepSyncer;
        /// <summary>
        /// Seconds, by Time.time, between the last SendEvent and an acknowledgement callback; Reset
        /// sets it back to 0.
        /// </summary>
        public float ping { get; private set; }
        /// <value><c>true</c> if is offline mode; otherwise, <c>false</c>.</value>
        public bool isOfflineMode
        {
            get
            {
                return !isConnected;
            }
        }
        /// <value><c>true</c> if is connected; otherwise, <c>false</c>.</value>
        public bool isConnected
        {
            get
            {
                // False until Reset has created the socket component and while that socket is not
                // connected.
                if(m_SocketIOComponent != null && m_SocketIOComponent.IsConnected)
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Actual at room only, after "RoomConnected" event fired
        /// </summary>
        /// <value><c>true</c> if is master client; otherwise, <c>false</c>.</value>
        public bool isMasterClient { get; private set; }
        /// <summary>
        /// Switched to true after first "GameStarts" event
        /// </summary>
        /// <value><c>true</c> if is game started; otherwise, <c>false</c>.</value>
        public bool isGameStarted { get; private set; }

        public bool isReadyToPlay {
            get { 
                // In the chooser's offline mode this is true whatever the socket state; online it
                // needs a live connection, a synced synchronizer, and a lockstep syncer (created
                // in Start) that is ready to send.
                return GameControllerChooser.instance.isOfflineMode ||
                    (isConnected && WASynchronizer.instance.isSynced && m_LockStepSyncer != null && m_LockStepSyncer.IsReadyToSend);
            }
        }
        public string roomId { get; private set; }
        public string userId { get; private set; }

        /// <summary>
        /// Holds the pending SendStartGame run so that StartGameInRoom can restart it instead of
        /// stacking a second one.
        /// </summary>
        private Coroutine sendStartCoroutine = null;

		/// <summary>
		/// gameId is set before Reset so that an auth sent from Reset already carries it.
		/// </summary>
		public void Awake () {
            gameId = Constants.GAME_ID;
            Reset ();
		}

        /// <summary>
        /// Clears local session state, the shared synchronizer, player and object singletons, and
        /// the pending command queue, and makes sure a socket component exists; it neither leaves
        /// the room nor closes the socket, and roomId keeps its value.
        /// </summary>
        public void Reset() {
            // A new random userId is made on each reset, so the server sees this client as a new
            // player; when already connected, auth sends the new id at once, before any room request.
            userId = Utils.GetUUID ();
			ping = 0f;
            isMasterClient = false;
            isGameStarted = false;
            WASynchronizer.instance.Reset();
            WAPlayersController.instance.Reset();
            WAObjectsManager.instance.Reset ();
            commands.Clear();
			// Reusing an existing component keeps a live connection across resets; adding one runs
			// its Awake at once, which reads the URL and local-server settings from this manager.
			m_SocketIOComponent = GetComponent<WASocketIOComponent>();
			if (!m_SocketIOComponent){
				m_SocketIOComponent = gameObject.AddComponent<WASocketIOComponent>();
			}
            if (isConnected) Auth();
        }
		
		// Use this for initialization
		public void Start ()
        {
            // Server events are mapped to handlers here; room_message carries other clients'
            // packets, which go through the same parsing path as locally echoed ones.
            m_SocketIOComponent.On("connect", OnConnected);
			m_SocketIOComponent.On("error", OnConnectionError);
			m_SocketIOComponent.On("disconnect", OnConnectionClose);
            m_SocketIOComponent.On("room_joined", OnOtherPlayerRoomJoined);
			m_SocketIOComponent.On("room_left", OnOtherPlayerRoomLeft);
			m_SocketIOComponent.On("master_changed", OnMasterChanged);
			m_SocketIOComponent.On("room_message", OnMessageReceived);

            m_LockStepSyncer = GetComponent<WALockStepSyncer>();
			if (!m_LockStepSyncer){
				m_LockStepSyncer = gameObject.AddComponent<WALockStepSyncer>();
            }
            // The syncer receives the socket before any connect happens, so it is ready before a
            // room join calls StartSync.
            m_LockStepSyncer.Init (m_SocketIOComponent);
			if (autoConnect)
            {
                Connect();
			}
		}

        /// <summary>
        /// Connects to WA SocketIO Server
        /// </summary>
        /// <param name="withReset">Reset previous game and do clear start</param>
        public void Connect(bool withReset = false)
        {
            // Does nothing while connected, so withReset only takes effect when starting a new
            // connection; Auth follows from the connect handler.
            if (!isConnected)
            {
                if (withReset)
                {
                    Reset();
                }
                m_SocketIOComponent.Connect();
            }
        }

        /// <summary>
        /// Disconnects from WA SocketIO Server
        /// </summary>
        public void Disconnect()
        {
            // Pending lockstep commands and every coroutine on this behaviour, such as a pending
            // SendStartGame, are dropped before the socket closes; roomId and the game flags are
            // left unchanged.
            commands.Clear();
            StopAllCoroutines();
            m_SocketIOComponent.Close();
        }

        /// <summary>
        /// Sends user_id and package_id; the reply's first element is expected to have an id of
        /// in_room or not_in_room, and any other value is only logged, with no state change.
        /// </summary>
        private void Auth()
        {
            JSONObject data = new JSONObject();
            data.AddField("user_id", userId);
            data.AddField("package_id", gameId);
            Utils.Log("Start auth: " + data.ToString());
            m_SocketIOComponent.Emit("auth", data, (JSONObject e) =>
            {
                Utils.Log("Auth user: " + userId + ", result: " + e.ToString());
                string result = e[0].GetField("id").str;
                if (result != "not_in_room")
                {
                    if (result != "in_room")
                    {
                        Utils.LogError("Error when auth user");
                    }

                }
            });
        }

        /// <summary>
        /// Asks the server for open rooms and passes one, picked at random, to onHasRoom; with an
        /// empty list the callback is never called. With three ids, Random.Range(0, 3) yields 0, 1
        /// or 2, because its integer upper bound is exclusive.
        /// </summary>
        public void CheckOpenedRooms(System.Action<string> onHasRoom)
        {
            m_SocketIOComponent.Emit("get_rooms", null, (JSONObject e) =>
            {
                Debug.Log("Check result: " + e.ToString());

                if (e[0].GetField("room_ids").list.Count > 0)
                {
                    string roomId = e[0].GetField("room_ids").list[Random.Range(0, e[0].GetField("room_ids").list.Count)].str;
                    Debug.Log("Has room " + roomId);
                    onHasRoom.Invoke(roomId);
                }

            });
        }

        /// <summary>
        /// Wraps data in a packet that names the receiver. With atLockstep, the stamp is added to
        /// the caller's data object and equals the syncer's LockStepTime plus CommandDelay, floored
        /// at 40. For example, LockStepTime 1000 and CommandDelay 25 give 1040.
        /// </summary>
        private void SendEvent(string eventName, JSONObject data = null, bool atLockstep = true, bool returnToSender = false, Receiver reciever = Receiver.all)
        {
            JSONObject packet = new JSONObject();
            packet.AddField("receiver", reciever.ToString());
            if (data != null)
            {
                if (atLockstep)
                {
                    data.AddField("atLockstep", (int)(m_LockStepSyncer.LockStepTime + Mathf.Max(40f, m_LockStepSyncer.CommandDelay)));
                }
                packet.AddField("data", data);
            }
            // Ping is timed from the most recent send; each acknowledgement sets ping from
            // whatever pingStart holds when it arrives.
            pingStart = Time.time;
            m_SocketIOComponent.Emit(eventName, packet, (JSONObject e) =>
            {
                ping = Time.time - pingStart;
            });
            // hack for webgl - returns to sender message not processed due to error
            if (returnToSender)
            {
                OnMessageReceivedJson(packet);
            }
        }

        private float pingStart;

        /// <summary>
        /// Online, a send is refused outside a room, and a lockstep send is refused until the
        /// syncer is ready; both cases only log and drop the event. Offline mode skips both checks.
        /// returnToSender defaults to true here, so the sender also handles its own event.
        /// </summary>
        public void SendEventToRoom(RoomEvents eventName, JSONObject data = null, bool atLockstep = true, bool returnToSender = true, Receiver receiver = Receiver.all)
        {
            if (!GameControllerChooser.instance.isOfflineMode && roomId == null)
            {
                Utils.LogError("You can't send room messages if not in room");
                return;
            }
            if (!GameControllerChooser.instance.isOfflineMode && !m_LockStepSyncer.IsReadyToSend && atLockstep)
            {
                Utils.Log("LockStep not ready yet.");
                return;
            }
            if (data == null)
            {
                data = new JSONObject();
            }
            // ParseMessage reads this code on every receiving side to choose its case.
            data.AddField("event", (int)eventName);
            SendEvent("room_message", data, atLockstep, returnToSender, receiver);
        }

        /// <summary>
        /// Packs an object RPC as a message room event; hashCode is the key that ParseMessage reads
        /// back as the instance id.
        /// </summary>
        public void SendRPC(string objectId, int msgCode, string msgData, bool returnToSender = true, bool atLockstep = true)
        {
            JSONObject d = new JSONObject();
            d.AddField("hashCode", objectId);
            d.AddField("msgCode", msgCode);
            d.AddField("msgData", msgData);
            WANetworkManager.instance.SendEventToRoom(RoomEvents.message, d, atLockstep, returnToSender, Receiver.all);
        }

        /// <summary>
        /// Connects to specific room or joins to random one.
        /// </summary>
        /// <param name="roomId">WA server room ID (optional).</param>
        public void ConnectToRoom(string roomId = null)
        {
            // A null or empty id asks the server to find a room sized for Constants.MAX_PLAYERS;
            // any other id joins that room. Both replies go to OnRoomJoined.
            if (roomId == null || roomId == string.Empty)
            {
                Utils.Log("Connecting to random room");
                JSONObject data = new JSONObject();
                data.AddField("max_players", Constants.MAX_PLAYERS);
                m_SocketIOComponent.Emit("find_room", data, OnRoomJoined);
            }
            else {
                Utils.Log("Connecting to room: " + roomId);
                JSONObject data = new JSONObject();
                data.AddField("room_id", roomId);
                m_SocketIOComponent.Emit("join", data, OnRoomJoined);
            }
        }

        public void LeaveRoom()
        {
            // Does nothing when not in a room.
            if (roomId != null)
            {
                Utils.Log("Exit from room: " + roomId);
                // The local player's objects are released before leaving. Lockstep stops so
                // nothing more gets scheduled, and the room's pending commands are dropped.
                WAObjectsManager.instance.OnOwnerDisconnected(userId);
                m_LockStepSyncer.StopSync();
                commands.Clear();
                m_SocketIOComponent.Emit("leave", (JSONObject e) =>
                {
                    if (OnLeavedFromRoom != null)
                    {
                        OnLeavedFromRoom();
                    }
                });
                // roomId is cleared right after the emit rather than in the reply, so room
                // messages are ignored from here on; OnLeavedFromRoom fires later, from the
                // server's acknowledgement.
                roomId = null;
                isMasterClient = false;
                isGameStarted = false;
                WASynchronizer.instance.StopSync();
            }
        }

        /// <summary>
        /// Only the master client inside a room can start a game; a repeated call restarts the
        /// delayed send.
        /// </summary>
        public void StartGameInRoom()
        {
            if (isMasterClient && roomId != null)
            {
                if (sendStartCoroutine != null)
                {
                    StopCoroutine(sendStartCoroutine);
                }
                sendStartCoroutine = StartCoroutine(SendStartGame());
            }
        }

        /// <summary>
        /// Waits one second and then until isReadyToPlay, then checks master and room again, since
        /// either may change during the wait. isFirstTime is true only until this client has parsed
        /// a start event, so a restart for a late joiner sends false.
        /// </summary>
        private IEnumerator SendStartGame()
        {
            yield return new WaitForSeconds(1f);
            yield return new WaitUntil(() => { return isReadyToPlay; });
            if (isMasterClient && roomId != null)
            {
                Utils.Log("Send StartGameInRoom");
                JSONObject data = new JSONObject();
                data.AddField("isFirstTime", !isGameStarted);
                SendEventToRoom(RoomEvents.start, data, true, true);
                JSONObject roomStatus = new JSONObject();
                roomStatus.AddField("status", (int)RoomStatus.start);
                // Also reports the start status to the server; the reply is ignored.
                m_SocketIOComponent.Emit("room_status", roomStatus, (JSONObject e) =>
                {
                    
                });
            }
        }

        /// <summary>
        /// Auth runs on every connect, so the server learns the current userId after reconnects as
        /// well.
        /// </summary>
        private void OnConnected(SocketIOEvent e) {
            Utils.Log("Connected to server");
            if (OnConnectedToServer != null)
            {
                OnConnectedToServer();
            }
            Auth();
		}

		private void OnConnectionError(SocketIOEvent e) {
		}

		/// <summary>
		/// The room, master and game flags are left untouched here.
		/// </summary>
		private void OnConnectionClose(SocketIOEvent e) {
			Utils.Log("Disconnected from server");
            if (OnDisconnectedFromServer != null)
            {
                OnDisconnectedFromServer();
            }
        }

        private void OnMessageReceived(SocketIOEvent e) {
            OnMessageReceivedJson(e.EventData);
		}

        /// <summary>
        /// Ignored outside a room, in offline mode, and when the packet has no data. Data without
        /// atLockstep is parsed at once. Otherwise the lateness is the stamp minus the syncer's
        /// LockStepTime, and that amount divided by 100 is added to Time.time as the due time; a
        /// stamp 40 ahead queues the command 0.4 s ahead.
        /// </summary>
        private void OnMessageReceivedJson(JSONObject data)
        {
            if (roomId == null)
            {
                return;
            }
            // LockStep
            if (!GameControllerChooser.instance.isOfflineMode && data.HasField("data"))
            {
                if (data.GetField("data").HasField("atLockstep"))
                {
                    long time = (long)data.GetField("data").GetField("atLockstep").n;
                    // Check Late
                    long time_late = time - m_LockStepSyncer.LockStepTime;
                    // A lateness of zero or less counts as missed and the event is dropped; a
                    // resync starts only if the client was synced, otherwise nothing happens.
                    if (time_late <= 0)
                    {
                        // LAG
                        if (WASynchronizer.instance.isSynced)
                        {
                            WASynchronizer.instance.StartResync();
                            Utils.LogError("Missed Event (LAG):" + time_late);
                        }
                    }
                    else
                    {
                        float actionTime = time_late / 100f;
                        commands.Add(new Command(Time.time + actionTime, data.GetField("data")));
                    }
                }
                else
                {
                    ParseMessage(data.GetField("data"));
                }
            }
        }

        /// <summary>
        /// Waits in unscaled real time, so the delay holds even when timeScale is zero; it starts a
        /// resync only if the synchronizer is still not synced at that point.
        /// </summary>
        public IEnumerator StartSyncTimeout(float delay)
        {
            yield return new WaitForSecondsRealtime(delay);
            if (!WASynchronizer.instance.isSynced)
            {
                Utils.Log("Start Resync Timeout");
                WASynchronizer.instance.StartResync();
            }
        }

        /// <summary>
        /// Lockstep events in arrival order, each pairing a local due time with its data; Reset,
        /// Disconnect and LeaveRoom clear it.
        /// </summary>
        public List<Command> commands = new List<Command>();
        void Update()
        {
            ProcessMessageAtLockstep();
        }

        /// <summary>
        /// Finds the first due command in list order, parses it, removes it, and then rescans from
        /// the start, because the list changed during the foreach; it returns once no command is
        /// due. Several due commands therefore run in list order within one frame.
        /// </summary>
        private void ProcessMessageAtLockstep()
        {
            // Process Message at LockStep
            foreach (Command command in commands)
            {
                if (command.atTime <= Time.time)
                {
                    ParseMessage(command.data);
                    commands.Remove(command);
                    ProcessMessageAtLockstep();
                    return;
                }
            }
        }

        /// <summary>
        /// Reads the event code and the optional hashCode instance id, then dispatches on the code.
        /// Only the input and message cases can set success to false, when their object is not
        /// found, and that starts a resync.
        /// </summary>
        private void ParseMessage(JSONObject eventData)
        {
            int actionCode = (int)eventData.GetField("event").n;
            string instanceId = null;
            if (eventData.HasField("hashCode"))
            {
                instanceId = eventData.GetField("hashCode").str;
            }
            bool success = true;
            switch (actionCode)
            {
                case (int)RoomEvents.start:
                    // OnGameStarts fires only for the first start seen since a reset or leave;
                    // isGameStarted is set even when no one is subscribed.
                    if (!isGameStarted && OnGameStarts != null)
                    {
                        bool isFirstTime = eventData.GetField("isFirstTime").b;
                        OnGameStarts(isFirstTime);
                    }
                    isGameStarted = true;
                    break;
                case (int)RoomEvents.input:
                    // Inputs that arrive before this client is ready are dropped without a resync.
                    if (isReadyToPlay)
                    {
                        success = WAObjectsManager.instance.ProcessInputForObject(instanceId, eventData.GetField("inputEvent"));
                    }
                    break;
                case (int)RoomEvents.addOpject:
                    string owner = eventData.GetField("owner").str;
                    string prefab = eventData.GetField("prefab").str;
                    var data = eventData.GetField("objData");
                    Debug.Log("Create " + prefab + "/" + owner);
                    WAObjectsManager.instance.OnInstantiateConfirmed(prefab, owner, instanceId, data);
                    WASynchronizer.instance.CheckSynced();
                    break;
                case (int)RoomEvents.message:
                    success = WAObjectsManager.instance.ProcessRPCForObject(instanceId, eventData);
                    break;
                case (int)RoomEvents.syncRequest:
                    WASynchronizer.instance.OnResyncInited();
                    break;
                case (int)RoomEvents.syncResponse:
                    long clientSyncCounter = (long)eventData.GetField("version").n;
                    WASynchronizer.instance.CheckSynced(clientSyncCounter);
                    break;
                case (int)RoomEvents.syncResponseWithResult:
                    long syncVersion = (long)eventData.GetField("version").n;
                    string clientId = eventData.GetField("clientId").str;
                    // Only responses matching the current sync counter are recorded. Once every
                    // listed player reports that version, masterSynced is broadcast and echoed
                    // back here, where it runs Sync. For example, with counter 5 and players A and
                    // B, both responses set their versions to 5, and then IsAllPlayersSynced(5) is
                    // true.
                    if (WASynchronizer.instance.syncCounter == syncVersion)
                    {
                        WAPlayersController.instance.SyncPlayerToVersion(clientId, syncVersion);
                        if (WAPlayersController.instance.IsAllPlayersSynced(syncVersion))
                        {
                            SendEventToRoom(RoomEvents.masterSynced);
                        }
                    }
                    break;
                case (int)RoomEvents.masterSynced:
                    WASynchronizer.instance.Sync();
                    break;
                case (int)RoomEvents.playerList:
                    WAPlayersController.instance.OnPlayersListRecieved(eventData);
                    break;
                default:
                    break;
            }
            if (!success)
            {
                Debug.Log("Start Resync Object not found " + instanceId);
                WASynchronizer.instance.StartResync();
            }
        }

        /// <summary>
        /// The join counts as a success when the first reply element has room_id. The client then
        /// records the room and master flag, resets the player list to itself, registers itself as
        /// an object owner, starts lockstep, and fires OnConnectedToRoom.
        /// </summary>
        private void OnRoomJoined(JSONObject e) {
			Utils.Log("Joined to room " + e.ToString());
			if (e.Count > 0 && e[0].HasField("room_id")) {
				roomId = e[0].GetField("room_id").str;
				isMasterClient = e[0].GetField("is_master").b;
                WAPlayersController.instance.OnRoomJoined();
                WAObjectsManager.instance.OnOwnerConnected(userId);
                m_LockStepSyncer.StartSync();
                if (OnConnectedToRoom != null)
                {
                    OnConnectedToRoom(roomId);
                }
			} else {
				Utils.LogError("Unable to join to room.");
                if (OnRoomJoinFailed != null)
                {
                    OnRoomJoinFailed();
                }
            }
		}

		/// <summary>
		/// Ignored outside a room. The master resends the whole player list so that every client
		/// rebuilds it; if the game is running, the master also restarts it so the newcomer gets a
		/// start event.
		/// </summary>
		private void OnOtherPlayerRoomJoined(SocketIOEvent e) {
            if (roomId != null)
            {
                Utils.Log("OnOtherPlayerRoomJoined: " + e.EventName + " " + e.EventData);
                string clientId = e.EventData.GetField("client_id").str;
                WAObjectsManager.instance.OnOwnerConnected(clientId);
                WAPlayersController.instance.OnOtherPlayerRoomJoined(clientId);
                if (isMasterClient)
                {
                    WAPlayersController.instance.SendPlayerList();
                    if (isGameStarted)
                    {
                        StartGameInRoom();
                    }
                }
                if (OnPlayerEnterRoom != null)
                {
                    OnPlayerEnterRoom(clientId);
                }
            }
        }

		/// <summary>
		/// The player leaves the list before its objects are released; the master then broadcasts
		/// the shortened list.
		/// </summary>
		private void OnOtherPlayerRoomLeft(SocketIOEvent e) {
            if (roomId != null)
            {
                Utils.Log("OnOtherPlayerRoomLeft: " + e.EventName + " " + e.EventData);
                string playerId = e.EventData.GetField("client_id").str;
                WAPlayersController.instance.OnOtherPlayerRoomLeft(playerId);
                WAObjectsManager.instance.OnOwnerDisconnected(playerId);
                if (isMasterClient)
                {
                    WAPlayersController.instance.SendPlayerList();
                }
                if (OnPlayerExitRoom != null)
                {
                    OnPlayerExitRoom(playerId);
                }
            }
        }

        /// <summary>
        /// The master role is recomputed from the new master id, so this client can gain or lose it
        /// here.
        /// </summary>
        private void OnMasterChanged(SocketIOEvent e) {
            if (roomId != null)
            {
                Utils.Log("OnMasterChanged: " + e.EventName + " " + e.EventData);
                string master_id = e.EventData.GetField("master_id").str;
                isMasterClient = (master_id == userId);
            }
        }
	}
}

/*
 * Runs an online match as a state machine over GameStates, driven by WANetworkManager events wired
 * in Awake and by polling in Update. StartGame clears the scene, starts a timeout that falls back
 * to an offline game, and connects. After a room is joined, each side sends its nickname and then
 * a ready message, and the master client starts the room once the opponent is ready. When the
 * network reports the first game start, a four-second countdown runs before FinalStart sets the
 * state to playing and calls the stored start callback. CheckActiveOpponent reuses the same
 * connection path in the checkingOpponent state to test whether a given room can still be joined,
 * and StopGame tears the match down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dordevel.Multiplayer;

public class NetworkGameController : IGameController
{
    public enum GameStates
    {
        init,
        waitToConnect,
        connectedToServer,
        connectedToRoom,
        leftFromRoom, // больше не используется
        pendingPlaying,
        playing,
        checkingOpponent
    }
    public GameStates state { get; private set; }

    /// <summary>
    /// Handle to the timeout coroutine, stopped when the countdown begins or the game stops.
    /// Otherwise it ends the online attempt.
    /// </summary>
    private Coroutine startTimeout;
    private System.Action m_OnStarted;

    /// <summary>
    /// Seconds left on the timeout, counted down once per second and reset to 0 when the network
    /// start arrives.
    /// </summary>
    public int networkCounter;
    /// <summary>
    /// Room id requested by CheckActiveOpponent, cleared after a normal connection or when the
    /// no-opponent dialog shows.
    /// </summary>
    string forceToRoomId;
    public MenuScreenController menuScreenController;
    public bool isInRoom;

    /// <summary>
    /// Handshake flags for the current room, reset on connecting or joining so that every room
    /// repeats the ready and map steps.
    /// </summary>
    bool isOpponentReady;
    bool isReadySend;
    bool isMapSetted;
    bool isPlaneStartCreating;


    private static NetworkGameController m_Instance = null;
    public static NetworkGameController instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<NetworkGameController>();
            return m_Instance;
        }
    }


    void Awake()
    {
        state = GameStates.init;

        // Only the waiting and checking states react to a server connection, so a connection event
        // at any other time doesn't restart the room flow.
        WANetworkManager.instance.OnConnectedToServer += delegate
        {
            if (state == GameStates.waitToConnect || state == GameStates.checkingOpponent)
                OnConnectedToServer();
        };

        WANetworkManager.instance.OnConnectedToRoom += delegate (string roomId)
        {
            OnJoinedToRoom(roomId);
        };

        WANetworkManager.instance.OnRoomJoinFailed += delegate
        {
			Debug.Log("OnRoomJoinFailed");
            ShowNoOpponentDialog();
        };

        WANetworkManager.instance.OnLeavedFromRoom += delegate
        {
            isInRoom = false;
            // Returning to init stops both polling branches in Update.
            state = GameStates.init;
        };

        WANetworkManager.instance.OnPlayerEnterRoom += delegate (string userId)
        {
            lastConnectedEnemyId = userId;
        };

        // Both cases resend the nickname without the first-time flag, so no joined notice repeats,
        // but only the first start runs the countdown.
        WANetworkManager.instance.OnGameStarts += delegate (bool firstTime)
        {
            networkCounter = 0;
					          NetworkSync.instance.SendNickname(false);
					          Debug.Log("OnGameStarts "+firstTime);
            if (firstTime)
            {
                StartGameCountdown();
            }
            else
            {
                // Переподключение
            }
        };

        WANetworkManager.instance.OnPlayerExitRoom += delegate (string userId)
        {
            PlaneController enemy = GameControllerChooser.instance.gameController.GetPlaneOf(userId);
            string nickname = userId;
            if (enemy != null)
                nickname = enemy.planeInput.nickname;
            MessageBus.Send(MessageBus.Params.aimMessage, string.Format(Localizator.s("player_left"), nickname));

            // When fewer than two players remain during play, the match finishes, and the argument
            // is true when the player who left isn't this user.
            if (WAPlayersController.instance.players.Count < 2 && state == GameStates.playing)
            {
                GameScreenController.instance.OnGameFinished(userId != WANetworkManager.instance.userId);
            }
        };
    }

    void ShowNoOpponentDialog()
    {
        // Leaving and clearing forceToRoomId means a later connection isn't forced back into the
        // same room.
        WANetworkManager.instance.LeaveRoom();

        forceToRoomId = null;
        Dordevel.UI.PopupBuilder pb = Dordevel.UI.PopupBuilder.Create()
                    .SetTitle("")
                    .SetText(Localizator.s("no_opponent"))
                    .SetFirstButton(Localizator.s("ok"), () =>
                    {
                        Dordevel.UI.Popup.Hide();
                    }, null, null)
                    .SetCanBackgroundClose(true);
        Dordevel.UI.Popup.Show(pb);
    }

    /// <summary>
    /// In connectedToRoom, ready is sent once, and the master client moves to pendingPlaying when
    /// the opponent is ready and two players are present. In pendingPlaying, the master sends the
    /// map id first. Every client creates its own plane once isMapSetted is true, which it becomes
    /// either here or through MapChanged.
    /// </summary>
    void Update()
    {
        if (state == GameStates.pendingPlaying)
        {
            if (WANetworkManager.instance.isReadyToPlay)
            {
                if (!isMapSetted)
                {
                    // Master client set map
                    if (WANetworkManager.instance.isMasterClient)
                    {
                        isMapSetted = true;
                        
                        NetworkSync.instance.SendSetMap(MapController.instance.GetCurrentMapId());
                    }
                }
                else
                {
                    if (!isPlaneStartCreating)
                    {
                        isPlaneStartCreating = true;
                        PlaneFactory.CreatePlane(WAPlayersController.instance.FindPlayer(WANetworkManager.instance.userId), WANetworkManager.instance.userId, false, PlayerInfo.GetPlane(), null);
                    }
                }
            }
        }

        if(state == GameStates.connectedToRoom)
        {
            if (WANetworkManager.instance.isReadyToPlay)
            {
                if(!isReadySend)
                {
                    isReadySend = true;
                    NetworkSync.instance.SendReady();
                }
                if (isOpponentReady)
                {
                    if(WAPlayersController.instance.players.Count >= 2 && WANetworkManager.instance.isMasterClient)
                    {
                        state = GameStates.pendingPlaying;
                        StartGameInRoom();
                    }
                }
            }
        }
    }

    public void SetOpponentReady()
    {
        isOpponentReady = true;
    }

    /// <summary>
    /// Runs when a setMap message arrives, and setting isMapSetted lets non-master clients reach
    /// plane creation in Update.
    /// </summary>
    public void MapChanged(MapInfo map)
    {
        isMapSetted = true;
        if (playerPlanes != null)
        {
            for(int i = 0; i < playerPlanes.Count; i++)
            {
                playerPlanes[i].planeInput.SetMapBounds(map.bounds);
            }
        }
    }

    /// <summary>
    /// In the normal flow it resets the handshake and clears the nickname table, then either
    /// requests a room or, if a room id already exists, carries on as if just joined. In
    /// checkingOpponent it only clears objects and requests forceToRoomId, and OnJoinedToRoom
    /// decides the outcome.
    /// </summary>
    void OnConnectedToServer()
    {
        if(state != GameStates.checkingOpponent)
        {
            isOpponentReady = false;
            isReadySend = false;
            state = GameStates.connectedToServer;
            userNicks.Clear();
            if (WANetworkManager.instance.roomId == null)
            {
                WAObjectsManager.instance.Clear();
                WANetworkManager.instance.Reset();
                WANetworkManager.instance.ConnectToRoom(forceToRoomId);
            }
            else
            {
                OnJoinedToRoom(WANetworkManager.instance.roomId);
            }
            forceToRoomId = null;
        }
        else
        {
            WAObjectsManager.instance.Clear();
            WANetworkManager.instance.ConnectToRoom(forceToRoomId);
        }
    }


    /// <summary>
    /// While checking, joining the requested room restarts online play through the menu, and
    /// landing in any other room shows the no-opponent dialog.
    /// </summary>
    void OnJoinedToRoom(string roomId)
    {
        isInRoom = true;
        if(state != GameStates.checkingOpponent)
        {
            state = GameStates.connectedToRoom;
            isPlaneStartCreating = false;
            isMapSetted = false;
            NetworkSync.instance.SendNickname(true);
            WASynchronizer.instance.Sync();
        }
        else if(roomId == forceToRoomId)
        {
			 Debug.Log(forceToRoomId + "==" + roomId);
            GameScreenController.instance.StopGame(false);
            MenuController.instance.ClearStack();
            menuScreenController.ButtonPlay(MatchInfo.ConnectionType.Online);
            GameScreenController.instance.TappedOnStart();
        }
        else
        {
					          Debug.Log(forceToRoomId + "!=" + roomId);
            ShowNoOpponentDialog();
        }
    }

    /// <summary>
    /// Objects flagged isSceneObject survive, and every other MultiplayerObject found is destroyed
    /// along with the player planes.
    /// </summary>
    void RemoveObjects()
    {
        if (playerPlanes != null)
        {
            for (int i = 0; i < playerPlanes.Count; i++)
            {
                Destroy(playerPlanes[i].gameObject);
            }
            playerPlanes.Clear();
        }
        
        MultiplayerObject[] multiplayerObjects = FindObjectsOfType<MultiplayerObject>();
        for (int i = 0; i < multiplayerObjects.Length; i++)
        {
            if(!multiplayerObjects[i].isSceneObject)
                Destroy(multiplayerObjects[i].gameObject);
        }
    }


    public void CheckActiveOpponent(string roomId)
    {
        // The state is set before connecting so that the server-connection handler accepts the
        // later event.
        state = GameStates.checkingOpponent;
        forceToRoomId = roomId;

        if (WANetworkManager.instance.isConnected)
        {
            state = GameStates.checkingOpponent;
            OnConnectedToServer();
        }
        else
        {
            WANetworkManager.instance.Connect(withReset: false);
        }
    }

    public override void StartGame(MatchInfo matchInfo, System.Action onStarted)
    {
        m_OnStarted = onStarted;

        RemoveObjects();
        MapController.instance.GenerateMap(-1);
        MapController.instance.KillAnimations();
        MapController.instance.StartGamePrepareAnimation();
        state = GameStates.init;

        // A previous timeout is stopped first so that only one can fire.
        if (startTimeout != null)
            StopCoroutine(startTimeout);
        startTimeout = StartCoroutine(StartTimeoutCoroutine(Constants.MULTIPLAYER_TIMEOUT));

        if (WANetworkManager.instance.isConnected)
        {
            // Объединили создание комнаты и обработку подключения в одну функцию
            OnConnectedToServer();
        }
        else
        {
            state = GameStates.waitToConnect;
            WANetworkManager.instance.Connect(withReset: false);
        }
    }

    /// <summary>
    /// With a timeout of 30, networkCounter is set to 30, then drops to 29 before the first
    /// one-second wait and reaches 0 before the last. On expiry the game stops and restarts offline
    /// with simulateOnline set, which gives one bot at multiplayer difficulty.
    /// </summary>
    IEnumerator StartTimeoutCoroutine(float timeout)
    {
        networkCounter = (int)timeout;
        for(int i = 0; i < timeout; i++)
        {
            networkCounter--;
            yield return new WaitForSeconds(1);
        }
        
        networkCounter = 0;
        GameScreenController.instance.StopGame(false);
        OfflineGameController.instance.simulateOnline = true;
        MenuScreenController.instance.ButtonPlayOffline();
    }

    void StartGameInRoom()
    {
        WANetworkManager.instance.StartGameInRoom();
    }

	   // Начало старта игры
    string lastConnectedEnemyId = string.Empty;
    public void StartGameCountdown()
    {
        // The network start has arrived, so the fallback timeout must not fire during the
        // countdown.
        if (startTimeout != null)
            StopCoroutine(startTimeout);

        state = GameStates.pendingPlaying;
        StartCoroutine(WaitForStart(4));
    }
    /// <summary>
    /// With seconds set to 4, the enemy timer shows 3, 2, 1 and 0 one second apart, and then
    /// FinalStart runs.
    /// </summary>
    IEnumerator WaitForStart(int seconds)
    {
        for (int i = seconds - 1; i >= 0; i--)
        {
            GameScreenController.instance.ShowEnemyInfoTimer(GameControllerChooser.instance.gameController.GetPlaneOf(lastConnectedEnemyId), i);
            yield return new WaitForSeconds(1f);
        }
        
        FinalStart();
    }

	   // Конец старта игры
    private void FinalStart()
    {
        // The state becomes playing only here, which enables the player-left rule in
        // OnPlayerExitRoom, and m_OnStarted must already have been set by StartGame.
        GameScreenController.instance.ShowEnemyInfoTimer(GameControllerChooser.instance.gameController.GetPlaneOf(lastConnectedEnemyId), -1);
        MapController.instance.StartGame();
        state = GameStates.playing;
        MatchStat.instance.StartGame();
        m_OnStarted();
        Invoke("MissionShow", 1f);
    }

    void MissionShow()
    {
        Missions.SetCompleted(Constants.MISSION_ONLINE_MAP_ + MapController.instance.GetCurrentMapId());
    }

    public override void StopGame(System.Action onStopped)
    {
        RemoveObjects();
        // Coroutines are stopped before leaving the room so that no countdown or timeout runs
        // after teardown, and onStopped must be non-null.
        if (startTimeout != null)
            StopCoroutine(startTimeout);
        StopAllCoroutines();
        WANetworkManager.instance.LeaveRoom();
        state = GameStates.init;
        onStopped();
    }
}

/*
 * Tests online play at two levels: separate game clients driven by text commands through a room
 * server, and the scene in this process joined to a room server with room messages injected
 * straight into the network manager. Client commands are "tap", "wait" and "quit", and each check
 * waits, up to a limit, for a line in the client's output. The in-process tests cover when
 * lockstep commands run, how a room resyncs, how planes look when their owner drops, and joining a
 * room that no longer exists. One class has no room server and checks that matchmaking falls back
 * to an offline bot match.
 */
using System.Reflection;
using Dordevel.Multiplayer;
using UnityEngine;
using Xunit;

public class OnlineMatchTests
{
    [Fact]
    public void TwoClientsPlayThroughTheRoomServerAndTheOneWhoStaysWins()
    {
        // The using blocks dispose in reverse order, so both clients close before the server they
        // connect to.
        using (var server = new GameTest.RoomServer())
        using (var a = new GameTest.Client(server.port))
        using (var b = new GameTest.Client(server.port))
        {
            // Both clients get the same commands, so both enter matchmaking and can be paired.
            foreach (GameTest.Client client in new[] { a, b })
            {
                client.Send("wait 1");
                client.Send("tap play_online");
                client.Send("tap start");
            }
            // WaitForMatch returns the captured group, which here is each player's nickname, for
            // finding it later in the other client's output.
            string nickA = a.WaitForMatch(@"Send nick (\w+)", 20);
            string nickB = b.WaitForMatch(@"Send nick (\w+)", 20);
            // The first check waits longer because it covers matchmaking; by then the second
            // client's countdown should be at or near its end, so it gets less time.
            Assert.True(a.WaitFor("Battle starts in 00:00", 40));
            Assert.True(b.WaitFor("Battle starts in 00:00", 10));
            // Each sees the other's plane in the match table under the other's nickname.
            Assert.True(a.WaitFor(". " + nickB, 5));
            Assert.True(b.WaitFor(". " + nickA, 5));

            // Play starts a second after the countdown's 00:00; a player who leaves before that ends no match.
            b.Send("wait 2");
            b.Send("quit");
            Assert.True(a.WaitFor(nickB + " left the battle", 10));
            Assert.True(a.WaitFor("[ui] Result: Victory!", 5));
        }
    }

    [Fact]
    public void AWaitingPlayerIsInvitedAndJoinedFromTheMenu()
    {
        using (var server = new GameTest.RoomServer())
        using (var host = new GameTest.Client(server.port))
        using (var guest = new GameTest.Client(server.port))
        {
            host.Send("tap play_online");
            host.Send("tap start");
            // The client's output is the failure message, so a missed invite shows what the guest
            // logged.
            Assert.True(guest.WaitFor("[anim] invite: notification_in", 20), guest.output);
            guest.Send("tap invite_join");
            Assert.True(guest.WaitFor("Battle starts in 00:00", 30));
            Assert.True(host.WaitFor("Battle starts in 00:00", 10));
        }
    }
}

/// <summary>The online paths in this process: the scene joined to a room server started for the test, in real time.</summary>
public class OnlineRulesTests : GameTest, IClassFixture<GameTest.RoomServer>
{
    /// <summary>
    /// The class fixture shares one room server across every test here, and its port gives the
    /// scene's address; real time is needed because the network work runs at wall-clock pace.
    /// </summary>
    public OnlineRulesTests(RoomServer server) : base("127.0.0.1:" + server.port)
    {
        PlayerLoop.realTime = true;
    }

    public override void Dispose()
    {
        base.Dispose();
        // Switched back so later tests run on simulated time again.
        PlayerLoop.realTime = false;
    }

    void JoinARoom()
    {
        scene.Tap("play_online");
        scene.Tap("start");
        // Both the room id and the ready flag must be set, since a room id alone does not make the
        // client ready.
        Assert.True(PlayerLoop.RunUntil(() => WANetworkManager.instance.roomId != null && WANetworkManager.instance.isReadyToPlay, 15));
    }

    /// <summary>
    /// Wraps the data under "data" and calls the manager's private OnMessageReceivedJson by
    /// reflection, so a room message arrives without the server sending it.
    /// </summary>
    static void Receive(JSONObject data)
    {
        JSONObject packet = new JSONObject();
        packet.AddField("data", data);
        typeof(WANetworkManager).GetMethod("OnMessageReceivedJson", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(WANetworkManager.instance, new object[] { packet });
    }

    /// <summary>
    /// A room message event for this client's NetworkSync id that, as the tests show, switches to
    /// the given map when the lockstep time reaches atLockstep; the map id travels as a string.
    /// </summary>
    static JSONObject SetMapAt(int map, long atLockstep)
    {
        JSONObject data = new JSONObject();
        data.AddField("event", (int)RoomEvents.message);
        data.AddField("hashCode", NetworkSync.instance.id);
        data.AddField("msgCode", 0);
        data.AddField("msgData", map.ToString());
        data.AddField("atLockstep", atLockstep);
        return data;
    }

    [Fact]
    public void LockstepCommandsRunAtTheirTimeInOrderAndLateOnesResync()
    {
        JoinARoom();
        WALockStepSyncer syncer = WANetworkManager.instance.GetComponent<WALockStepSyncer>();
        MapController.instance.GenerateMap(1);
        // The commands are received in the reverse of their stamp order (+100, then +50). After
        // 0.25 s neither has run, after another 0.5 s the +50 one has set map 0, and after another
        // 0.5 s the +100 one has set map 1 again.
        long now = syncer.LockStepTime;
        Receive(SetMapAt(1, now + 100));
        Receive(SetMapAt(0, now + 50));
        PlayerLoop.Run(0.25f);
        Assert.Equal(1, MapController.instance.GetCurrentMapId());
        PlayerLoop.Run(0.5f);
        Assert.Equal(0, MapController.instance.GetCurrentMapId());
        PlayerLoop.Run(0.5f);
        Assert.Equal(1, MapController.instance.GetCurrentMapId());

        // A missed stamp is not applied: the room resyncs, and alone in it the master is synced again.
        long version = WASynchronizer.instance.syncCounter;
        // Five steps behind the current lockstep time is already late, so the command raises
        // syncCounter by exactly one and clears isSynced instead of changing the map.
        Receive(SetMapAt(0, syncer.LockStepTime - 5));
        Assert.Equal(version + 1, WASynchronizer.instance.syncCounter);
        Assert.False(WASynchronizer.instance.isSynced);
        Assert.True(PlayerLoop.RunUntil(() => WASynchronizer.instance.isSynced, 2));
        Assert.Equal(1, MapController.instance.GetCurrentMapId());

        // With another player the master's sync completes only when that player answers the version.
        WAPlayersController.instance.OnOtherPlayerRoomJoined("other");
        Receive(SetMapAt(0, syncer.LockStepTime - 5));
        PlayerLoop.Run(1f);
        Assert.False(WASynchronizer.instance.isSynced);
        Assert.False(WANetworkManager.instance.isReadyToPlay);
        JSONObject answer = new JSONObject();
        // The answer must carry the current syncCounter as its version and come from the player
        // that was waited on.
        answer.AddField("event", (int)RoomEvents.syncResponseWithResult);
        answer.AddField("version", WASynchronizer.instance.syncCounter);
        answer.AddField("clientId", "other");
        Receive(answer);
        Assert.True(PlayerLoop.RunUntil(() => WASynchronizer.instance.isSynced, 2));

        // Commands of a room that was left are dropped with it.
        Receive(SetMapAt(0, syncer.LockStepTime + 50));
        WANetworkManager.instance.LeaveRoom();
        PlayerLoop.Run(1f);
        Assert.Equal(1, MapController.instance.GetCurrentMapId());
    }

    [Fact]
    public void AnAbsentOwnersPlaneDimsUntilItsBackAndAStopDuringTheCountdownStartsNoPlay()
    {
        JoinARoom();
        WANetworkManager.instance.StartGameInRoom();
        Assert.True(PlayerLoop.RunUntil(() => Player != null, 4));
        // pendingPlaying is the countdown before play.
        Assert.Equal(NetworkGameController.GameStates.pendingPlaying, NetworkGameController.instance.state);
        SpriteRenderer body = Player.body.GetComponent<SpriteRenderer>();
        // Owner disconnect makes the plane half transparent without hiding it; reconnecting makes
        // it fully opaque and leaves it active.
        WAObjectsManager.instance.OnOwnerDisconnected(Me);
        Assert.Equal(0.5f, body.color.a);
        WAObjectsManager.instance.OnOwnerConnected(Me);
        Assert.True(Player.gameObject.activeSelf);
        Assert.Equal(1f, body.color.a);

        // Stopped during the countdown, the controller goes back to init and no mission completes
        // in the next five seconds.
        scene.gameScreen.StopGame(true);
        PlayerLoop.Run(5f);
        Assert.Equal(NetworkGameController.GameStates.init, NetworkGameController.instance.state);
        Assert.Equal(0, Count(MessageBus.Params.missionComplete));
    }

    [Fact]
    public void JoiningARoomThatIsGoneShowsTheNoOpponentPopupThenMatchmakingGoesOn()
    {
        // This test needs only a server connection, not a room, before the invite is shown.
        Assert.True(PlayerLoop.RunUntil(() => WANetworkManager.instance.isConnected, 10));
        // The invite names a room id the server does not have, so joining it brings up the
        // no-opponent popup.
        scene.invite.Show("no-such-room");
        Assert.True(scene.invite.gameObject.activeSelf);
        scene.Tap("invite_join");
        Assert.True(PlayerLoop.RunUntil(() => scene.popup.gameObject.activeSelf, 5));
        Assert.Equal(Localizator.s("no_opponent"), scene.popup.text.text);
        scene.Tap("popup_ok");
        Assert.False(scene.popup.gameObject.activeSelf);

        JoinARoom();
        // Alone in the new room, this client is the master.
        Assert.True(WANetworkManager.instance.isMasterClient);
    }
}

/// <summary>
/// Has no room server fixture, so matchmaking never finds an opponent.
/// </summary>
public class OnlineTimeoutTests : GameTest
{
    [Fact]
    public void NoOpponentWithinAMinuteStartsAnOfflineMatchAgainstOneWeakerBotShownAsOnline()
    {
        scene.Tap("play_online");
        scene.Tap("start");
        Assert.False(GameControllerChooser.instance.isOfflineMode);
        PlayerLoop.Run(30f);
        // The matchmaking timer counts up: after 30 s it reads "00:30".
        Assert.Equal("00:30", Object.FindObjectOfType<SyncTimerController>().timer.text);

        // Within another 35 s the game switches to offline mode with exactly two planes: the
        // player's and one bot.
        Assert.True(PlayerLoop.RunUntil(() => GameControllerChooser.instance.isOfflineMode && Game.playerPlanes.Count == 2, 35));
        PlaneController bot = Game.GetBotPlane();
        Assert.Equal(Constants.MULTIPLAYER_BOT_DIFFICULTY, ((BotPlaneInput)bot.planeInput).difficulty);
        // 1.5 s after the match starts, the enemy info panel shows the bot's nickname as if it
        // were an online opponent; the panel hides once the pause ends.
        PlayerLoop.Run(1.5f);
        Assert.True(scene.gameScreen.enemyInfo.gameObject.activeSelf);
        Assert.Equal(bot.planeInput.nickname, scene.gameScreen.enemyInfo.nickname.text);
        Assert.True(PlayerLoop.RunUntil(() => !PauseScreenController.isPaused, 5));
        Assert.False(scene.gameScreen.enemyInfo.gameObject.activeSelf);
    }
}

/*
 * Runs an offline match against bots on the same map and plane setup as online play. StartGame
 * pauses the game, builds the map and planes, and stores the start callback. A separate
 * StartGameCountdown call runs a four-second countdown, and then FinalStart unpauses the game and
 * invokes that callback. When simulateOnline is set, as the network timeout does, a single bot at
 * multiplayer difficulty is created and the countdown shows generated opponent stats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dordevel.Multiplayer;

public class OfflineGameController : IGameController
{
    private System.Action m_OnStarted;
    public bool simulateOnline; // Включить, если соперник в онлайн режиме решил не играть, а влючить оффлайн
    public bool lastGameWasOnlineSimulation; // Проверка для определения типа игры для симуляции

    private Coroutine waitForStart; // Таймер ожидания старта оффлайн игры


    private static OfflineGameController m_Instance = null;
    public static OfflineGameController instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<OfflineGameController>();
            return m_Instance;
        }
    }


    public override void StartGame(MatchInfo matchInfo, System.Action onStarted)
    {
        PauseScreenController.isPaused = true;
        MapController.instance.GenerateMap(-1);
        MapController.instance.StartGamePrepareAnimation();
        PlaneFactory.CreatePlane(0, WANetworkManager.instance.userId, false, PlayerInfo.GetPlane(), null);
        
        if (!simulateOnline)
        {
            // A normal offline game gets three bots with ids z_0 to z_2, while a simulated online
            // game gets only z_0.
            for (int i = 0; i < 3; i++)
            {
                PlaneFactory.CreatePlane(1, "z_" + i, true, PlaneBuilder.Random(), null);
            }
        }
        else
        {
            PlaneFactory.CreatePlane(1, "z_0", true, PlaneBuilder.Random(), plane => { ((BotPlaneInput)plane.planeInput).difficulty = Constants.MULTIPLAYER_BOT_DIFFICULTY; });
        }

        CameraController.instance.ForceMove();
        m_OnStarted = onStarted;
        // simulateOnline is used once and reset, and lastGameWasOnlineSimulation keeps the choice
        // for the countdown.
        lastGameWasOnlineSimulation = simulateOnline;
        simulateOnline = false;
    }

    public void StartGameCountdown()
    {
        // Any running countdown is stopped before a new one starts, so only one can reach
        // FinalStart.
        StopAllCoroutines();
        if (waitForStart != null)
            StopCoroutine(waitForStart);
        waitForStart = StartCoroutine(WaitForStart(4));
    }

    public void StopGameCountdown()
    {
        StopAllCoroutines();
    }

    IEnumerator WaitForStart(int seconds)
    {
        PlaneController plane = null;
        if (lastGameWasOnlineSimulation)
        {
            plane = GameControllerChooser.instance.gameController.GetBotPlane();
            // Generated stats: the rating is 10 to 499, the wins stay below rating / 5, and games
            // = wins + rating − 5 × wins. Example: rating 100 with 7 wins gives 7 + 100 − 35 = 72
            // games, shown as "7/72".
            int rating = Random.Range(10, 500);
            int wins = Random.Range(0, (int)(rating / 5f));
            int games = wins + rating - wins * 5;
            if (plane != null)
            {
                GameScreenController.instance.enemyInfo.SetUserData(plane.planeInput.nickname, rating.ToString(), wins + "/" + games);
            }
        }
        for (int i = seconds - 1; i >= 0; i--)
        {
            if (lastGameWasOnlineSimulation)
            {
                GameScreenController.instance.ShowEnemyInfoTimer(plane, i);
            }
            else
            {
                GameScreenController.instance.SetCountdownTimer(i);
            }
            
            yield return new WaitForSeconds(1f);
            // After each second the countdown waits until the game screen object is active, so it
            // pauses while that screen is hidden.
            yield return new WaitUntil(() => GameScreenController.instance.gameObject.activeSelf);
        }
        // Runs in both modes, with a null plane when the game isn't simulating online.
        GameScreenController.instance.ShowEnemyInfoTimer(plane, -1);
        FinalStart();
    }

	   // Конец старта игры
    private void FinalStart()
    {
        MapController.instance.StartGame();
        PauseScreenController.isPaused = false;
        MatchStat.instance.StartGame();
        m_OnStarted();
        Invoke("MissionShow", 1f);
    }

    void MissionShow()
    {
        Missions.SetCompleted(Constants.MISSION_OFFLINE_MAP_ + MapController.instance.GetCurrentMapId());
    }

    /// <summary>
    /// Destroys the player planes and stops the countdown before calling onStopped, which must be
    /// non-null.
    /// </summary>
    public override void StopGame(System.Action onStopped)
    {
        if (playerPlanes != null)
        {
            for (int i = 0; i < playerPlanes.Count; i++)
            {
                Destroy(playerPlanes[i].gameObject);
            }
            playerPlanes.Clear();
        }
        if (waitForStart != null)
            StopCoroutine(waitForStart);
        onStopped();
    }
}

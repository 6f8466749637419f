using System.Collections;
using UnityEngine;

/// <summary>
/// Picks the offline or the network controller for the match and runs the match timer.
/// </summary>
public class GameControllerChooser : MonoBehaviour
{
    private const float RESPAWN_DELAY = 2f;

    public OfflineGameController offlineGameController;
    public NetworkGameController networkGameController;
    public bool isOfflineMode { get; private set; } = true;
    public MatchInfo matchInfo { get; private set; } = new MatchInfo().Default();
    public float gameTimer { get; private set; }

    private bool m_IsPlaying = false;

    private IGameController m_GameController = null;
    /// <summary>
    /// The controller of the current match; the offline one before any match.
    /// </summary>
    public IGameController gameController
    {
        get
        {
            if (m_GameController == null)
                m_GameController = offlineGameController;
            return m_GameController;
        }
    }

    private static GameControllerChooser m_Instance = null;
    public static GameControllerChooser instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<GameControllerChooser>();
            return m_Instance;
        }
    }

    public void SetMatch(MatchInfo matchInfo)
    {
        this.matchInfo = matchInfo;
        isOfflineMode = matchInfo.connectionType == MatchInfo.ConnectionType.Offline;
        if (isOfflineMode)
            m_GameController = offlineGameController;
        else
            m_GameController = networkGameController;
    }

    public void StartGame()
    {
        // A match stopped during the offline countdown leaves the pause flag set.
        PauseScreenController.isPaused = false;
        // StopGame puts isOfflineMode back to true, so the match settings are applied again.
        SetMatch(matchInfo);
        PickupSpawner.instance.Reset();
        WeaponFactory.instance.Clear();
        gameTimer = Constants.OFFLINE_SESSION_LENGTH;
        gameController.StartGame(matchInfo, OnStarted);
    }

    void OnStarted()
    {
        m_IsPlaying = true;
        GameScreenController.instance.OnGameStarted();
    }

    public void StopGame()
    {
        m_IsPlaying = false;
        PickupSpawner.instance.StopSpawn();
        PickupSpawner.instance.Reset();
        WeaponFactory.instance.Clear();
        MatchStat.instance.Clear();
        gameController.StopGame(() =>
        {
            isOfflineMode = true;
            m_GameController = offlineGameController;
        });
    }

    /// <summary>
    /// Set from the synced match time of the network game.
    /// </summary>
    public void SetTime(float time)
    {
        gameTimer = time;
    }

    void Update()
    {
        if (!m_IsPlaying || PauseScreenController.isPaused)
            return;
        gameTimer -= Time.deltaTime;
        if (gameTimer <= 0)
        {
            gameTimer = 0;
            m_IsPlaying = false;
            GameScreenController.instance.OnGameFinished(MatchStat.instance.GetMyPlace() == 1);
        }
    }

    /// <summary>
    /// Brings a fallen plane back after a short delay, unless the match has ended by then.
    /// </summary>
    public void Respawn(PlaneController plane)
    {
        StartCoroutine(RespawnAfterDelay(plane));
    }

    IEnumerator RespawnAfterDelay(PlaneController plane)
    {
        yield return new WaitForSeconds(RESPAWN_DELAY);
        if (m_IsPlaying && plane != null)
        {
            plane.Init();
        }
    }
}

/*
 * Runs the in-game screen through a match. Show asks for a tap, TappedOnStart starts the match
 * through GameControllerChooser, OnGameStarted sets up the health bar and enemy pointers once play
 * begins, and OnGameFinished records stats in PlayerInfo before StopGame ends the match and
 * returns to the menu. m_IsStarted guards the start tap, so a second tap does nothing until
 * StopGame resets it. The coin count at start is kept so the result shows only what this match
 * earned.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScreenController : IScreenController
{
    public EnemyInfoController enemyInfo;
    public float canvasScale = 1;
    [Tooltip("Says to tap before the match, then counts down")]
    public Text countdown;
    public Text result;
    public InfoSlider healthBar;
    public EnemyPointer[] enemyPointers;
    public TutorialController tutorial;

    /// <summary>
    /// True from the start tap until StopGame. While it is true, Show leaves the enemy info and
    /// countdown text alone, so reopening the screen mid-match does not reset them.
    /// </summary>
    private bool m_IsStarted = false;
    private float m_CoinsAtStart = 0;

    // Kept from Awake, because FindObjectOfType does not see the screen while it is hidden.
    private static GameScreenController m_Instance = null;
    public static GameScreenController instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<GameScreenController>();
            return m_Instance;
        }
    }

    void Awake()
    {
        m_Instance = this;
    }

    public override void Show()
    {
        base.Show();
        if (!m_IsStarted)
        {
            enemyInfo.gameObject.SetActive(false);
            countdown.text = Localizator.s("tap_to_start");
        }
    }

    /// <summary>
    /// Starts the chosen match; offline the countdown runs here, online the room starts it.
    /// </summary>
    public void TappedOnStart()
    {
        if (m_IsStarted)
            return;
        m_IsStarted = true;
        countdown.text = string.Empty;
        m_CoinsAtStart = PlayerInfo.Get(PlayerInfo.Param.Coins);
        GameControllerChooser.instance.StartGame();
        // isOfflineMode is read after StartGame, which applies the match's connection type again,
        // so it reflects this match rather than the offline default.
        if (GameControllerChooser.instance.isOfflineMode)
        {
            OfflineGameController.instance.StartGameCountdown();
        }
    }

    public void SetCountdownTimer(int seconds)
    {
        countdown.text = seconds.ToString();
    }

    /// <summary>
    /// time of 0 or more shows the enemy and the seconds left; -1 hides it.
    /// </summary>
    public void ShowEnemyInfoTimer(PlaneController enemy, int time)
    {
        if (time >= 0)
        {
            enemyInfo.gameObject.SetActive(true);
            enemyInfo.Show(enemy, time);
        }
        else
        {
            enemyInfo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called by GameControllerChooser when play begins, after the countdown.
    /// </summary>
    public void OnGameStarted()
    {
        countdown.text = string.Empty;
        // The coin count is taken again when play actually begins, so the result counts only coins
        // gained from here on, not during any countdown.
        m_CoinsAtStart = PlayerInfo.Get(PlayerInfo.Param.Coins);

        IGameController controller = GameControllerChooser.instance.gameController;
        PlaneController player = controller.playerPlane;
        if (player != null)
        {
            // If the controller has no player plane, this is skipped and the bar keeps its
            // previous maximum.
            healthBar.SetMaxValue(player.planeBuilder.health);
        }

        // One pointer for each plane of another team; spare pointers are switched off.
        int pointer = 0;
        for (int i = 0; i < controller.playerPlanes.Count && pointer < enemyPointers.Length; i++)
        {
            PlaneController plane = controller.playerPlanes[i];
            // Planes that are not yet initialised are skipped, and with no player plane every
            // other initialised plane counts as an enemy. Example: the player is on team 1, plane
            // A is on team 1 and plane B on team 2, with 4 pointers: pointer 0 follows B and the
            // other three are switched off.
            if (plane != player && plane.isInitied && (player == null || plane.teamId != player.teamId))
            {
                enemyPointers[pointer].target = plane.transform;
                enemyPointers[pointer].gameObject.SetActive(true);
                pointer++;
            }
        }
        for (; pointer < enemyPointers.Length; pointer++)
        {
            enemyPointers[pointer].target = null;
            enemyPointers[pointer].gameObject.SetActive(false);
        }

        tutorial.Show();
    }

    public void StopGame(bool goToMenu)
    {
        // Reset before the match stops, so the next Show displays the tap prompt again.
        m_IsStarted = false;
        GameControllerChooser.instance.StopGame();
        enemyInfo.gameObject.SetActive(false);
        countdown.text = string.Empty;
        if (goToMenu)
        {
            MenuController.instance.ClearStack();
            MenuController.instance.GoToScreen(typeof(MenuScreenController), false);
        }
    }

    /// <summary>
    /// Records the match in PlayerInfo, shows the result and returns to the menu.
    /// </summary>
    public void OnGameFinished(bool isWin)
    {
        // Every finished match counts as a game. Only wins add to WinsCount and rating, and only
        // network wins add coins.
        PlayerInfo.Add(PlayerInfo.Param.GamesCount, 1);
        if (isWin)
        {
            PlayerInfo.Add(PlayerInfo.Param.WinsCount, 1);
            PlayerInfo.Add(PlayerInfo.Param.Rating, Constants.RATING_WIN);
            if (!GameControllerChooser.instance.isOfflineMode)
            {
                PlayerInfo.Add(PlayerInfo.Param.Coins, Constants.MONEY_NETWORK_WIN);
            }
        }
        else
        {
            // RATING_LOSE is subtracted by adding its negative.
            PlayerInfo.Add(PlayerInfo.Param.Rating, -Constants.RATING_LOSE);
        }

        int kills = MatchStat.instance.GetMyKills();
        int deaths = MatchStat.instance.GetMyDeaths();
        // Example: 120 coins at play start and 170 now gives 50; that includes the network win
        // bonus added just above.
        int coins = (int)(PlayerInfo.Get(PlayerInfo.Param.Coins) - m_CoinsAtStart);
        PlayerInfo.Set(PlayerInfo.Param.KillsResult, kills);
        PlayerInfo.Set(PlayerInfo.Param.DeathsResult, deaths);
        PlayerInfo.Set(PlayerInfo.Param.CoinsResult, coins);

        // Kills, deaths and coins are passed to the localized format as arguments 0, 1 and 2.
        result.text = string.Format(Localizator.s(isWin ? "result_win" : "result_lose"), kills, deaths, coins);
        // StopGame also clears MatchStat through GameControllerChooser, so kills and deaths must
        // be read before this call.
        StopGame(true);
    }
}

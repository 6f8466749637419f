using UnityEngine;
using UnityEngine.UI;

public class MenuScreenController : IScreenController
{
    public Text coins;
    public Text level;
    public Text missions;
    public Fader fader;

    // Kept from Awake, because FindObjectOfType does not see the screen while it is hidden.
    private static MenuScreenController m_Instance = null;
    public static MenuScreenController instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<MenuScreenController>();
            return m_Instance;
        }
    }

    void Awake()
    {
        m_Instance = this;
        // PlayerInfo.Set calls OnParamChanged without a null check, so the handler has to be
        // attached before any Start saves the defaults.
        PlayerInfo.OnParamChanged += OnPlayerParamChanged;
    }

    void OnDestroy()
    {
        PlayerInfo.OnParamChanged -= OnPlayerParamChanged;
    }

    public override void Show()
    {
        base.Show();
        fader.Fade(Color.black, Color.clear, 0.5f);
        Refresh();
    }

    public void ButtonPlay(MatchInfo.ConnectionType type)
    {
        GameControllerChooser.instance.SetMatch(new MatchInfo().Default()
            .SetConnectionType(type)
            .SetMaxPlayers(Constants.MAX_PLAYERS)
            .SetMinPlayers(Constants.MIN_PLAYERS));
        MenuController.instance.GoToScreen(typeof(GameScreenController));
    }

    /// <summary>
    /// When the online wait has timed out (simulateOnline), the offline match starts at once.
    /// </summary>
    public void ButtonPlayOffline()
    {
        bool startNow = OfflineGameController.instance.simulateOnline;
        ButtonPlay(MatchInfo.ConnectionType.Offline);
        if (startNow)
        {
            GameScreenController.instance.TappedOnStart();
        }
    }

    /// <summary>
    /// A hidden menu is refreshed when it is shown again.
    /// </summary>
    void OnPlayerParamChanged(string param, object value)
    {
        if (gameObject.activeInHierarchy && (param == PlayerInfo.Param.Coins.ToString() || param == PlayerInfo.Param.Experience.ToString()))
        {
            Refresh();
        }
    }

    void Refresh()
    {
        coins.text = ((int)PlayerInfo.Get(PlayerInfo.Param.Coins)).ToString();
        PlayerLevels.LevelInfo info = PlayerLevels.GetLevel((long)PlayerInfo.Get(PlayerInfo.Param.Experience));
        level.text = string.Format(Localizator.s("menu_level"), info.level, info.title);
        // The current missions, kept across restarts, with their targets.
        string text = string.Empty;
        foreach (Missions.MissionInfo mission in Missions.GetCurrent())
            text += string.Format(Localizator.s(mission.title), (int)mission.GetValue()) + "\n";
        missions.text = text.TrimEnd();
    }
}

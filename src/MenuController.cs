/*
 * Drives navigation between menu screens, showing one at a time by its index in the screens array
 * and keeping a back stack of earlier indices. The GoToScreen overloads taking a type or an index
 * all end in GoToScreen(int, bool), which hides every screen before showing the target. Escape and
 * GoPrevScreen pop the stack, and quit the application when the stack is empty. Start also
 * subscribes to MessageBus, turning aim, mission and level-up messages into on-screen notices or
 * rewards, and activates Google Play Games after a delay.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuController : MonoBehaviour
{
    public IScreenController firstScreen;
    public IScreenController[] screens;
    private List<int> screenStack = new List<int>(); // Стек с номерами посещённых экранов для кнопки Back
    public int currentScreen { get; private set; }

    public AimMessageController aimMessage;


    // Singleton
    private static MenuController m_Instance = null;
    public static MenuController instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<MenuController>();
            return m_Instance;
        }
    }


    /// <summary>
    /// Refills screens from the scene, and the order of the resulting array defines the screen
    /// indices used everywhere else.
    /// </summary>
    [ExecuteInEditMode]
	[ContextMenu("Обновить список экранов")]
    void FindScreens()
    {
        screens = FindObjectsOfType<IScreenController>();
    }

    void Start()
    {
        // currentScreen starts at 0, so this first navigation pushes 0 onto the back stack unless
        // the first screen is itself index 0.
        PlayerInfo.SetDefaults();
        GoToScreen(firstScreen.GetType());
        
        // Unsubscribing before subscribing keeps a single handler if Start runs again; a destroyed
        // menu removes its own in OnDestroy.
        MessageBus.OnParamChanged -= OnParamChangedValue;
        MessageBus.OnParamChanged += OnParamChangedValue;

        // Invoke calls the method by its name string, so renaming ActivateGPGS stops the
        // activation without a compile error.
        Invoke("ActivateGPGS", 5);
    }

    void OnDestroy()
    {
        MessageBus.OnParamChanged -= OnParamChangedValue;
    }

    void ActivateGPGS()
    {
        GooglePlayGames.PlayGamesPlatform.Activate();
    }
    public void PlayClick()
    {
        SoundManager.Play("click");
    }

    void OnParamChangedValue(MessageBus.Params param, object value)
    {
        switch(param)
        {
            case MessageBus.Params.aimMessage:
                if (value is string)
                    aimMessage.Show(value as string, 5, null);
                break;
            case MessageBus.Params.missionComplete:
                if (value is string)
                {
                    string missionTitle = value as string;
                    Missions.MissionInfo mi = Missions.GetByTitle(missionTitle);
                    string missionName = Localizator.s(missionTitle);
                    // The localized mission title is used as a format string and receives the
                    // mission's value as an integer, for example in a "{0}" placeholder.
                    string missionText = string.Format(missionName, (int)mi.GetValue());
                    aimMessage.Show(string.Format(Localizator.s("mission_completed"), Localizator.s(missionText)), 5, mi.GetSprite());
                }
                break;
            case MessageBus.Params.levelUp:
                // The reward is read with one less than the sent value: a value of 3 looks up id
                // 2.
                PlayerLevels.GetLevelById((int)value - 1).AddReward();
                break;
        }
    }
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
            GoPrevScreen();
    }

    public void ClearStack()
    {
        screenStack.Clear();
    }

    public void GoToScreen(System.Type ofType)
    {
        GoToScreen(ofType, true);
    }

    /// <summary>
    /// Matches the first screen whose exact runtime type equals ofType, so a subclass doesn't match
    /// and an unknown type does nothing.
    /// </summary>
    public void GoToScreen(System.Type ofType, bool addToStack)
    {
        for (int i = 0; i < screens.Length; i++)
            if (screens[i].GetType() == ofType)
            {
                GoToScreen(i, addToStack);
                break;
            }
    }

    public void GoToScreen(int id)
    {
        GoToScreen(id, true);
    }


    public void GoToScreen(int id, bool addToStack)
    {
        SoundManager.Play("click");
        HideAll();
        // The current index is pushed only when moving to a different screen with addToStack set,
        // and back navigation passes false so it doesn't push itself.
        if (currentScreen != id && addToStack)
        {
            screenStack.Add(currentScreen);
        }
        // An out-of-range id falls back to index 0 instead of showing a screen.
        if (id >= 0 && id < screens.Length)
        {
            screens[id].Show();
            currentScreen = id;
        }
        else if (screens.Length > 0)
        {
            screens[0].Hide();
            currentScreen = 0;
        }
    }

    public void GoNextScreen()
    {
        if (currentScreen + 1 < screens.Length)
            GoToScreen(currentScreen + 1);
    }


    public void GoPrevScreen()
    {
        // Shows the top stacked index without stacking the current screen, then pops that entry.
        if (screenStack.Count > 0)
        {
            GoToScreen(screenStack[screenStack.Count - 1], false);
            if (screenStack.Count > 0) // Второй раз так написано не для предупреждения об ошибке, а потому что индекс мог измениться 
                screenStack.RemoveAt(screenStack.Count - 1);
        }
        else
            Application.Quit();
    }
    
    private void HideAll()
    {
        foreach (IScreenController c in screens)
            if (c != null)
                c.Hide();
    }
}

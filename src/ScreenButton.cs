using UnityEngine;

/// <summary>
/// A hold button on the game screen: index 0 fires the machine gun, 1 the extra weapon.
/// </summary>
public class ScreenButton : MonoBehaviour
{
    public int index;

    private bool m_IsPressed;

    public static bool IsPressed(int index)
    {
        ScreenButton[] buttons = FindObjectsOfType<ScreenButton>();
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].index == index && buttons[i].m_IsPressed)
                return true;
        }
        return false;
    }

    public void Press()
    {
        m_IsPressed = true;
    }

    public void Release()
    {
        m_IsPressed = false;
    }
}

using UnityEngine;

/// <summary>
/// The on-screen stick. While it is held its value steers; otherwise the arrow keys do.
/// </summary>
public class Joystick : MonoBehaviour
{
    private bool m_IsHeld;
    private Vector2 m_Value;

    static Joystick m_Instance;

    /// <summary>
    /// Axis 0 is x, 1 is y, each in -1..1.
    /// </summary>
    public static float GetAxis(int axis)
    {
        if (m_Instance == null)
            m_Instance = FindObjectOfType<Joystick>();
        if (m_Instance != null && m_Instance.m_IsHeld)
            return axis == 0 ? m_Instance.m_Value.x : m_Instance.m_Value.y;
        if (axis == 0)
            return KeyAxis(KeyCode.LeftArrow, KeyCode.RightArrow);
        return KeyAxis(KeyCode.DownArrow, KeyCode.UpArrow);
    }

    private static float KeyAxis(KeyCode negative, KeyCode positive)
    {
        float value = 0f;
        if (Input.GetKey(negative))
            value -= 1f;
        if (Input.GetKey(positive))
            value += 1f;
        return value;
    }

    /// <summary>
    /// Called by the stick's pointer events while it is dragged.
    /// </summary>
    public void SetHeld(Vector2 value)
    {
        m_IsHeld = true;
        m_Value = new Vector2(Mathf.Clamp(value.x, -1f, 1f), Mathf.Clamp(value.y, -1f, 1f));
    }

    public void Release()
    {
        m_IsHeld = false;
        m_Value = Vector2.zero;
    }
}

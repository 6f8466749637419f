using UnityEngine;

/// <summary>
/// The lock-fire button: while locked the machine gun fires without a hand on it.
/// </summary>
public class LockFire : MonoBehaviour
{
    public static bool isLocked = false;

    public void Toggle()
    {
        isLocked = !isLocked;
    }
}

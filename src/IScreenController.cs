using UnityEngine;

/// <summary>
/// A screen of the menu; MenuController shows one at a time.
/// </summary>
public abstract class IScreenController : MonoBehaviour
{
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with an optional icon that hides itself after a few seconds.
/// </summary>
public class AimMessageController : MonoBehaviour
{
    public Text text;
    public Image icon;

    public void Show(string text, float seconds, Sprite icon)
    {
        gameObject.SetActive(true);
        this.text.text = text;
        this.icon.sprite = icon;
        this.icon.enabled = icon != null;
        // A newer message restarts the time.
        CancelInvoke("Hide");
        Invoke("Hide", seconds);
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }
}

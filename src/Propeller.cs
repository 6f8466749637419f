/*
 * Switches a propeller sprite between a working image and a stopped image taken from a shop item.
 * Init must run before Work or Stop, because it fetches the renderer.
 */
using UnityEngine;

public class Propeller : MonoBehaviour
{
    private Sprite work;
    private Sprite stop;

    private SpriteRenderer m_SpriteRenderer;

    public void Init(ShopItemDescription item)
    {
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        // A null item keeps the sprites from an earlier Init, which stay null if there was none.
        if (item != null)
        {
            work = item.propellerWorking;
            stop = item.propellerStopped;
        }
        Work();
    }

    public void Work()
    {
        m_SpriteRenderer.sprite = work;
    }

    public void Stop()
    {
        m_SpriteRenderer.sprite = stop;
    }
}

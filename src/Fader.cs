/*
 * Animates the color of a SpriteRenderer, an Image, or both on the same object linearly over a set
 * time, then calls an optional callback when it finishes. Fade starts a run and applies the start
 * color at once, and Update advances it until the current color reaches the target.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fade animation for the image.
/// </summary>
public class Fader : MonoBehaviour
{
    SpriteRenderer  m_SpriteRenderer;
    Image           m_Image;

    Color m_From = Color.white;
    Color m_Target = Color.clear;
    Color m_Current = Color.white;

    float m_Time = 1f;	// Animation time.
    float m_CurrentTime;

    /// <summary>
    /// Callback.
    /// </summary>
    System.Action m_Callback;

    void Awake ()
    {
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        m_Image = GetComponent<Image>();

        if (m_SpriteRenderer != null)
        {
            m_Current = m_SpriteRenderer.color;
        }
        if (m_Image != null)
        {
            m_Current = m_Image.color;
        }

        // If both components exist, the Image color wins. Setting the target to the current color
        // keeps Update idle until Fade is called.
        m_Target = m_Current;
    }

    public void Fade(Color from, Color to, float time, System.Action callback = null)
    {
        m_Callback = callback;

        m_Time = time;
        m_From = from;
        m_Current = from;
        m_Target = to;
        m_CurrentTime = 0f;
        if (m_SpriteRenderer != null)
        {
            m_SpriteRenderer.color = m_From;
        }
        if (m_Image != null)
        {
            m_Image.color = m_From;
        }
    }

    void Update ()
    {
        // Update only acts while the colors differ, so a Fade whose from equals to does nothing
        // more and never calls its callback.
        if (m_Current != m_Target)
        {
            m_CurrentTime += Time.deltaTime;
            // Snapping to the target makes the callback run once, because the colors then match
            // and later frames skip this block. A time of 0 finishes on the first frame.
            if (m_CurrentTime >= m_Time)
            {
                m_Current = m_Target;
                m_CurrentTime = m_Time;

                if (m_Callback != null)
                {
                    m_Callback();
                }
            }
            else
            {
                // Example: Fade(white, clear, 2) gives alpha 0.75 after 0.5 seconds.
                m_Current = Color.Lerp(m_From, m_Target, m_CurrentTime / m_Time);
            }
            

            if (m_SpriteRenderer != null)
            {
                m_SpriteRenderer.color = m_Current;
            }
            if (m_Image != null)
            {
                m_Image.color = m_Current;
            }
        }
    }
}

/*
 * Scrolls a UI image leftward by 10 units per physics step from its starting anchored position.
 * Once it has travelled past its start x plus its width, it wraps back to the right.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloudScrollerPreview : MonoBehaviour
{
    private Image m_Sprite;

    private RectTransform m_RectTransform;
    private Vector2 m_StartPosition;

    private float m_Offset;

    private void Start() {
        m_Sprite = GetComponent<Image>();

        m_RectTransform = GetComponent<RectTransform>();
        m_StartPosition = new Vector2(m_RectTransform.anchoredPosition.x, m_RectTransform.anchoredPosition.y);
    }

    private void FixedUpdate() {
        m_Offset += 10f;
        // Example: start x 0 and width 200. The offset climbs 10, 20, … 210, which exceeds 200, so
        // it resets to -200 and the image sits 200 units right of its start.
        if (m_Offset > m_StartPosition.x + m_RectTransform.sizeDelta.x) {
            m_Offset = -m_RectTransform.sizeDelta.x;
        }

        m_RectTransform.anchoredPosition = m_StartPosition - new Vector2(m_Offset, 0f);
    }
}

/*
 * Flashes a UI image white and fades it back to clear whenever the player health reported on the
 * message bus drops. The bus listener starts the flash, and FixedUpdate runs the fade until the
 * alpha is within 0.01 of the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageController : MonoBehaviour
{
    private Color m_TargetColor;

    private Image m_Image;

    private bool m_IsFade;

	private float m_Health;

    private void Start () {
        m_Image = GetComponent<Image>();
        m_Image.color = Color.clear;
		// Health starts at 0, so a first positive report is never seen as a drop and causes no
		// flash.
		m_Health = 0f;

        MessageBus.OnParamChanged += OnParamChangedValue;
    }

    private void OnParamChangedValue(MessageBus.Params param, object value)
    {
        if (param == MessageBus.Params.playerHealth && value is float) {
            // A drop that arrives while a fade is running does not restart it, but the stored
            // health is still updated below.
            if (!m_IsFade && (float)value < m_Health) {
                m_IsFade = true;
                m_TargetColor = Color.clear;
                m_Image.color = Color.white;
            }
			m_Health = (float)value;
        }
    }

    private void FixedUpdate () {
	    if (m_IsFade) {
	        // Each step moves the colour 10% of the remaining way to the target, so the fade slows
	        // as it nears clear.
	        m_Image.color = Color.Lerp(m_Image.color, m_TargetColor, 0.1f);
            if (Mathf.Abs(m_Image.color.a - m_TargetColor.a) < 0.01f) {
                m_IsFade = false;
                m_Image.color = m_TargetColor;
            }
        }
	}
}

/*
 * Drives an Image's fillAmount from a float value broadcast through MessageBus for the chosen
 * param, as a fraction of a maximum that can be changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoSlider : MonoBehaviour {

	public MessageBus.Params param;

	Image m_Image;
	float m_CurrentValue;
	float m_MaxValue = 1f;

	void Awake () 
	{
		m_Image = GetComponent<Image>();
		MessageBus.OnParamChanged += OnParamChangedValue;

		if (m_Image != null)
		{
			OnParamChangedValue(param, 0);
		}
	}

	void OnDestroy()
	{
		// Removing the handler stops the static event from calling into this destroyed component.
		MessageBus.OnParamChanged -= OnParamChangedValue;
	}

	void OnParamChangedValue(MessageBus.Params param, object value)
	{
		if (this.param == param && value is float)
		{
			// Example: a value of 30 with a max of 120 gives a fill of 0.25. Other params and
			// non-float values are ignored.
			m_Image.fillAmount = (float)(value) / m_MaxValue;
			m_CurrentValue = (float)value;
		}
	}

	public void SetMaxValue(float value)
	{
		m_MaxValue = value;
		// Reapplying the last received value makes the fill reflect the new maximum at once.
		OnParamChangedValue(param, m_CurrentValue);
	}
}

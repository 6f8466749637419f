/*
 * Places this RectTransform, such as an icon, to the left or right of the visible text of a Text
 * component, with a gap of spacing. Start caches the text's rect and original position and places
 * the icon once. Update places it again whenever the text's preferred width changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class FollowText : MonoBehaviour
{
	public Side side;
	public int spacing = 5;
    public bool moveTextToCenter = false;

	[SerializeField] private Text text;

	private RectTransform textRT;
	private RectTransform RT;
	private Image image;

	private float m_TextWidth;
    private Vector2 m_TextAnchoredPostion;

	private void Start()
	{
		if (text != null)
		{
			textRT = text.GetComponent<RectTransform>();
            m_TextAnchoredPostion = new Vector2(textRT.anchoredPosition.x, textRT.anchoredPosition.y);
            RT = GetComponent<RectTransform>();
			SetIcon();
		}
	}

	private void Update()
	{
		if (text != null && m_TextWidth != text.preferredWidth)
		{ 
			SetIcon();
		}
	}

	[ContextMenu("Update Icon Position")]
	private void SetIcon()
	{
        // A zero-width text rect skips placement without recording the width, so Update tries
        // again on the next frame.
        if (textRT.rect.width == 0) { return; }
        

		m_TextWidth = text.preferredWidth;

		// Right-aligned text has no case on the Right side, so the icon's position is left
		// unchanged there.
		if (side == Side.Right)
		{
            // Shifting the text half the icon's width away from it centers the pair. Starting from
            // the stored original position keeps the shift from building up over repeated calls.
            if (moveTextToCenter)
            {
                textRT.anchoredPosition = new Vector2(m_TextAnchoredPostion.x - RT.sizeDelta.x / 2f, m_TextAnchoredPostion.y);
            }

            // Pivot 0 makes the computed x the icon's left edge; the Left side uses pivot 1 so x
            // is its right edge.
            RT.pivot = new Vector2(0f, RT.pivot.y);
			if (text.alignment == TextAnchor.LowerCenter
				|| text.alignment == TextAnchor.MiddleCenter
				|| text.alignment == TextAnchor.UpperCenter)
			{
				// Finds the right end of the centered glyphs plus the gap: width 200, pivot 0.5,
				// text width 80, spacing 5 and text x 0 give 100 - 100 + 40 + 5 = 45.
				RT.anchoredPosition = new Vector2((textRT.rect.width) * (1f - textRT.pivot.x) - textRT.rect.width / 2f + m_TextWidth / 2f + spacing + textRT.anchoredPosition.x, RT.anchoredPosition.y);
			}

			if (text.alignment == TextAnchor.LowerLeft
				|| text.alignment == TextAnchor.MiddleLeft
				|| text.alignment == TextAnchor.UpperLeft)
			{
				RT.anchoredPosition = new Vector2(m_TextWidth + spacing + textRT.anchoredPosition.x, RT.anchoredPosition.y);
			}
		}
		else if (side == Side.Left)
		{
            if (moveTextToCenter)
            {
                textRT.anchoredPosition = new Vector2(m_TextAnchoredPostion.x + RT.sizeDelta.x / 2f, m_TextAnchoredPostion.y);
            }

            RT.pivot = new Vector2(1f, RT.pivot.y);
			if (text.alignment == TextAnchor.LowerCenter
				|| text.alignment == TextAnchor.MiddleCenter
				|| text.alignment == TextAnchor.UpperCenter)
			{
				// Mirror of the Right case: the same numbers give 100 - 100 - 40 - 5 = -45, the
				// left end of the glyphs minus the spacing.
				RT.anchoredPosition = new Vector2((textRT.rect.width) * (textRT.pivot.x) - textRT.rect.width / 2f - m_TextWidth / 2f - spacing + textRT.anchoredPosition.x, RT.anchoredPosition.y);
			}

			if (text.alignment == TextAnchor.LowerLeft
				|| text.alignment == TextAnchor.MiddleLeft
				|| text.alignment == TextAnchor.UpperLeft)
			{
				RT.anchoredPosition = new Vector2(spacing + textRT.anchoredPosition.x, RT.anchoredPosition.y);
			}

			if (text.alignment == TextAnchor.LowerRight
				|| text.alignment == TextAnchor.MiddleRight
				|| text.alignment == TextAnchor.UpperRight)
			{
				RT.anchoredPosition = new Vector2(-(m_TextWidth + spacing + textRT.anchoredPosition.x), RT.anchoredPosition.y);
			}
		}
	}

	public enum Side
	{
		Right,
		Left
	}
}

/*
 * Sets an Image's alpha to from on each enable, then eases it toward to, closing a tenth of the
 * remaining gap per frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeIn : MonoBehaviour {

	public float from;
    public float to = 0.5f;

	float val;
	Image image;

    void OnEnable()
    {
        image = GetComponent<Image>();
        image.color = new Color(image.color.r, image.color.g, image.color.b, from);
        val = from;
    }
    void Update()
    {
        // The check uses the fixed endpoints, not val, so easing runs every frame while they
        // differ by more than 0.02; going from 0 to 0.5 gives 0.05, then 0.095.
        if (Mathf.Abs(from - to) > 0.02f)
        {
            val += (to - val) / 10f;
            image.color = new Color(image.color.r, image.color.g, image.color.b, val);
        }
    }
}

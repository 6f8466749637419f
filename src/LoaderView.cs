/*
 * Loops the attached Image's fill amount up to full and back to empty, flipping the fill direction
 * at each end.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoaderView : MonoBehaviour {

    Image m_Image;
    /// <summary>
    /// True while filling, false while emptying.
    /// </summary>
    bool fill =true;

	// Use this for initialization
	void Start () {
        m_Image = this.GetComponent<Image>();
        m_Image.fillClockwise = true;
        m_Image.fillAmount = 0;
        fill = true;
	}
	
	// Update is called once per frame
	void Update () {
        if (fill == true)
        {
            if (m_Image.fillAmount < 1)
            {
                // Scaling by frame time makes each sweep last about one second at any frame rate.
                m_Image.fillAmount += Time.deltaTime ;
            }
            else if (m_Image.fillAmount >= 1)
            {
                m_Image.fillClockwise = false;
                fill = false;
            }
                
        }
        else if (fill == false)
        {
            if (m_Image.fillAmount > 0)
            {
                m_Image.fillAmount -= Time.deltaTime ;
            }
            else if (m_Image.fillAmount <= 0)
            {
                // Restoring clockwise here makes the next fill match the one set in Start.
                m_Image.fillClockwise = true;
                fill = true;
            }
                
        }
	}
}

/*
 * Controls how a plane is drawn. At Start it puts every child sprite on the player or enemy
 * sorting layer by team. It flips the plane vertically when the direction changes and turns sprite
 * visibility on or off. It also shows the lock marker while the local player's weapon targets this
 * plane.
 */
using UnityEngine;

public class PlaneVisual : MonoBehaviour
{
    public bool isToRight { get; private set; }
    private PlaneController m_PlaneController;
    public PlaneController planeController
    {
        get
        {
            // The controller is looked up on first use and cached, so it works even when read
            // before Start.
            if (m_PlaneController == null)
            {
                m_PlaneController = transform.GetComponent<PlaneController>();
            }
            return m_PlaneController;
        }
    }
    public Propeller propeller;
    public GameObject targetLock;
    void Start()
    {
        isToRight = true;
        var sprites = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < sprites.Length; i++)
        {
            // Team 0 is drawn on the player layer; every other team goes on the enemy layer.
            if(planeController.teamId == 0)
                sprites[i].sortingLayerName = Constants.SORTING_LAYER_PLAYER;
            else
                sprites[i].sortingLayerName = Constants.SORTING_LAYER_ENEMY;
        }
    }
    public void SwapDirection(bool toRight)
    {
        isToRight = toRight;
        // Facing is set by the sign of the y scale only; x, z and the size are kept, so repeated
        // calls do not shrink or grow the plane.
        if (toRight)
        {
            transform.localScale = new Vector3(transform.localScale.x, Mathf.Abs(transform.localScale.y), transform.localScale.z);
        }
        else
        {
            transform.localScale = new Vector3(transform.localScale.x, -Mathf.Abs(transform.localScale.y), transform.localScale.z);
        }
    }
    public void Update()
    {
        if (targetLock != null && GameControllerChooser.instance.gameController.playerPlane != null)
        {
            // The marker follows the auto-targeting of the local player's weapon, which
            // PlaneWeapon refreshes every half second.
            if (GameControllerChooser.instance.gameController.playerPlane.planeWeapon.target == transform)
            {
                targetLock.SetActive(true);
            }
            else
            {
                targetLock.SetActive(false);
            }
        }
    }

    public void SetVisible(bool isVisible)
    {
        var sprites = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < sprites.Length; i++)
        {
            sprites[i].enabled = isVisible;
        }
        // The lock marker's renderer is switched separately, so it hides and shows with the plane
        // even while Update has the marker active.
        if (targetLock != null)
            targetLock.GetComponent<SpriteRenderer>().enabled = isVisible;
    }
}

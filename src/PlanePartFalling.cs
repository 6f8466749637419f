/*
 * Moves a detached plane part in a falling arc with a constant spin once Init has unparented it.
 * When the part drops more than 40% of the map height below the map centre, it is deactivated.
 * Reset turns the motion off so a reused part stays in place.
 */
using UnityEngine;

public class PlanePartFalling : MonoBehaviour {

    protected const float BASE_SPEED = 0.1f;

    private Vector3 m_Velocity;
    private Vector3 m_Gravity;
    private Vector3 m_Rotation;

    private bool m_IsFalling;
    private Transform m_Transform;
    private Rect m_MapBounds;

    public void Init (Vector3 velocity) {
        m_Velocity = velocity;
        m_Gravity = Vector3.zero;
        m_IsFalling = true;

        m_MapBounds = MapController.instance.GetCurrentMap().bounds;

        m_Transform = GetComponent<Transform>();
        m_Transform.SetParent(null);
        // The spin is a random -1 to 1 degrees per physics step around z, chosen once for each
        // fall.
        m_Rotation = new Vector3(0f, 0f, Random.Range(-1f, 1f));
    }

    private void FixedUpdate() {
        if (PauseScreenController.isPaused)
            return;

        if (m_IsFalling)
        {
            m_Transform.position = m_Transform.position + m_Velocity.normalized * BASE_SPEED;
            m_Transform.eulerAngles += m_Rotation;

            m_Velocity += m_Gravity;
            // The downward pull grows by 0.0015 per step, faster than the 0.001 used for a whole
            // falling plane, so parts curve down sooner.
            m_Gravity -= new Vector3(0f, 0.0015f, 0f);

            // The cutoff is 0.4 of the map height below the centre, which is higher than the 0.5
            // at which a falling plane is removed.
            if (transform.position.y < m_MapBounds.center.y - m_MapBounds.size.y * 0.4f)
            {
                gameObject.SetActive(false);
                m_IsFalling = false;
            }
        }
    }

    public void Reset()
    {
        m_IsFalling = false;
    }
}

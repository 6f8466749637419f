/*
 * Moves a shot-down plane along a falling path each physics step until it drops below the bottom
 * edge of the current map. It then detaches the smoke effects, deactivates the plane, spawns a
 * plane explosion, asks for a respawn and plays a sound. Init must run first, because it sets the
 * velocity, map bounds and owning plane that FixedUpdate reads.
 */
using UnityEngine;

public class PlaneFalling : MonoBehaviour {

    protected const float BASE_SPEED = 0.1f;

    private Vector3 m_Velocity;
    private Vector3 m_Gravity;

    private bool m_IsFalling;
    private Rigidbody2D m_RigidBody;
    private Rect m_MapBounds;
    private PlaneController m_PlaneController;

    public void Init (Vector3 velocity, PlaneController planeController) {
        m_Velocity = velocity;
        m_Gravity = Vector3.zero;
        m_IsFalling = true;

        m_RigidBody = GetComponent<Rigidbody2D>();
        m_MapBounds = MapController.instance.GetCurrentMap().bounds;

        m_PlaneController = planeController;
    }

    private void FixedUpdate() {
        if (PauseScreenController.isPaused)
            return;

        if (m_IsFalling) {
            // Speed is fixed at BASE_SPEED per step; the velocity only sets the direction, and the
            // nose is turned to face it.
            transform.position = transform.position + m_Velocity.normalized * BASE_SPEED;
            transform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(m_Velocity.y, m_Velocity.x) * Mathf.Rad2Deg);

            m_Velocity += m_Gravity;
            // The downward pull grows by 0.001 every step, so the path bends down more and more
            // steeply.
            m_Gravity -= new Vector3(0f, 0.001f, 0f);

            if (transform.position.y < m_MapBounds.center.y - m_MapBounds.size.y * 0.5f) {
                // The smoke objects are unparented before the plane is deactivated, since
                // deactivating a parent also hides its children.
                m_PlaneController.smokeBack.transform.SetParent(null);
                m_PlaneController.smokeEngine.transform.SetParent(null);
                gameObject.SetActive(false);

                ExplosionManager.instance.Explode(transform.position, ExplosionController.ExplosionType.Plane);
                GameControllerChooser.instance.Respawn(m_PlaneController);
                SoundManager.Play("explosion2");
            }
        }
    }
}

/*
 * Moves an orthographic camera after one plane and adds a short random shake. The smoothed spot is
 * kept in m_Position, and each write to the camera adds m_ShakeOffset on top of it, so the shake
 * never drifts the follow point. SetTarget snaps to the plane, MoveCamera(false) closes a tenth of
 * the gap on each call, and Update only runs the shake.
 */
using UnityEngine;

/// <summary>
/// Follows the local player's plane and shakes when a plane goes down.
/// </summary>
public class CameraController : MonoBehaviour
{
    private const float FOLLOW_PART = 0.1f;
    private const float SHAKE_TIME = 0.3f;
    private const float SHAKE_AMOUNT = 0.15f;

    public Camera cam;

    private PlaneController m_Target;
    private Vector3 m_Position;
    private Vector3 m_ShakeOffset = Vector3.zero;
    private float m_ShakeTimeLeft = 0;

    /// <summary>
    /// The instance is found by a scene search on first use and cached after that.
    /// </summary>
    private static CameraController m_Instance = null;
    public static CameraController instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<CameraController>();
            return m_Instance;
        }
    }

    void Awake()
    {
        m_Position = cam.transform.position;
    }

    public void SetTarget(PlaneController target)
    {
        m_Target = target;
        MoveCamera(true);
    }

    /// <summary>
    /// force jumps onto the target; otherwise the camera moves a part of the way to it.
    /// </summary>
    public void MoveCamera(bool force)
    {
        if (m_Target == null)
            return;
        Vector3 targetPosition = new Vector3(m_Target.transform.position.x, m_Target.transform.position.y, m_Position.z);
        if (force)
            m_Position = targetPosition;
        else
            m_Position = m_Position + (targetPosition - m_Position) * FOLLOW_PART;
        cam.transform.position = m_Position + m_ShakeOffset;
    }

    public void ForceMove()
    {
        MoveCamera(true);
    }

    public void Shake()
    {
        m_ShakeTimeLeft = SHAKE_TIME;
    }

    void Update()
    {
        if (m_ShakeTimeLeft <= 0)
            return;
        m_ShakeTimeLeft -= Time.deltaTime;
        if (m_ShakeTimeLeft > 0)
            m_ShakeOffset = new Vector3(Random.Range(-SHAKE_AMOUNT, SHAKE_AMOUNT), Random.Range(-SHAKE_AMOUNT, SHAKE_AMOUNT), 0);
        else
            m_ShakeOffset = Vector3.zero;
        cam.transform.position = m_Position + m_ShakeOffset;
    }

    /// <summary>
    /// The world rectangle the camera shows.
    /// </summary>
    public Rect GetBounds()
    {
        float height = 2f * cam.orthographicSize;
        // With size 5 and a 16:9 aspect, the view is 10 units tall and about 17.8 wide.
        float width = height * cam.aspect;
        Vector3 center = cam.transform.position;
        return new Rect(new Vector2(center.x - width / 2f, center.y - height / 2f), new Vector2(width, height));
    }
}

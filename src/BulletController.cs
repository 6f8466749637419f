using UnityEngine;

/// <summary>
/// A pooled projectile on the Bullet, Rocket, AutoRocket and Laser prefabs. WeaponFactory fires an
/// idle one with Shot; it flies until it hits or its lifetime ends, then UnlockBullet frees it.
/// </summary>
public class BulletController : MonoBehaviour
{
    // Distance per fixed step along the heading; the laser does not travel.
    public float speed = 0.4f;
    public float damage = 10f;
    // Seconds until the projectile frees itself.
    public float lifeTime = 1f;
    // Rockets and the laser are extra weapons; a kill with one counts as such.
    public bool isExtraWeapon = false;
    // Degrees per fixed step that an auto rocket turns toward its target.
    public float turnSpeed = 0f;

    public bool isBusy { get; private set; }

    private int m_TeamId;
    private string m_Owner;
    private Vector3 m_Direction;
    private Transform m_Target;
    // Set only for the laser, which stays on its gun and goes on after a hit.
    private Transform m_Gun;
    private float m_GunAngleOffset;
    private float m_ShotTime;

    void Awake()
    {
        // An idle pooled object stays hidden so its collider cannot hit anything.
        if (!isBusy)
            gameObject.SetActive(false);
    }

    public void Shot(Vector3 from, Vector3 direction, int teamId, string owner)
    {
        Shot(from, direction, null, teamId, owner);
    }

    /// <summary>
    /// With a target the projectile turns toward it by turnSpeed each step.
    /// </summary>
    public void Shot(Vector3 from, Vector3 direction, Transform target, int teamId, string owner)
    {
        m_Target = target;
        m_Gun = null;
        Launch(from, direction, teamId, owner);
    }

    /// <summary>
    /// The laser: it keeps to the gun's position and turns with it while it lives.
    /// </summary>
    public void Shot(Transform from, Vector3 direction, int teamId, string owner)
    {
        m_Target = null;
        m_Gun = from;
        Launch(from.position, direction, teamId, owner);
        m_GunAngleOffset = transform.eulerAngles.z - from.eulerAngles.z;
    }

    private void Launch(Vector3 from, Vector3 direction, int teamId, string owner)
    {
        m_TeamId = teamId;
        m_Owner = owner;
        m_Direction = direction.normalized;
        m_ShotTime = Time.time;
        isBusy = true;
        transform.position = from;
        transform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(m_Direction.y, m_Direction.x) * Mathf.Rad2Deg);
        gameObject.SetActive(true);
    }

    public void UnlockBullet()
    {
        isBusy = false;
        m_Target = null;
        m_Gun = null;
        gameObject.SetActive(false);
    }

    void FixedUpdate()
    {
        if (PauseScreenController.isPaused)
            return;

        if (Time.time > m_ShotTime + lifeTime)
        {
            UnlockBullet();
            return;
        }

        if (m_Gun != null)
        {
            transform.position = m_Gun.position;
            transform.eulerAngles = new Vector3(0f, 0f, m_Gun.eulerAngles.z + m_GunAngleOffset);
            return;
        }

        if (m_Target != null && m_Target.gameObject.activeInHierarchy)
        {
            Vector3 toTarget = m_Target.position - transform.position;
            float angle = Vector2.Angle(new Vector2(m_Direction.x, m_Direction.y), new Vector2(toTarget.x, toTarget.y));
            // The sign of the cross product says on which side the target is.
            float side = m_Direction.x * toTarget.y - m_Direction.y * toTarget.x;
            float step = Mathf.Min(turnSpeed, angle);
            m_Direction = Quaternion.Euler(0f, 0f, side < 0f ? -step : step) * m_Direction;
            transform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(m_Direction.y, m_Direction.x) * Mathf.Rad2Deg);
        }
        transform.position = transform.position + m_Direction * speed;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // A projectile freed by an earlier overlap in the same step hits nothing more.
        if (!isBusy)
            return;

        bool isHit = false;
        PlanePartController part = collider.GetComponent<PlanePartController>();
        if (part != null)
        {
            isHit = part.Hit(m_TeamId, m_Owner, damage, transform.position, isExtraWeapon);
        }
        else
        {
            PilotController pilot = collider.GetComponent<PilotController>();
            if (pilot != null)
                isHit = pilot.Hit(m_TeamId, m_Owner, damage, transform.position, isExtraWeapon);
        }
        if (isHit && m_Gun == null)
            UnlockBullet();
    }
}

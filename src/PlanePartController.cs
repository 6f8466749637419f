/*
 * Tracks one piece of a plane: its share of the plane's health, its damaged sprite and the hits it
 * takes. InitPart puts the part back under the parent it had at Awake, stops any leftover falling
 * motion and gives it a sixth of the plane's health. Hit lowers both the plane's health and the
 * part's, and pays rewards and shows kill messages for the local user's shots. SetPartHealth turns
 * the part into a falling piece at zero. Update watches the plane's health and swaps the part's
 * sprite when it changes.
 */
using UnityEngine;

public class PlanePartController : MonoBehaviour
{
    public bool canDetach = true;
    public float partHealth { get; private set; }
    private ShopItemDescription m_PartInfo;
    private Transform m_ParentTransform;
    private PlaneController m_PlaneController;
    private SpriteRenderer m_SpriteRenderer;
    private float m_Health;
    void Awake()
    {
        // The parent is stored once here because a detached part is unparented, and InitPart
        // restores this parent.
        m_ParentTransform = transform.parent;
    }
    public PlaneController GetPlane()
    {
        return m_PlaneController;
    }
    public void InitPart(ShopItemDescription partInfo)
    {
        gameObject.SetActive(true);
        transform.SetParent(m_ParentTransform);
        transform.localPosition = Vector3.zero;
        transform.localScale = new Vector3(-1f, 1f, 1f);
        transform.localEulerAngles = Vector3.zero;
        m_PartInfo = partInfo;
        m_PlaneController = GetComponentInParent<PlaneController>();
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        GetComponent<PolygonCollider2D>().enabled = true;
        PlanePartFalling planePart = gameObject.transform.GetOrAddComponent<PlanePartFalling>();
        // Reset stops a falling component left over from an earlier detachment, so the reused part
        // no longer drifts on its own.
        planePart.Reset();
        if (m_PlaneController == null)
            m_PlaneController = transform.parent.GetComponentInParent<PlaneController>();
        m_Health = m_PlaneController.health;
        // Each part gets a sixth of the plane's current health; SetPartHealth caps it at a sixth
        // of the builder's full health.
        SetPartHealth(m_PlaneController.health / 6f);
        SetDamage();
    }
    public void Repair(float health)
    {
        if(m_PlaneController != null)
        {
            // A repair is split the same way: the part gains a sixth of the amount, and the plane
            // gains the whole amount.
            SetPartHealth(partHealth + health / 6f);
            m_PlaneController.SetHealth(m_PlaneController.health + health);
        }
    }
    public bool Hit(int teamId, string owner, float damage, Vector3 point, bool isExtraWeapon = false)
    {
        // Returns true for any hit from another team, even on a dead plane. It returns false for
        // own-team hits or when the part has no plane yet.
        if (m_PlaneController != null && teamId != m_PlaneController.teamId)
        {
            if (!m_PlaneController.isDead)
            {
                // Only hits fired by the local user send atAim, earn rewards or show kill
                // messages.
                if (Dordevel.Multiplayer.WANetworkManager.instance.userId == owner) MessageBus.Send(MessageBus.Params.atAim, 0);
                float health = m_PlaneController.SetHealth(m_PlaneController.health - damage, teamId, owner);
                // The same damage comes off both the plane's total and this part's share.
                bool partIsDestroyed = SetPartHealth(partHealth - damage, point);
                if (partIsDestroyed && Dordevel.Multiplayer.WANetworkManager.instance.userId == owner)
                {
                    PlayerInfo.Add(PlayerInfo.Param.Experience, Constants.EXPERIENCE_PART_DESTROYED);
                    MessageBus.Send(MessageBus.Params.partDestroyed, 0);
                    SoundManager.Play("explosion1");
                }
                else
                {
                    SoundManager.Play("enemy_plane_hit");
                }
                ExplosionManager.instance.Explode(point, ExplosionController.ExplosionType.Hit);
                if (health <= 0f && Dordevel.Multiplayer.WANetworkManager.instance.userId == owner)
                {
                    // lastKill1 and lastKill2 hold the times of the two latest local kills. A kill
                    // within DOUBLE_KILL_DELAY of the second-latest is a triple, and one within
                    // the delay of the latest is a double. Example with a delay of 3: kills at 10,
                    // 11 and 12 show a double at 11 and a triple at 12, since lastKill2 is 10 > 12
                    // - 3.
                    if(lastKill2 > Time.time - Constants.DOUBLE_KILL_DELAY)
                    {
                        ScreenText.Show(Localizator.s("triple_kill"), Color.yellow, GameControllerChooser.instance.gameController.playerPlane.transform.position + Vector3.up);
                    }
                    else if(lastKill1 > Time.time - Constants.DOUBLE_KILL_DELAY)
                    {
                        ScreenText.Show(Localizator.s("double_kill"), Color.yellow, GameControllerChooser.instance.gameController.playerPlane.transform.position + Vector3.up);
                    }
                    else
                    {
                        ScreenText.Show(Localizator.s("enemy_destroyed"), Color.yellow, GameControllerChooser.instance.gameController.playerPlane.transform.position + Vector3.up);    
                    }
                    lastKill2 = lastKill1;
                    lastKill1 = Time.time;
                    if(!GameControllerChooser.instance.isOfflineMode)
                    {
                        PlayerInfo.Add(PlayerInfo.Param.Experience, Constants.EXPERIENCE_NETWORK_KILL);
                        PlayerInfo.Add(PlayerInfo.Param.Coins, Constants.MONEY_NETWORK_KILL);
                    }
                    else
                    {
                        PlayerInfo.Add(PlayerInfo.Param.Experience, Constants.EXPERIENCE_OFFLINE_KILL);
                        PlayerInfo.Add(PlayerInfo.Param.Coins, Constants.MONEY_OFFLINE_KILL);
                        // The kill message is sent only in offline mode, carrying whether an extra
                        // weapon made the kill.
                        MessageBus.Send(MessageBus.Params.kill, isExtraWeapon);
                    }
                }
            }
            else if (Dordevel.Multiplayer.WANetworkManager.instance.userId == owner)
            {
                PlayerInfo.Add(PlayerInfo.Param.Coins, Constants.MONEY_DEAD_HIT);
                MessageBus.Send(MessageBus.Params.deadHit, transform.position);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// These are static, so the kill streak is shared by every part of every plane.
    /// </summary>
    private static float lastKill1 = 0;
    private static float lastKill2 = 0;
    public bool SetPartHealth(float val)
    {
        // Without a hit point, the explosion is placed at the part's own position.
        return SetPartHealth(val, transform.position);
    }
    public bool SetPartHealth(float val, Vector3 point)
    {
        // The value is clamped to the range 0 to one sixth of the builder's full health, so
        // repairs cannot overfill a part and overkill does not go negative.
        partHealth = Mathf.Clamp(val, 0f, m_PlaneController.planeBuilder.health / 6f);
        // A part with canDetach false stays on at zero health, and this returns false. A detaching
        // part turns off its collider so it takes no more hits, falls with the plane's current
        // velocity and leaves a part explosion at the hit point.
        if (partHealth <= 0 && canDetach)
        {
            PlanePartFalling planePart = gameObject.transform.GetOrAddComponent<PlanePartFalling>();
            GetComponent<PolygonCollider2D>().enabled = false;
            planePart.Init(m_PlaneController.planeInput.m_Velocity);
            ExplosionManager.instance.Explode(point, ExplosionController.ExplosionType.Part);
            return true;
        }
        return false;
    }
    void Update()
    {
        if (PauseScreenController.isPaused)
            return;

        // The sprite is recomputed only when the plane's health has changed, not every frame.
        if (m_PlaneController != null && m_Health != m_PlaneController.health)
        {
            m_Health = m_PlaneController.health;
            SetDamage();
        }
    }
    void SetDamage()
    {
        float ratio = m_PlaneController.health / m_PlaneController.planeBuilder.health;
        if (m_PartInfo != null && m_PartInfo.sprites.Length > 0)
        {
            // Sprites run from undamaged to most damaged, and the index is round((1 - ratio) *
            // (count - 1)). Example: 4 sprites at 40% health give round(0.6 * 3) = round(1.8) = 2.
            m_SpriteRenderer.sprite = m_PartInfo.sprites[Mathf.RoundToInt((1f - ratio) * (m_PartInfo.sprites.Length - 1))];
        }
    }
    public void SetWeapon(Constants.WeaponType type)
    {
        m_PlaneController.planeWeapon.SetWeapon(type);
    }
    public bool IsDead()
    {
        return m_PlaneController.isDead;
    }
    public bool IsMine()
    {
        // True only for the plane controlled on this device that is not a bot.
        return m_PlaneController.planeInput.isMine && !m_PlaneController.isBot;
    }
}

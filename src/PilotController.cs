/*
 * Pilot part of a plane. It takes its image from the body's catalog entry, and any hit from
 * another team kills the owning plane outright, rewarding the local player if they fired the shot.
 */
using UnityEngine;
using Dordevel.Multiplayer;

public class PilotController : MonoBehaviour
{
    ShopItemDescription m_PartInfo;
    PlaneController m_PlaneController;
    SpriteRenderer m_SpriteRenderer;
    float m_Health;

    public float partHealth { get; private set; }

    /// <summary>
    /// Looks for the PlaneController on this object or its ancestors, then retries from the parent
    /// if none is found. The part then starts at health 1.
    /// </summary>
    public void InitPart(ShopItemDescription partInfo)
    {
        m_PartInfo = partInfo;
        m_PlaneController = GetComponentInParent<PlaneController>();
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
                
        if (m_SpriteRenderer != null && m_PartInfo != null)
        {
            m_SpriteRenderer.sprite = m_PartInfo.pilotSprite;
        }
        if (m_PlaneController == null)
        {
            m_PlaneController = transform.parent.GetComponentInParent<PlaneController>();
        }
        m_Health = m_PlaneController.health;
        SetPartHealth(1.0f);
    }

    /// <summary>
    /// Ignores hits from the plane's own team and hits on a dead plane. Otherwise the plane is
    /// killed regardless of damage, which only lowers partHealth. Returns true when the hit
    /// counted. Offline kills also publish a kill message that carries whether an extra weapon
    /// fired the shot.
    /// </summary>
    public bool Hit(int teamId, string owner, float damage, Vector3 point, bool isExtraWeapon = false)
    {
        if (m_PlaneController != null && teamId != m_PlaneController.teamId && !m_PlaneController.isDead)
        {
            // SetHealth reports the kill with its attacker.
            m_PlaneController.SetHealth(0, teamId, owner);

            SetPartHealth(partHealth - damage);
            
            if (WANetworkManager.instance.userId == owner)
            {
                if (!GameControllerChooser.instance.isOfflineMode)
                {
                    PlayerInfo.Add(PlayerInfo.Param.Experience, Constants.EXPERIENCE_NETWORK_KILL);
                    PlayerInfo.Add(PlayerInfo.Param.Coins, Constants.MONEY_NETWORK_KILL);
                }
                else
                {
                    PlayerInfo.Add(PlayerInfo.Param.Experience, Constants.EXPERIENCE_OFFLINE_KILL);
                    PlayerInfo.Add(PlayerInfo.Param.Coins, Constants.MONEY_OFFLINE_KILL);
                    MessageBus.Send(MessageBus.Params.kill, isExtraWeapon);
                }
            }
            return true;
        }
        return false;
    }

    public void SetPartHealth(float val)
    {
        partHealth = val;
    }
}

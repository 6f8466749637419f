/*
 * Holds a plane's current weapon and ammo and turns shot requests into projectiles through the
 * weapon factory. The machine gun is the default and uses no ammo. Other weapons come with a pack
 * scaled by the plane's ammo coefficient, and once that ammo runs out the machine gun returns.
 * With the auto-rocket gun, the target is refreshed twice a second as the enemy nearest the nose
 * direction. Nitro and Slower are effects rather than projectiles: each shot switches them on, and
 * a short timer switches them off.
 */
using UnityEngine;
using Dordevel.Multiplayer;
using System.Collections;
using System.Collections.Generic;

public class PlaneWeapon : MonoBehaviour
{
    public Transform target { get; private set; }
    public int ammoCount { get; private set; }
    public Constants.WeaponInfo currentWeapon { get; private set; }

    private PlaneController m_PlaneController;
    private float lastFind;
    private Coroutine nitroDisabler;

    void Awake()
    {
        // Awake caches the controller before Start, because the SetWeapon call in Start reads it.
        m_PlaneController = GetComponentInParent<PlaneController>();
    }

    void Start()
    {
        SetWeapon(Constants.WeaponType.MachineGun);
    }

    void Update()
    {
        // Targeting runs every half second rather than every frame.
        if (Time.time > lastFind + 0.5f)
        {
            lastFind = Time.time;
            FindTarget();
        }
    }

    private void FindTarget()
    {
        // The target is cleared first, so it stays null unless the auto-rocket gun is equipped and
        // a live enemy exists.
        target = null;
        if(currentWeapon != null && currentWeapon.type == Constants.WeaponType.AutoRocketGun)
        {
            float angle = float.MaxValue;
            for (int i = 0; i < GameControllerChooser.instance.gameController.playerPlanes.Count; i++)
            {
                PlaneController otherPlane = GameControllerChooser.instance.gameController.playerPlanes[i];
                // Skips this plane itself, missing planes, same-team planes and dead planes.
                if (otherPlane != m_PlaneController && otherPlane != null && otherPlane.teamId != m_PlaneController.teamId && !otherPlane.isDead)
                {
                    // The angle between the plane's right axis and the direction to the other
                    // plane is 0 to 180 degrees. The smallest angle wins, so the lock goes to the
                    // enemy most straight ahead, not the closest one.
                    float currentAngle = Vector2.Angle(new Vector2(transform.right.x, transform.right.y), new Vector2(otherPlane.transform.position.x - transform.position.x, otherPlane.transform.position.y - transform.position.y));
                    if (Mathf.Abs(currentAngle) < angle)
                    {
                        angle = Mathf.Abs(currentAngle);
                        target = GameControllerChooser.instance.gameController.playerPlanes[i].transform;
                    }
                }
            }
        }
    }

    public bool Shot(Constants.WeaponType type, Vector3 position, Vector3 direction, int teamId, string owner)
    {
        // Returns true for every type, including types with no case here.
        switch (type)
        {
            case Constants.WeaponType.MachineGun:
                WeaponFactory.instance.ShotBullet(position, direction, teamId, owner);
                return true;
            case Constants.WeaponType.ShotGun:
                WeaponFactory.instance.ShotBullet(position, direction, teamId, owner);
                // The shotgun fires three bullets: one straight and one rotated 5 degrees to each
                // side.
                WeaponFactory.instance.ShotBullet(position, Quaternion.Euler(0, 0, -5) * direction, teamId, owner);
                WeaponFactory.instance.ShotBullet(position, Quaternion.Euler(0, 0, 5) * direction, teamId, owner);
                return true;
            case Constants.WeaponType.RocketGun:
                WeaponFactory.instance.ShotRocket(position, direction, teamId, owner);
                return true;
            case Constants.WeaponType.AutoRocketGun:
                // Without a locked target, the auto-rocket gun fires a plain rocket.
                if (target == null)
                {
                    WeaponFactory.instance.ShotRocket(position, direction, teamId, owner);
                }
                else
                {
                    WeaponFactory.instance.ShotAutoRocket(position, direction, target, teamId, owner);
                }
                return true;
            case Constants.WeaponType.LaserGun:
                // The laser starts from the plane's gun transform and ignores the position passed
                // in.
                WeaponFactory.instance.ShotLaser(m_PlaneController.gunPosition, direction,  teamId, owner);
                return true;
            case Constants.WeaponType.Nitro:
                m_PlaneController.planeInput.SetNitro(true);
                // Each Nitro or Slower shot restarts a single 0.1 s timer. Holding fire keeps the
                // effect on, and it ends 0.1 s after the last shot. The timer clears both effects.
                if(nitroDisabler != null)
                    StopCoroutine(nitroDisabler);
                nitroDisabler = StartCoroutine(DisableNitro(0.1f));
                return true;
            case Constants.WeaponType.Slower:
                m_PlaneController.planeInput.SetSlower(true);
                if(nitroDisabler != null)
                    StopCoroutine(nitroDisabler);
                nitroDisabler = StartCoroutine(DisableNitro(0.1f));
                return true;
            default:
                return true;
        }
    }
    private IEnumerator DisableNitro(float time)
    {
        yield return new WaitForSeconds(time);
        m_PlaneController.planeInput.SetNitro(false);
        m_PlaneController.planeInput.SetSlower(false);
    }
    public void ShotExtra(Vector3 position, Vector3 direction, int teamId, string owner)
    {
        // Only non-machine-gun weapons with ammo left fire here; otherwise the call does nothing.
        if (currentWeapon != null && currentWeapon.type != Constants.WeaponType.MachineGun && ammoCount > 0)
        {
            if (Shot(currentWeapon.type, position, direction, teamId, owner))
            {
                ammoCount--;
                if (ammoCount <= 0)
                    SetWeapon(Constants.WeaponType.MachineGun);
                if (!m_PlaneController.isBot && m_PlaneController.planeInput.isMine)
                {
                    MessageBus.Send(MessageBus.Params.ammoChanged, ammoCount.ToString());
                }
            }
        }
    }
    public void ShotSomething(Vector3 position, Vector3 direction, int teamId, string owner)
    {
        // Same as ShotExtra, except that it falls back to a machine-gun shot when there is no
        // extra weapon or ammo.
        if (currentWeapon != null && currentWeapon.type != Constants.WeaponType.MachineGun && ammoCount > 0)
        {
            if (Shot(currentWeapon.type, position, direction, teamId, owner))
            {
                ammoCount--;
                if (ammoCount <= 0)
                    SetWeapon(Constants.WeaponType.MachineGun);
                if (!m_PlaneController.isBot && m_PlaneController.planeInput.isMine)
                {
                    MessageBus.Send(MessageBus.Params.ammoChanged, ammoCount.ToString());
                }
            }
        }
        else
        {
            Shot(Constants.WeaponType.MachineGun, position, direction, teamId, owner);
        }
    }
    public void SetWeapon(Constants.WeaponType weapon, int ammo = -1)
    {
        // Taking the same weapon again adds a pack, unless an explicit ammo count is given;
        // switching weapons replaces the count. Example: a pack of 10 with ammoCoeff 1.5 adds
        // (int)15 = 15, and a coeff of 1.25 adds (int)12.5 = 12.
        bool sameType = (currentWeapon != null && weapon == currentWeapon.type);
        currentWeapon = Constants.WeaponInfo.OfType(weapon);
        if (sameType)
        {
            if (ammo >= 0)
            {
                ammoCount = ammo;
            }
            else
            {
                if (m_PlaneController == null)
                {
                    // With no controller found, the pack is added unscaled.
                    ammoCount += currentWeapon.inPack;
                }
                else
                {
                    ammoCount += (int)(currentWeapon.inPack * m_PlaneController.planeBuilder.ammoCoeff);
                }
            }
        }
        else
        {
            if (ammo >= 0)
            {
                ammoCount = ammo;
            }
            else
            {
                ammoCount = (int)(currentWeapon.inPack * m_PlaneController.planeBuilder.ammoCoeff);
            }
            // weaponChanged is sent only on an actual switch and only for the local human player,
            // while ammoChanged below follows every call.
            if (!m_PlaneController.isBot && m_PlaneController.planeInput.isMine)
            {
                MessageBus.Send(MessageBus.Params.weaponChanged, (int)currentWeapon.type);
            }
        }
        if (m_PlaneController != null && !m_PlaneController.isBot && m_PlaneController.planeInput.isMine)
        {
            MessageBus.Send(MessageBus.Params.ammoChanged, ammoCount.ToString());
        }
    }

    public void Reset()
    {
        SetWeapon(Constants.WeaponType.MachineGun);
    }
}

/*
 * Pools four projectile kinds, each a BulletController instantiated from a Resources prefab and
 * parented under this object. Awake prefills 25 bullets and 25 rockets, plus 10 auto-rockets and
 * 10 lasers, then sets isReady. Each Shot method plays a sound and fires the first pooled
 * projectile whose isBusy is false. When all are busy it grows that pool by one, and pools never
 * shrink. Busy state belongs to BulletController; the factory only reads it and, in Clear, calls
 * UnlockBullet.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponFactory : MonoBehaviour
{

	List<BulletController> bullets = new List<BulletController>();
	List<BulletController> lasers = new List<BulletController>();
	List<BulletController> rockets = new List<BulletController>();
	List<BulletController> autoRockets = new List<BulletController>();

	/// <summary>
	/// Set true at the end of Awake and never reset here, so it stays true after this object is
	/// destroyed.
	/// </summary>
	public static bool isReady = false;

	static WeaponFactory m_Instance;
	/// <summary>
	/// Looks up the scene instance with FindObjectOfType and caches it; returns null when none
	/// exists. Because Unity treats a destroyed object as null, the lookup runs again after the
	/// cached one is destroyed.
	/// </summary>
	public static WeaponFactory instance
	{
		get
		{
			if (m_Instance == null)
			    m_Instance = FindObjectOfType<WeaponFactory>();
			return m_Instance;
		}
	}

	void Awake()
	{
		for (int i = 0; i < 25; i++)
		{
			CreateBullet();
			CreateRocket();
		}
		for (int i = 0; i < 10; i++)
		{
			CreateAutoRocket();
			CreateLaser();
		}
		isReady = true;
	}

	/// <summary>
	/// The prefab is loaded on every call. The new projectile joins the pool before onCreate runs,
	/// so it is already tracked when it is fired. The callback is passed only when a Shot method
	/// grows the pool.
	/// </summary>
	void CreateBullet(System.Action<BulletController> onCreate = null)
	{
		GameObject newObject = Instantiate(Resources.Load<GameObject>("Bullet"));
		bullets.Add(newObject.GetComponent<BulletController>());
		newObject.transform.SetParent(transform);
		if (onCreate != null)
			onCreate(newObject.GetComponent<BulletController>());
	}

	void CreateRocket(System.Action<BulletController> onCreate = null)
	{
		GameObject newObject = Instantiate(Resources.Load<GameObject>("Rocket"));
		rockets.Add(newObject.GetComponent<BulletController>());
		newObject.transform.SetParent(transform);
		if (onCreate != null)
			onCreate(newObject.GetComponent<BulletController>());
	}

	void CreateAutoRocket(System.Action<BulletController> onCreate = null)
	{
		GameObject newObject = Instantiate(Resources.Load<GameObject>("AutoRocket"));
		autoRockets.Add(newObject.GetComponent<BulletController>());
		newObject.transform.SetParent(transform);
		if (onCreate != null)
			onCreate(newObject.GetComponent<BulletController>());
	}

	void CreateLaser(System.Action<BulletController> onCreate = null)
	{
		GameObject newObject = Instantiate(Resources.Load<GameObject>("Laser"));
		lasers.Add(newObject.GetComponent<BulletController>());
		newObject.transform.SetParent(transform);
		if (onCreate != null)
			onCreate(newObject.GetComponent<BulletController>());
	}

	public void ShotBullet(Vector3 from, Vector3 direction, int teamId, string owner)
	{
    	SoundManager.Play("mg1", false, true);
		for (int i = 0; i < bullets.Count; i++)
		{
			// A linear scan in which the first free bullet wins.
			if (!bullets[i].isBusy)
			{
				bullets[i].Shot(from, direction, teamId, owner);
				return;
			}
		}
		// Every bullet is busy, so a new one is created and fired at once; it stays in the pool
		// afterwards.
		CreateBullet((BulletController newBullet) => {
			newBullet.Shot(from, direction, teamId, owner);
		});
	}

	public void ShotRocket(Vector3 from, Vector3 direction, int teamId, string owner)
	{
    	SoundManager.Play("rocket", false, true);
		for (int i = 0; i < rockets.Count; i++)
		{
			if (!rockets[i].isBusy)
			{
				rockets[i].Shot(from, direction, teamId, owner);
				return;
			}
		}
		CreateRocket((BulletController newBullet) => {
			newBullet.Shot(from, direction, teamId, owner);
		});
	}

	/// <summary>
	/// Same pattern as ShotRocket, but passes a target Transform to the shot.
	/// </summary>
	public void ShotAutoRocket(Vector3 from, Vector3 direction, Transform target, int teamId, string owner)
	{
    	SoundManager.Play("rocket", false, true);
		for (int i = 0; i < autoRockets.Count; i++)
		{
			if (!autoRockets[i].isBusy)
			{
				autoRockets[i].Shot(from, direction, target, teamId, owner);
				return;
			}
		}
		CreateAutoRocket((BulletController newBullet) => {
			newBullet.Shot(from, direction, target, teamId, owner);
		});
	}

	/// <summary>
	/// Takes a Transform rather than a point as the origin, unlike the other shot methods.
	/// </summary>
	public void ShotLaser(Transform from, Vector3 direction, int teamId, string owner)
	{
    	SoundManager.Play("laser", false, true);
		for (int i = 0; i < lasers.Count; i++)
		{
			if (!lasers[i].isBusy)
			{
				lasers[i].Shot(from, direction, teamId, owner);
				return;
			}
		}
		CreateLaser((BulletController newBullet) => {
			newBullet.Shot(from, direction, teamId, owner);
		});
	}

	/// <summary>
	/// Releases every busy bullet, laser, rocket and auto-rocket.
	/// </summary>
	public void Clear()
	{
		// Projectiles are released, not destroyed, so pool sizes, including any growth from shots,
		// are kept.
		for (int i = 0; i < bullets.Count; i++)
			if (bullets[i].isBusy)
				bullets[i].UnlockBullet();
		for (int i = 0; i < lasers.Count; i++)
			if (lasers[i].isBusy)
				lasers[i].UnlockBullet();
		for (int i = 0; i < rockets.Count; i++)
			if (rockets[i].isBusy)
				rockets[i].UnlockBullet();
		for (int i = 0; i < autoRockets.Count; i++)
			if (autoRockets[i].isBusy)
				autoRockets[i].UnlockBullet();
	}
}

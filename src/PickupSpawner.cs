/*
 * Spawns pickups at random intervals while a countdown runs. StartSpawn turns a delay in seconds
 * into a count of FixedUpdate ticks, and FixedUpdate counts it down. When it reaches zero, Spawn
 * creates a random template at the top of the current map and schedules the next countdown, so
 * spawning repeats until StopSpawn.
 */
using UnityEngine;
using Dordevel.Multiplayer;

public class PickupSpawner : MonoBehaviour {

	[SerializeField] private float m_DelayMin = 5.0f;
	[SerializeField] private float m_DelayMax = 5.0f;

	public string[] templates;
	/// <summary>
	/// Ticks until the next spawn; -1 means no spawn is scheduled.
	/// </summary>
	private int framesToSpawn = -1;

	static PickupSpawner m_Instance = null;
	public static PickupSpawner instance
	{
		get
		{
			if (m_Instance == null) 
			{
				m_Instance = FindObjectOfType<PickupSpawner>();
			}
			return m_Instance;
		}
	}

	public void StartSpawn(float delayMin = 10, float delayMax = 0) {
		m_DelayMin = delayMin;
		// A max below min is raised to min, so the defaults (10, 0) give a fixed 10 second delay.
		m_DelayMax = delayMax > delayMin ? delayMax : delayMin;
		// Seconds are divided by 0.02, so 5 seconds gives 250 ticks; a delay under 0.02 casts to 0
		// and spawns on the next tick.
		framesToSpawn = (int)(Random.Range (m_DelayMin, m_DelayMax) / 0.02f);
	}

	void FixedUpdate() {
		if (PauseScreenController.isPaused)
			return;
		
		if (framesToSpawn > 0)
			--framesToSpawn;
		if (framesToSpawn == 0) {
			// Cleared before Spawn, which sets the next countdown itself.
			framesToSpawn = -1;
			Spawn ();
		}
	}

	public void StopSpawn() {
		framesToSpawn = -1;
	}

	void Spawn() {
		if (PauseScreenController.isPaused)
			return;
		if (WANetworkManager.instance.isReadyToPlay) {
			// Only the master client or an offline game creates pickups; other clients still
			// reschedule below.
			if (GameControllerChooser.instance.isOfflineMode || WANetworkManager.instance.isMasterClient) {
				JSONObject data = new JSONObject();
				MapInfo map = MapController.instance.GetCurrentMap();
				if (map != null) {
					data.AddField("x", Random.Range(map.bounds.xMin, map.bounds.xMax));
					// Pickups start at the map's top edge at a random x within its bounds.
					data.AddField("y", map.bounds.yMax);
					string temp = templates[Random.Range(0, templates.Length)];
					WAObjectsManager.instance.InstantiateMultiplayerObject(temp, null, data, (pickup) =>
					{
						// Parented under the spawner so Reset can find and destroy them as
						// children.
						pickup.transform.SetParent(transform);
					});
				}
			}
		}

		framesToSpawn = (int)(Random.Range (m_DelayMin, m_DelayMax) / 0.02f);
	}

	public void Reset() {
		PickupController[] pickups = GetComponentsInChildren<PickupController> ();
		foreach (var pickup in pickups)
			Destroy (pickup.gameObject);
	}
}

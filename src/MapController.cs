using UnityEngine;

/// <summary>
/// Switches between the maps of the scene and holds the preparing state before a match.
/// </summary>
public class MapController : MonoBehaviour
{
    public MapInfo[] maps;

    public bool isPrepairing { get; private set; }

    private int m_CurrentMapId = -1;

    private static MapController m_Instance = null;
    public static MapController instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<MapController>();
            return m_Instance;
        }
    }

    /// <summary>
    /// Activates map id (-1 picks one at random) and deactivates the others.
    /// </summary>
    public void GenerateMap(int id)
    {
        if (id < 0)
            id = Random.Range(0, maps.Length);
        m_CurrentMapId = id;
        for (int i = 0; i < maps.Length; i++)
        {
            maps[i].gameObject.SetActive(i == id);
        }
    }

    /// <summary>
    /// Null until a map has been generated.
    /// </summary>
    public MapInfo GetCurrentMap()
    {
        if (m_CurrentMapId < 0)
            return null;
        return maps[m_CurrentMapId];
    }

    public int GetCurrentMapId()
    {
        return m_CurrentMapId;
    }

    /// <summary>
    /// While preparing, planes other than the player's own are created hidden.
    /// </summary>
    public void StartGamePrepareAnimation()
    {
        isPrepairing = true;
    }

    public void KillAnimations()
    {
        isPrepairing = false;
    }

    /// <summary>
    /// Ends preparing, shows every plane of the match and starts the pickups.
    /// </summary>
    public void StartGame()
    {
        KillAnimations();
        var planes = GameControllerChooser.instance.gameController.playerPlanes;
        for (int i = 0; i < planes.Count; i++)
        {
            planes[i].SetVisible();
        }
        PickupSpawner.instance.StartSpawn();
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the offline and network match controllers: keeps the planes of the match.
/// </summary>
public abstract class IGameController : MonoBehaviour
{
    public List<PlaneController> playerPlanes = new List<PlaneController>();
    public Dictionary<string, string> userNicks = new Dictionary<string, string>();

    /// <summary>
    /// The local human plane, or null. planeInput and isBot are only known after Init.
    /// </summary>
    public PlaneController playerPlane
    {
        get
        {
            for (int i = 0; i < playerPlanes.Count; i++)
            {
                PlaneController plane = playerPlanes[i];
                if (plane != null && plane.isInitied && plane.planeInput.isMine && !plane.isBot)
                    return plane;
            }
            return null;
        }
    }

    public abstract void StartGame(MatchInfo matchInfo, System.Action onStarted);
    public abstract void StopGame(System.Action onStopped);

    /// <summary>
    /// Called from the plane's Awake and again after its Init; MatchStat gets it once it is
    /// initialised (MatchStat ignores repeats).
    /// </summary>
    public void RegisterPlane(PlaneController plane)
    {
        if (!playerPlanes.Contains(plane))
            playerPlanes.Add(plane);
        if (plane.isInitied)
            MatchStat.instance.Register(plane);
    }

    public void UnRegisterPlane(PlaneController plane)
    {
        playerPlanes.Remove(plane);
    }

    public PlaneController GetPlaneOf(string owner)
    {
        for (int i = 0; i < playerPlanes.Count; i++)
        {
            if (playerPlanes[i] == null)
                continue;
            // planeInput is set in Init, so the component is asked for directly.
            IPlaneInput input = playerPlanes[i].GetComponent<IPlaneInput>();
            if (input != null && input.owner == owner)
                return playerPlanes[i];
        }
        return null;
    }

    public PlaneController GetBotPlane()
    {
        for (int i = 0; i < playerPlanes.Count; i++)
        {
            if (playerPlanes[i] != null && playerPlanes[i].isInitied && playerPlanes[i].isBot)
                return playerPlanes[i];
        }
        return null;
    }
}

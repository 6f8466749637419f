/*
 * Packs a plane's spawn data into JSON using the keys IPlaneInput.OnObjectCreate reads. It then
 * spawns a network object from the player or bot prefab and passes its PlaneController to the
 * callback.
 */
using UnityEngine;
using Dordevel.Multiplayer;

public class PlaneFactory
{

    public static void CreatePlane(int teamId, string owner, bool isBot, PlaneBuilder builder, System.Action<PlaneController> onCreate = null)
    {
        JSONObject arg = new JSONObject();
        arg.AddField("isBot", isBot);
        arg.AddField("teamId", teamId);
        // Human players always use spawn point 0, while bots pick one of the others, so with 4
        // points a bot gets 1, 2 or 3. On a map with a single point, bots also use 0.
        int spawnPos = 0;
        if (isBot && MapController.instance.GetCurrentMap().spawnPositions.Length > 1)
        {
            spawnPos = Random.Range(1, MapController.instance.GetCurrentMap().spawnPositions.Length);
            
        }
        arg.AddField("spawnPos", spawnPos);
        arg.AddField("pbString", builder.GetStringData());
        if (!isBot)
        {
            WAObjectsManager.instance.InstantiateMultiplayerObject("PlayerPlane", owner, arg, plPlane =>
            {
                if (onCreate != null)
                {
                    onCreate(plPlane.GetComponent<PlaneController>());
                }
            });
        } else
        {
            WAObjectsManager.instance.InstantiateMultiplayerObject("BotPlane", owner, arg, botPlane =>
            {
                if (onCreate != null)
                {
                    onCreate(botPlane.GetComponent<PlaneController>());
                }
            });
        }
        
    }
}

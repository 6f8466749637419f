/*
 * Sends and handles three small room messages (ready, map id and nickname) over the
 * MultiplayerObject RPC channel, using the Messages value as the integer code. Received messages
 * are forwarded to NetworkGameController, MapController, the game controller's nickname table and
 * MatchStat. The game timer is also synced as a JSON "time" field.
 */
using UnityEngine;
using Dordevel.Multiplayer;

public class NetworkSync : MultiplayerObject
{
    /// <summary>
    /// The int values of these members are the message codes on the wire, so reordering them
    /// changes what both sides read.
    /// </summary>
    private enum Messages
    {
        setMap,
        setName,
        ready
    }

    private static NetworkSync m_Instance = null;
    public static NetworkSync instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<NetworkSync>();
            return m_Instance;
        }
    }

    public override void OnMessageRecieved(int code, string data)
    {
        switch((Messages)code)
        {
					   case (Messages.ready):
            NetworkGameController.instance.SetOpponentReady();
            break;
					   case (Messages.setMap):
					       Debug.Log("Set map");
            MapController.instance.GenerateMap(int.Parse(data));
            MapInfo map = MapController.instance.GetCurrentMap();
            NetworkGameController.instance.MapChanged(map);
            break;
					   case (Messages.setName):
            // The payload is userId~base64 nickname~first flag~rating~wins/games, and the base64
            // keeps a '~' inside a nickname from splitting the fields. Example: five parts with
            // "120" and "3/7" give rating 120 and wins "3/7", and a payload with only three parts
            // falls back to "0" and "0/0".
            string[] parts = data.Split('~');
            // Any earlier entry for this user is removed first, so the new nickname replaces it.
            if(GameControllerChooser.instance.gameController.userNicks.ContainsKey(parts[0]))
            {
                GameControllerChooser.instance.gameController.userNicks.Remove(parts[0]);
            }
            string nick = Utils.FromBase64(parts[1]);
            GameControllerChooser.instance.gameController.userNicks.Add(parts[0], nick);
            // Only a first-time send carries "1"; resends after a game start leave the flag empty,
            // so there is no notice and no enemy info.
            if(parts[2] == "1")
            {
                MessageBus.Send(MessageBus.Params.aimMessage, string.Format(Localizator.s("player_joined"), nick));
                string rating = parts.Length > 3 ? parts[3] : "0";
                string wins = parts.Length > 4 ? parts[4] : "0/0";
                GameScreenController.instance.enemyInfo.SetUserData(nick, rating, wins);
            }
            // A plane created before its nickname arrived takes it now, as Init would have.
            PlaneController plane = GameControllerChooser.instance.gameController.GetPlaneOf(parts[0]);
            if (plane != null && plane.planeInput != null)
                plane.planeInput.nickname = nick;
            MatchStat.instance.SetList();
            break;
        }
    }


    public void SendReady()
    {
        SendRPC((int)Messages.ready, string.Empty);
    }


    public void SendSetMap(int id)
    {
        SendRPC((int)Messages.setMap, id.ToString());
    }


    public void SendNickname(bool firstTime)
    {
        Debug.Log("Send nick " + PlayerInfo.GetNickname());
        SendRPC((int)Messages.setName, WANetworkManager.instance.userId + "~" + Utils.ToBase64(PlayerInfo.GetNickname()) + "~" + (firstTime ? "1" : string.Empty) + "~" + PlayerInfo.Get(PlayerInfo.Param.Rating) + "~" + PlayerInfo.Get(PlayerInfo.Param.WinsCount) + "/" + PlayerInfo.Get(PlayerInfo.Param.GamesCount));
    }


    protected override void OnSync(JSONObject json)
    {
        // A null sync payload is ignored and the timer keeps its value.
        if (json == null)
            return;

        float time = json.GetField("time").f;
        GameControllerChooser.instance.SetTime(time);
    }

    protected override JSONObject GetSyncData()
    {
        JSONObject jo = new JSONObject();
        jo.AddField("time", GameControllerChooser.instance.gameTimer);
        return jo;
    }
}

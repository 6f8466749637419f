/*
 * Keeps the in-room player list as a lazily created singleton, each entry pairing a player id with
 * the last sync version it reported. The list is rebuilt with only the local user on room join,
 * changed by join and leave notices, replaced by lists received from the master, and broadcast by
 * SendPlayerList. The network manager reads it to tell when every player has reached the current
 * sync counter.
 */
using System.Collections.Generic;
using Dordevel.Multiplayer;

namespace Dordevel.Multiplayer
{
    public class WAPlayersController
    {
        public class Player
        {
            public string id;
            public long syncVersion;

            public Player()
            {

            }
        }

        private static WAPlayersController m_Instance = null;

        public static WAPlayersController instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new WAPlayersController();
                    m_Instance.Reset();
                }
                return m_Instance;
            }
        }

        public void Reset()
        {
            UnityEngine.Debug.Log("Reset players");
            players = new List<Player>();
        }

        public List<Player> players { get; private set; }

        /// <summary>
        /// Linear search by id; returns the first matching index, or -1.
        /// </summary>
        public int FindPlayer(string id)
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        public void SyncPlayerToVersion(string playerId, long version)
        {
            for(int i = 0; i < players.Count; i++)
            {
                if (players[i].id == playerId)
                {
                    players[i].syncVersion = version;
                }
            }
        }

        /// <summary>
        /// Every entry is checked; an empty list counts as all synced.
        /// </summary>
        public bool IsAllPlayersSynced(long clientSyncCounter)
        {
            bool result = true;
            for (int i = 0; i < players.Count; i++)
            {
                if (players[i].syncVersion != clientSyncCounter)
                {
                    result = false;
                }
            }

            return result;
        }

        public int GetNotSyncedPlayersCount()
        {
            int result = 0;
            for (int i = 0; i < players.Count; i++)
            {
                // Players whose version differs from the current sync counter are not yet synced.
                if (players[i].syncVersion != WASynchronizer.instance.syncCounter)
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the list in the received order and skips entries without a string. Each known
        /// player keeps its syncVersion, new ids start at 0, and ids missing from the incoming list
        /// are dropped.
        /// </summary>
        public void OnPlayersListRecieved(JSONObject playersData)
        {
            List<Player> newPlayers = new List<Player>();
            for (int i = 0; i < playersData.list.Count; i++) {
                if (playersData.list[i].str == null) {
                    continue;
                }
                long v = 0;
                int it = FindPlayer(playersData.list[i].str);
                if (it >= 0)
                {
                    v = players[it].syncVersion;
                }
                newPlayers.Add(new Player { id = playersData.list[i].str, syncVersion = v });
            }
            players.Clear();
            players.AddRange(newPlayers);
        }

        public void OnRoomJoined() {
            this.players = new List<Player>();
            this.players.Add(new Player { id = WANetworkManager.instance.userId });
        }

        public void OnOtherPlayerRoomJoined(string playerId)
        {
            int it = FindPlayer(playerId);
            if (it == -1)
            {
                this.players.Add(new Player { id = playerId });
            }
        }

        public void OnOtherPlayerRoomLeft(string playerId)
        {
            int it = FindPlayer(playerId);
            if (it >= 0)
            {
                this.players.RemoveAt(it);
            }
        }

        public void SendPlayerList() {
            JSONObject data = new JSONObject();
            for (int i = 0; i < players.Count; i++) {
                data.Add(players[i].id);
            }
            // Sent without lockstep and without an echo, so the sender keeps its own list as it
            // is.
            WANetworkManager.instance.SendEventToRoom(RoomEvents.playerList, data, false, false);
        }

    }
}

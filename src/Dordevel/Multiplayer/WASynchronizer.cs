using System.Collections.Generic;
using UnityEngine;

namespace Dordevel.Multiplayer
{
    /// <summary>
    /// Whether this client's objects match the master's, and the resync that restores it:
    /// syncRequest (everyone unsynced, syncCounter raised) -> the master's objects as addOpject ->
    /// syncResponse {version} -> each client that holds them answers syncResponseWithResult ->
    /// masterSynced once all players are at the version (sent by WANetworkManager) -> Sync.
    /// </summary>
    public class WASynchronizer
    {
        // Seconds before an unfinished resync is asked for again.
        private const float RESYNC_TIMEOUT = 5f;

        private static WASynchronizer m_Instance = null;

        public static WASynchronizer instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new WASynchronizer();
                    m_Instance.Reset();
                }
                return m_Instance;
            }
        }

        public long syncCounter { get; private set; }
        public bool isSynced { get; private set; }

        private bool m_IsResyncing;
        // Ids the resync's addOpject messages told about; all must be held before answering.
        private List<string> m_AnnouncedIds = new List<string>();
        // Version of the syncResponse still waiting for an answer, -1 when none.
        private long m_PendingVersion = -1;
        private Coroutine m_Timeout;

        public void Reset()
        {
            syncCounter = 0;
            isSynced = false;
            EndResync();
        }

        public void Sync()
        {
            isSynced = true;
            EndResync();
        }

        public void StopSync()
        {
            isSynced = false;
            EndResync();
        }

        private void EndResync()
        {
            m_IsResyncing = false;
            m_AnnouncedIds.Clear();
            m_PendingVersion = -1;
        }

        public void StartResync()
        {
            WANetworkManager manager = WANetworkManager.instance;
            if (manager.roomId == null)
            {
                return;
            }
            Utils.Log("Start resync");
            manager.SendEventToRoom(RoomEvents.syncRequest, null, false, true);
            if (m_Timeout != null)
            {
                manager.StopCoroutine(m_Timeout);
            }
            m_Timeout = manager.StartCoroutine(manager.StartSyncTimeout(RESYNC_TIMEOUT));
        }

        /// <summary>
        /// On syncRequest, on every client.
        /// </summary>
        public void OnResyncInited()
        {
            syncCounter++;
            isSynced = false;
            EndResync();
            m_IsResyncing = true;
            if (WANetworkManager.instance.isMasterClient)
            {
                WAObjectsManager.instance.SendSyncData();
                JSONObject data = new JSONObject();
                data.AddField("version", syncCounter);
                WANetworkManager.instance.SendEventToRoom(RoomEvents.syncResponse, data, false, true);
            }
        }

        internal void OnObjectAnnounced(string id)
        {
            if (m_IsResyncing)
            {
                m_AnnouncedIds.Add(id);
            }
        }

        /// <summary>
        /// On syncResponse: answers at once if every announced object is held, else waits for the
        /// next addOpject.
        /// </summary>
        public void CheckSynced(long version)
        {
            m_PendingVersion = version;
            CheckSynced();
        }

        /// <summary>
        /// After each addOpject: answers a waiting syncResponse once every announced object is held.
        /// </summary>
        public void CheckSynced()
        {
            if (m_PendingVersion < 0)
            {
                return;
            }
            foreach (string id in m_AnnouncedIds)
            {
                if (!WAObjectsManager.instance.HasObject(id))
                {
                    return;
                }
            }
            long version = m_PendingVersion;
            EndResync();
            // Take the master's count, so a client that joined later agrees with it.
            syncCounter = version;
            JSONObject data = new JSONObject();
            data.AddField("version", version);
            data.AddField("clientId", WANetworkManager.instance.userId);
            WANetworkManager.instance.SendEventToRoom(RoomEvents.syncResponseWithResult, data, false, true);
        }
    }
}

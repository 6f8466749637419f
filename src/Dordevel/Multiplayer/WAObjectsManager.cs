/*
 * A lazily created singleton keeps three maps keyed by object id: the live objects, their prefab
 * names and the pending creation callbacks. A spawn request goes to the room as an addOpject
 * event, or straight to OnInstantiateConfirmed when offline. Each client builds the object from
 * Resources only when that confirmation arrives, so the id exists locally only after the round
 * trip. Inputs, RPCs and owner connection changes are looked up by id or owner and passed to the
 * MultiplayerObject, and destroyed Unity objects count as missing. During a resync the master
 * re-announces every object through the same addOpject path, and WASynchronizer counts those
 * announcements.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dordevel.Multiplayer
{
    /// <summary>
    /// Keeps the networked objects by id, creates them on every client and routes RPCs and input
    /// events to them.
    /// </summary>
    public class WAObjectsManager
    {
        private static WAObjectsManager m_Instance = null;

        public static WAObjectsManager instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new WAObjectsManager();
                    m_Instance.Reset();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// Scene objects register here from their own Awake and survive Reset. Entries can still
        /// point at destroyed objects, so reads go through GetObject rather than straight to the
        /// dictionary.
        /// </summary>
        private Dictionary<string, MultiplayerObject> m_Objects = new Dictionary<string, MultiplayerObject>();
        // Prefab of each object, resent by the master in a resync.
        private Dictionary<string, string> m_Prefabs = new Dictionary<string, string>();
        // onCreate callbacks of the objects this client asked for, until they are created.
        private Dictionary<string, System.Action<GameObject>> m_OnCreate = new Dictionary<string, System.Action<GameObject>>();

        /// <summary>
        /// Forgets spawned objects and pending callbacks; scene objects stay registered.
        /// </summary>
        public void Reset()
        {
            // The keys are copied first because removing entries from a dictionary while
            // enumerating it throws.
            List<string> ids = new List<string>(m_Objects.Keys);
            foreach (string id in ids)
            {
                MultiplayerObject obj = m_Objects[id];
                // Unity's null check is also true for destroyed objects, so their entries are
                // dropped even if they were scene objects.
                if (obj == null || !obj.isSceneObject)
                {
                    m_Objects.Remove(id);
                    m_Prefabs.Remove(id);
                }
            }
            // Pending callbacks are dropped, so a creation confirmed after a Reset still builds
            // the object but calls no onCreate.
            m_OnCreate.Clear();
        }

        public void Clear()
        {
            Reset();
        }

        internal void RegisterSceneObject(MultiplayerObject obj)
        {
            m_Objects[obj.id] = obj;
            // A scene object's prefab entry is its own id, which is its GameObject name, and
            // SendSyncData resends that. A client that already holds that id only applies the sync
            // data.
            m_Prefabs[obj.id] = obj.id;
        }

        internal bool HasObject(string id)
        {
            return GetObject(id) != null;
        }

        // Null for unknown ids and for destroyed objects.
        private MultiplayerObject GetObject(string id)
        {
            MultiplayerObject obj;
            if (id == null || !m_Objects.TryGetValue(id, out obj) || obj == null)
            {
                return null;
            }
            return obj;
        }

        public void InstantiateMultiplayerObject(string prefab, string owner, JSONObject data, System.Action<GameObject> onCreate)
        {
            // The id is made before the round trip, so the onCreate callback can be filed under it
            // and found again when the confirmation comes back with the same hashCode.
            string id = Utils.GetUUID();
            if (onCreate != null)
            {
                m_OnCreate[id] = onCreate;
            }
            // Offline there is no room, so the confirmation runs on this same call, and onCreate
            // fires before this method returns.
            if (GameControllerChooser.instance.isOfflineMode)
            {
                OnInstantiateConfirmed(prefab, owner, id, data);
                return;
            }
            WANetworkManager.instance.SendEventToRoom(RoomEvents.addOpject, CreateObjectMessage(prefab, owner, id, data));
        }

        /// <summary>
        /// Runs on every client for each addOpject: creates the object, or syncs it when this
        /// client already holds that id.
        /// </summary>
        public void OnInstantiateConfirmed(string prefab, string owner, string id, JSONObject data)
        {
            // The id is announced before the lookup, so ids this client already holds also count
            // toward the resync's set; WASynchronizer ignores the call unless a resync is running.
            WASynchronizer.instance.OnObjectAnnounced(id);
            MultiplayerObject held = GetObject(id);
            if (held != null)
            {
                // An id this client already holds only gets the data as sync state, and
                // OnObjectCreate does not run again; this is how the master's resync messages
                // update existing objects.
                held.ApplySync(data);
                return;
            }
            GameObject template = Resources.Load<GameObject>(prefab);
            // With no prefab, the id stays unregistered, so HasObject stays false for it and a
            // waiting syncResponse answer is not sent.
            if (template == null)
            {
                Utils.LogError("No prefab " + prefab + " for object " + id);
                return;
            }
            GameObject go = Object.Instantiate(template);
            // The prefab's root is expected to carry a MultiplayerObject component.
            MultiplayerObject obj = go.GetComponent<MultiplayerObject>();
            obj.id = id;
            obj.owner = owner;
            // The object is registered before OnObjectCreate, so it can already be found by its id
            // from inside its own create handler.
            m_Objects[id] = obj;
            m_Prefabs[id] = prefab;
            obj.OnObjectCreate(data);
            System.Action<GameObject> onCreate;
            // Only the client that asked for the object holds a callback for this id; other
            // clients just create it.
            if (m_OnCreate.TryGetValue(id, out onCreate))
            {
                m_OnCreate.Remove(id);
                onCreate(go);
            }
        }

        /// <summary>
        /// Returns false when the id is unknown or its object has been destroyed, so a caller can
        /// tell an unhandled event from a handled one.
        /// </summary>
        public bool ProcessInputForObject(string id, JSONObject inputEvent)
        {
            MultiplayerObject obj = GetObject(id);
            if (obj == null)
            {
                return false;
            }
            obj.ApplyInputEvent(InputEvent.FromJSON(inputEvent));
            return true;
        }

        public bool ProcessRPCForObject(string id, JSONObject eventData)
        {
            MultiplayerObject obj = GetObject(id);
            if (obj == null)
            {
                return false;
            }
            // msgCode arrives as a JSON number (a double) and is cast to int; msgData is read as
            // the string field.
            obj.OnMessageRecieved((int)eventData.GetField("msgCode").n, eventData.GetField("msgData").str);
            return true;
        }

        public void OnOwnerConnected(string owner)
        {
            foreach (MultiplayerObject obj in GetObjectsOf(owner))
            {
                obj.OnOwnerConnected();
            }
        }

        public void OnOwnerDisconnected(string owner)
        {
            foreach (MultiplayerObject obj in GetObjectsOf(owner))
            {
                obj.OnOwnerDisconnected();
            }
        }

        /// <summary>
        /// A null or empty owner matches nothing, so unowned objects never get owner connect or
        /// disconnect calls.
        /// </summary>
        private List<MultiplayerObject> GetObjectsOf(string owner)
        {
            List<MultiplayerObject> result = new List<MultiplayerObject>();
            if (string.IsNullOrEmpty(owner))
            {
                return result;
            }
            foreach (MultiplayerObject obj in m_Objects.Values)
            {
                if (obj != null && obj.owner == owner)
                {
                    result.Add(obj);
                }
            }
            return result;
        }

        /// <summary>
        /// Master side of a resync: every object's sync data goes out as addOpject, right away and
        /// back to this client too, so all clients (the master included) hold the same rounded state.
        /// </summary>
        internal void SendSyncData()
        {
            // The loop walks a copy of the values, so changes to m_Objects during the sends cannot
            // break the enumeration.
            List<MultiplayerObject> objects = new List<MultiplayerObject>(m_Objects.Values);
            foreach (MultiplayerObject obj in objects)
            {
                if (obj == null)
                {
                    continue;
                }
                // m_Prefabs is read through its indexer, so each live object needs a prefab entry;
                // both registration paths add one along with m_Objects.
                JSONObject message = CreateObjectMessage(m_Prefabs[obj.id], obj.owner, obj.id, obj.CollectSyncData());
                WANetworkManager.instance.SendEventToRoom(RoomEvents.addOpject, message, false, true);
            }
        }

        private static JSONObject CreateObjectMessage(string prefab, string owner, string id, JSONObject data)
        {
            JSONObject message = new JSONObject();
            message.AddField("prefab", prefab);
            // A null owner is sent as an empty string, which isMine reads as unowned, so the
            // master client controls that object.
            message.AddField("owner", owner ?? string.Empty);
            message.AddField("hashCode", id);
            if (data != null)
            {
                // objData is left out entirely when there is no data, for example for an object
                // whose GetSyncData keeps the base class's null.
                message.AddField("objData", data);
            }
            return message;
        }
    }
}

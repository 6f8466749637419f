using UnityEngine;

namespace Dordevel.Multiplayer
{
    /// <summary>
    /// Base of every networked object. WAObjectsManager finds it by id (sent as "hashCode") and
    /// hands it creation data, sync data, RPCs and input events.
    /// </summary>
    public abstract class MultiplayerObject : MonoBehaviour
    {
        public string id;
        public string owner;
        /// <summary>
        /// Placed in the scene rather than spawned: its id is its GameObject's name.
        /// </summary>
        public bool isSceneObject;

        /// <summary>
        /// Offline everything is mine; online an object is mine when I own it, or when it has no
        /// owner and I am the master client.
        /// </summary>
        public bool isMine
        {
            get
            {
                if (GameControllerChooser.instance.isOfflineMode)
                {
                    return true;
                }
                if (string.IsNullOrEmpty(owner))
                {
                    return WANetworkManager.instance.isMasterClient;
                }
                return owner == WANetworkManager.instance.userId;
            }
        }

        private void Awake()
        {
            if (isSceneObject)
            {
                id = gameObject.name;
                WAObjectsManager.instance.RegisterSceneObject(this);
            }
        }

        public virtual void OnObjectCreate(JSONObject data)
        {
        }

        protected virtual void OnSync(JSONObject data)
        {
        }

        /// <summary>
        /// State sent by the master during a resync; null sends none.
        /// </summary>
        protected virtual JSONObject GetSyncData()
        {
            return null;
        }

        public virtual void OnMessageRecieved(int code, string data)
        {
        }

        protected virtual void OnInputEvent(InputEvent inputEvent)
        {
        }

        public virtual void OnOwnerConnected()
        {
        }

        public virtual void OnOwnerDisconnected()
        {
        }

        // Entry points for WAObjectsManager to the protected virtuals.
        public void ApplySync(JSONObject data)
        {
            OnSync(data);
        }

        public JSONObject CollectSyncData()
        {
            return GetSyncData();
        }

        public void ApplyInputEvent(InputEvent inputEvent)
        {
            OnInputEvent(inputEvent);
        }

        public void SendRPC(int code, string data, bool returnToSender = true, bool atLockstep = true)
        {
            if (GameControllerChooser.instance.isOfflineMode)
            {
                OnMessageRecieved(code, data);
                return;
            }
            WANetworkManager.instance.SendRPC(id, code, data, returnToSender, atLockstep);
        }

        /// <summary>
        /// Only the object's own client sends its input; every client applies it at the same
        /// lockstep moment.
        /// </summary>
        public void SendInputEvent(InputEvent inputEvent)
        {
            if (!isMine)
            {
                return;
            }
            if (GameControllerChooser.instance.isOfflineMode)
            {
                OnInputEvent(inputEvent);
                return;
            }
            JSONObject data = new JSONObject();
            data.AddField("hashCode", id);
            data.AddField("inputEvent", inputEvent.ToJSON());
            WANetworkManager.instance.SendEventToRoom(RoomEvents.input, data);
        }
    }
}

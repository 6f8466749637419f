// Stand-in for SocketIOComponent of the Socket.IO for Unity asset, built on the SocketIOClient package
// (WebSocket only). Events and acks arrive on other threads and are handed to the handlers in Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using SocketIOClient;
using SocketIOClient.Common;
using UnityEngine;

namespace SocketIO
{
    public class SocketIOConnection
    {
        internal SocketIOClient.SocketIO client;

        public bool IsConnected
        {
            get { return client != null && client.Connected; }
        }
    }

    public class SocketIOComponent : MonoBehaviour
    {
        public string CloudURL = "ws://127.0.0.1:4567/socket.io/?EIO=4&transport=websocket";
        public string LocalURL = "ws://127.0.0.1:4567/socket.io/?EIO=4&transport=websocket";
        public bool UseLocal = false;
        // Kept for the asset's settings; the server decides the ping timing in Socket.IO 4.
        public float PingInterval = 25f;
        public float PingTimeout = 60f;
        public bool AutoConnect = true;

        public SocketIOConnection Socket { get; } = new SocketIOConnection();

        private Uri m_Uri;
        private bool m_Open;
        private Task m_Sends = Task.CompletedTask;
        private readonly ConcurrentQueue<Action> m_Queue = new ConcurrentQueue<Action>();
        private readonly Dictionary<string, List<Action<SocketIOEvent>>> m_Handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();

        public virtual void Awake()
        {
            Uri url = new Uri(UseLocal ? LocalURL : CloudURL);
            // Only the host and port of the chosen URL reach the client here, so any path or query
            // in it is dropped, while the asset's own socket opens the URL as given.
            m_Uri = new Uri("http://" + url.Host + ":" + url.Port);
            if (AutoConnect)
            {
                Connect();
            }
        }

        public void Update()
        {
            Action action;
            while (m_Queue.TryDequeue(out action))
            {
                action();
            }
        }

        public void On(string ev, Action<SocketIOEvent> handler)
        {
            if (!m_Handlers.ContainsKey(ev))
            {
                m_Handlers[ev] = new List<Action<SocketIOEvent>>();
            }
            m_Handlers[ev].Add(handler);
        }

        // Starts connecting in the background; "connect" or "error" follows in Update.
        public void Connect()
        {
            if (Socket.client != null)
            {
                return;
            }
            SocketIOClient.SocketIO client = new SocketIOClient.SocketIO(m_Uri, new SocketIOOptions
            {
                EIO = EngineIO.V4,
                Transport = TransportProtocol.WebSocket,
                AutoUpgrade = false,
                Reconnection = false
            });
            Socket.client = client;
            client.OnConnected += (sender, e) => Post(client, () =>
            {
                m_Open = true;
                Fire("connect", null);
            });
            client.OnDisconnected += (sender, reason) => Post(client, () => Fire(Forget() ? "disconnect" : "error", Text(reason)));
            client.OnError += (sender, error) => Post(client, () => Fire("error", Text(error)));
            client.OnAny((name, ctx) =>
            {
                JSONObject args = new JSONObject(ctx.RawText);
                args.list.RemoveAt(0);
                JSONObject data = args.Count == 0 ? null : args.Count == 1 ? args[0] : args;
                Post(client, () => Fire(name, data));
                return Task.CompletedTask;
            });
            Task.Run(async () =>
            {
                try
                {
                    await client.ConnectAsync();
                }
                catch (Exception e)
                {
                    Post(client, () =>
                    {
                        Forget();
                        Fire("error", Text(e.Message));
                    });
                }
            });
        }

        // A destroyed component leaves the server, as the asset's socket closes with its object.
        void OnDestroy()
        {
            Close();
        }

        public void Close()
        {
            if (Socket.client != null && Forget())
            {
                Fire("disconnect", Text("io client disconnect"));
            }
        }

        public void Emit(string ev, JSONObject data)
        {
            Emit(ev, data, null);
        }

        public void Emit(string ev, Action<JSONObject> ack)
        {
            Emit(ev, null, ack);
        }

        // Does nothing while not connected. The ack gets the array of the server's ack arguments.
        public void Emit(string ev, JSONObject data, Action<JSONObject> ack)
        {
            SocketIOClient.SocketIO client = Socket.client;
            if (client == null || !client.Connected)
            {
                return;
            }
            object[] args = data == null ? new object[0] : new object[] { JsonSerializer.Deserialize<JsonElement>(data.ToString()) };
            // Sends are chained so they leave in the order they were made.
            m_Sends = m_Sends.ContinueWith(t => ack == null ? client.EmitAsync(ev, args) : client.EmitAsync(ev, args, msg =>
            {
                JSONObject result = new JSONObject(msg.RawText);
                m_Queue.Enqueue(() => ack(result));
                return Task.CompletedTask;
            })).Unwrap();
        }

        // Runs the action in Update, unless the client has been replaced or closed by then.
        private void Post(SocketIOClient.SocketIO client, Action action)
        {
            m_Queue.Enqueue(() =>
            {
                if (Socket.client == client)
                {
                    action();
                }
            });
        }

        // Forgets the client and disconnects it in the background; true when it had connected.
        private bool Forget()
        {
            SocketIOClient.SocketIO client = Socket.client;
            bool wasOpen = m_Open;
            Socket.client = null;
            m_Open = false;
            Task.Run(async () =>
            {
                try
                {
                    await client.DisconnectAsync();
                }
                catch (Exception)
                {
                }
                client.Dispose();
            });
            return wasOpen;
        }

        private void Fire(string ev, JSONObject data)
        {
            List<Action<SocketIOEvent>> handlers;
            if (m_Handlers.TryGetValue(ev, out handlers))
            {
                foreach (Action<SocketIOEvent> handler in handlers.ToArray())
                {
                    handler(new SocketIOEvent(ev, data));
                }
            }
        }

        private static JSONObject Text(string s)
        {
            return new JSONObject { type = JSONObject.Type.STRING, str = s };
        }
    }
}

using System.Diagnostics;
using UnityEngine;

namespace Dordevel.Multiplayer
{
    /// <summary>
    /// Follows the room server's clock, so every client stamps and runs lockstep messages on the
    /// same time line. Measured on the real clock, not Time.time.
    /// </summary>
    public class WALockStepSyncer : MonoBehaviour
    {
        // Milliseconds between two questions to the server's clock.
        private const double REQUEST_INTERVAL = 1000.0;

        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();

        private WASocketIOComponent m_Socket;
        private bool m_IsSyncing;
        private double m_LastRequestTime;
        // Server clock minus local clock, and the latest round trip, in milliseconds.
        private double m_Offset;
        private double m_RoundTrip;

        public bool IsReadyToSend { get; private set; }

        /// <summary>
        /// The server's clock in 1/100 s.
        /// </summary>
        public long LockStepTime
        {
            get { return (long)((LocalTime + m_Offset) / 10.0); }
        }

        /// <summary>
        /// The round trip to the server in 1/100 s.
        /// </summary>
        public long CommandDelay
        {
            get { return (long)(m_RoundTrip / 10.0); }
        }

        private static double LocalTime
        {
            get { return s_Clock.Elapsed.TotalMilliseconds; }
        }

        public void Init(WASocketIOComponent socket)
        {
            m_Socket = socket;
        }

        public void StartSync()
        {
            m_IsSyncing = true;
            IsReadyToSend = false;
            RequestTime();
        }

        public void StopSync()
        {
            m_IsSyncing = false;
            IsReadyToSend = false;
        }

        private void Update()
        {
            if (m_IsSyncing && LocalTime - m_LastRequestTime >= REQUEST_INTERVAL)
            {
                RequestTime();
            }
        }

        private void RequestTime()
        {
            double sentAt = LocalTime;
            m_LastRequestTime = sentAt;
            m_Socket.Emit("time", (JSONObject e) =>
            {
                if (!m_IsSyncing)
                {
                    return;
                }
                double now = LocalTime;
                double serverTime = e[0].GetField("time").n;
                m_RoundTrip = now - sentAt;
                m_Offset = serverTime + m_RoundTrip / 2.0 - now;
                IsReadyToSend = true;
            });
        }
    }
}

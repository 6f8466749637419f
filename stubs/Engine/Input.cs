// Stand-in for UnityEngine.Input and KeyCode: the start and the tests say which keys are down
// (Input.SetKey); each frame sees the state as it was when the frame began.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        LeftShift = 304
    }

    public static class Input
    {
        static readonly object s_Lock = new object();
        static readonly HashSet<KeyCode> s_Requested = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Released = new HashSet<KeyCode>();

        // Not a Unity API: the player's hands. Seen from the next frame on.
        public static void SetKey(KeyCode key, bool down)
        {
            lock (s_Lock)
            {
                if (down)
                {
                    s_Requested.Add(key);
                }
                else
                {
                    s_Requested.Remove(key);
                }
            }
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Released.Contains(key);
        }

        internal static void BeginFrame()
        {
            HashSet<KeyCode> down;
            lock (s_Lock)
            {
                down = new HashSet<KeyCode>(s_Requested);
            }
            HashSet<KeyCode> released = new HashSet<KeyCode>(s_Down);
            released.ExceptWith(down);
            s_Down = down;
            s_Released = released;
        }

        internal static void Clear()
        {
            lock (s_Lock)
            {
                s_Requested.Clear();
            }
            s_Down = new HashSet<KeyCode>();
            s_Released = new HashSet<KeyCode>();
        }
    }
}

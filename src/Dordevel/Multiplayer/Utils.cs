/*
 * Small static helpers for the multiplayer code: a new GUID string for each spawned object's id,
 * logging that prints only when a WANetworkManager exists and has logging on, error logging that
 * prints whenever it is called, and UTF-8 text round-tripped through Base64.
 */
using System;
using System.Text;
using UnityEngine;

namespace Dordevel.Multiplayer
{
    public static class Utils
    {
        public static string GetUUID()
        {
            return Guid.NewGuid().ToString();
        }

        public static void Log(string message)
        {
            if (WANetworkManager.instance != null && WANetworkManager.instance.enableLogging)
            {
                Debug.Log(message);
            }
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }

        public static string ToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string FromBase64(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}

// Stand-in for the analytics service: prints each event.
using System.Collections.Generic;
using System.Linq;

public static class Analytics
{
    public static void LogEvent(string name, Dictionary<string, object> values)
    {
        string text = values == null ? string.Empty : string.Join(", ", values.Select(v => v.Key + "=" + v.Value));
        UnityEngine.Debug.Log("[analytics] " + name + " {" + text + "}");
    }
}

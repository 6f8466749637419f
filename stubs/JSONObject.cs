// Stand-in for the JSONObject class that ships with the Socket.IO for Unity asset.
// Parsing and writing are left to System.Text.Json; numbers are kept as double.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.OBJECT;
    // Array items, or an object's values in the order of keys.
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys = new List<string>();
    public string str;
    public double n;
    public bool b;

    public float f { get { return (float)n; } }
    public int Count { get { return list.Count; } }
    public JSONObject this[int index] { get { return list[index]; } }

    public JSONObject()
    {
    }

    public JSONObject(string json)
    {
        using (JsonDocument doc = JsonDocument.Parse(json))
        {
            Read(doc.RootElement);
        }
    }

    static JSONObject Create(JsonElement element)
    {
        JSONObject obj = new JSONObject();
        obj.Read(element);
        return obj;
    }

    static JSONObject Value(Type type, string s, double num, bool flag)
    {
        return new JSONObject { type = type, str = s, n = num, b = flag };
    }

    void Read(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    AddField(p.Name, Create(p.Value));
                }
                break;
            case JsonValueKind.Array:
                type = Type.ARRAY;
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(Create(item));
                }
                break;
            case JsonValueKind.String: type = Type.STRING; str = e.GetString(); break;
            case JsonValueKind.Number: type = Type.NUMBER; n = e.GetDouble(); break;
            case JsonValueKind.True: type = Type.BOOL; b = true; break;
            case JsonValueKind.False: type = Type.BOOL; b = false; break;
            default: type = Type.NULL; break;
        }
    }

    // Turns an empty object into an array, as the asset does.
    public void Add(JSONObject item)
    {
        if (type == Type.OBJECT && keys.Count == 0)
        {
            type = Type.ARRAY;
        }
        list.Add(item);
    }

    public void Add(string val)
    {
        Add(Value(Type.STRING, val, 0, false));
    }

    // A second AddField with the same name replaces the value, so the JSON text has no duplicate keys.
    public void AddField(string name, JSONObject obj)
    {
        int i = keys.IndexOf(name);
        if (i >= 0)
        {
            list[i] = obj;
            return;
        }
        // An array becomes an object whose items are keyed by their index, so they stay in list.
        if (type == Type.ARRAY)
        {
            for (int k = 0; k < list.Count; k++)
            {
                keys.Add(k.ToString(CultureInfo.InvariantCulture));
            }
        }
        type = Type.OBJECT;
        keys.Add(name);
        list.Add(obj);
    }

    public void AddField(string name, string val)
    {
        AddField(name, val == null ? Value(Type.NULL, null, 0, false) : Value(Type.STRING, val, 0, false));
    }

    public void AddField(string name, bool val)
    {
        AddField(name, Value(Type.BOOL, null, 0, val));
    }

    public void AddField(string name, int val)
    {
        AddField(name, Value(Type.NUMBER, null, val, false));
    }

    public void AddField(string name, long val)
    {
        AddField(name, Value(Type.NUMBER, null, val, false));
    }

    // Kept as the float's shortest decimal text, so 0.1f is written as 0.1 and reads back as 0.1f.
    public void AddField(string name, float val)
    {
        AddField(name, Value(Type.NUMBER, null, double.Parse(val.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture), false));
    }

    public JSONObject GetField(string name)
    {
        int i = keys.IndexOf(name);
        return (type == Type.OBJECT && i >= 0) ? list[i] : null;
    }

    public bool HasField(string name)
    {
        return GetField(name) != null;
    }

    public override string ToString()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    void Write(Utf8JsonWriter w)
    {
        switch (type)
        {
            case Type.OBJECT:
                w.WriteStartObject();
                for (int i = 0; i < keys.Count; i++)
                {
                    w.WritePropertyName(keys[i]);
                    list[i].Write(w);
                }
                w.WriteEndObject();
                break;
            case Type.ARRAY:
                w.WriteStartArray();
                foreach (JSONObject item in list)
                {
                    item.Write(w);
                }
                w.WriteEndArray();
                break;
            case Type.STRING: w.WriteStringValue(str); break;
            case Type.BOOL: w.WriteBooleanValue(b); break;
            // Whole numbers are written without a fraction or exponent (lockstep times, ms clocks).
            case Type.NUMBER:
                if (n == System.Math.Floor(n) && System.Math.Abs(n) < 9007199254740992d)
                {
                    w.WriteNumberValue((long)n);
                }
                else
                {
                    w.WriteNumberValue(n);
                }
                break;
            default: w.WriteNullValue(); break;
        }
    }
}

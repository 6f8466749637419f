namespace Dordevel.Multiplayer
{
    /// <summary>
    /// One step of an object's input. On the wire: {"eventType": int, "parameters": ["long", ...]};
    /// the longs travel as strings so no precision is lost in the JSON number.
    /// </summary>
    public class InputEvent
    {
        public int eventType;
        public long[] parameters;

        public static InputEvent Create(int eventType, long[] parameters)
        {
            InputEvent inputEvent = new InputEvent();
            inputEvent.eventType = eventType;
            inputEvent.parameters = parameters;
            return inputEvent;
        }

        public JSONObject ToJSON()
        {
            JSONObject values = new JSONObject();
            for (int i = 0; i < parameters.Length; i++)
            {
                values.Add(parameters[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            JSONObject json = new JSONObject();
            json.AddField("eventType", eventType);
            json.AddField("parameters", values);
            return json;
        }

        public static InputEvent FromJSON(JSONObject json)
        {
            JSONObject values = json.GetField("parameters");
            long[] parameters = new long[values.Count];
            for (int i = 0; i < parameters.Length; i++)
            {
                parameters[i] = long.Parse(values[i].str, System.Globalization.CultureInfo.InvariantCulture);
            }
            return Create((int)json.GetField("eventType").n, parameters);
        }
    }
}

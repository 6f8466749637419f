// Stand-in for SocketIOEvent of the Socket.IO for Unity asset: an event name and its data.
namespace SocketIO
{
    public class SocketIOEvent
    {
        public string EventName { get; set; }
        // For a server event with one argument, that argument; null for none; an array for several.
        public JSONObject EventData { get; set; }

        public SocketIOEvent(string name, JSONObject data)
        {
            EventName = name;
            EventData = data;
        }

        public override string ToString()
        {
            return string.Format("[SocketIOEvent: EventName={0}, EventData={1}]", EventName, EventData);
        }
    }
}

namespace Dordevel.Multiplayer
{
    /// <summary>
    /// Room states the server is told about through room_status (sent as ints).
    /// </summary>
    public enum RoomStatus
    {
        start
    }
}

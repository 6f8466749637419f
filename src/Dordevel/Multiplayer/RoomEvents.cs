namespace Dordevel.Multiplayer
{
    /// <summary>
    /// Kinds of room messages; each travels as its int value in the "event" field.
    /// </summary>
    public enum RoomEvents
    {
        start,
        input,
        addOpject,
        message,
        syncRequest,
        syncResponse,
        syncResponseWithResult,
        masterSynced,
        playerList
    }
}

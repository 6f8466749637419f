namespace Dordevel.Multiplayer
{
    /// <summary>
    /// Who gets a room message; sent by name in the packet's "receiver" field.
    /// </summary>
    public enum Receiver
    {
        all
    }
}

/// <summary>
/// Game-wide events: senders call Send, listeners attach to OnParamChanged.
/// </summary>
public class MessageBus
{
    public enum Params
    {
        aimMessage,
        missionComplete,
        playerHealth,
        ammoChanged,
        weaponChanged,
        levelUp,
        atAim,
        partDestroyed,
        kill,
        deadHit,
        pickup,
        mgShot,
        extraShot
    }

    public delegate void OnParamChangedDelegate(Params param, object value);
    public static OnParamChangedDelegate OnParamChanged;

    public static void Send(Params param, object value)
    {
        // With no listener attached the delegate is null and Send does nothing; otherwise every
        // attached handler runs in the order it was added, before Send returns.
        if (OnParamChanged != null)
        {
            OnParamChanged(param, value);
        }
    }
}

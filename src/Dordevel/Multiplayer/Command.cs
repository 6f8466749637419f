namespace Dordevel.Multiplayer
{
    /// <summary>
    /// A room message waiting for its lockstep moment (atTime is in Time.time seconds).
    /// </summary>
    public class Command
    {
        public float atTime;
        public JSONObject data;

        public Command(float atTime, JSONObject data)
        {
            this.atTime = atTime;
            this.data = data;
        }
    }
}

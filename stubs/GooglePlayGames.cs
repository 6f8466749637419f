// Stand-in for the Google Play Games plugin: the sign-in service.
namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static void Activate()
        {
            UnityEngine.Debug.Log("[gpgs] PlayGamesPlatform.Activate()");
        }
    }
}

// Stand-in for UnityEngine.SceneManagement and UnityEngine.Events: the one scene, "Game", and the
// plain event type (the scripts only import these namespaces).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name
        {
            get { return "Game"; }
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        UnityAction m_Calls;

        public void AddListener(UnityAction call)
        {
            m_Calls += call;
        }

        public void Invoke()
        {
            if (m_Calls != null)
            {
                m_Calls();
            }
        }
    }
}

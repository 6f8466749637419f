// Stand-in for UnityEngine.SceneManagement and UnityEngine.Events: one type in each, as the
// scripts only import these namespaces.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

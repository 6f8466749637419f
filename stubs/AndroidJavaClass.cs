// Stand-in for UnityEngine.AndroidJavaClass: the device (the Android notification plugin). Each call
// is printed; lastCall keeps the latest for tests.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaClass : System.IDisposable
    {
        public static string lastCall;

        private readonly string m_ClassName;

        public AndroidJavaClass(string className)
        {
            m_ClassName = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            lastCall = m_ClassName + "." + methodName + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())) + ")";
            Debug.Log("[android] " + lastCall);
        }

        // No native reference is held here.
        public void Dispose()
        {
        }
    }
}

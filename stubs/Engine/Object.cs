// Stand-in for UnityEngine.Object: the base of everything the engine owns (names, instance ids,
// Instantiate, Destroy, FindObjectsOfType, and "== null" for destroyed objects).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceId = 1;

        int m_InstanceId = s_NextInstanceId++;
        string m_Name = string.Empty;
        internal bool m_Destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value;
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if ((object)o == null && other != null)
            {
                return false;
            }
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            if (m_Destroyed)
            {
                return "null";
            }
            return name + " (" + GetType().FullName + ")";
        }

        // As in Unity: a destroyed object equals null, two live objects are equal only when they
        // are the same object.
        static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = (object)lhs == null;
            bool rhsNull = (object)rhs == null;
            if (lhsNull && rhsNull)
            {
                return true;
            }
            if (rhsNull)
            {
                return lhs.m_Destroyed;
            }
            if (lhsNull)
            {
                return rhs.m_Destroyed;
            }
            return lhs.m_InstanceId == rhs.m_InstanceId;
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareBaseObjects(exists, null);
        }

        public static Object Instantiate(Object original)
        {
            if ((object)original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            // This stub clones only GameObjects and Components and throws for anything else,
            // whereas Unity's Instantiate also copies other engine objects such as
            // ScriptableObjects.
            if ((object)go == null && (object)component == null)
            {
                throw new ArgumentException("Only GameObjects and Components can be instantiated here: " + original.GetType().Name);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = GameObject.CloneTree((object)go != null ? go : component.gameObject, map);
            return (object)go != null ? copy : map[component];
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.m_Destroyed)
            {
                return;
            }
            PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static T FindObjectOfType<T>()
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public static T[] FindObjectsOfType<T>()
        {
            List<T> result = new List<T>();
            foreach (GameObject go in PlayerLoop.SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T)
                {
                    result.Add((T)(object)go);
                }
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && c is T)
                    {
                        result.Add((T)(object)c);
                    }
                }
            }
            return result.ToArray();
        }
    }
}

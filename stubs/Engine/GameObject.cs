// Stand-in for UnityEngine.GameObject: a named node with a Transform and components, active or
// not; Instantiate's deep copy of a tree lives here too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // False for prefab templates (and for copies still being built): no messages, never found.
        internal bool m_InScene;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            m_InScene = true;
            PlayerLoop.AddSceneObject(this);
        }

        // A bare node for Instantiate: no Transform yet, not in the scene.
        GameObject(string name, bool bare)
        {
            this.name = name;
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            PlayerLoop.OnHierarchyChanged(this, wasActive);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        // Self first, then the children depth first; inactive objects are searched too.
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                found = child.m_GameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Unlike Unity, where GetComponentsInChildren&lt;T&gt;() skips inactive objects unless
        /// includeInactive is true, this stub also collects components from inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>();
            CollectInChildren(result);
            return result.ToArray();
        }

        void CollectInChildren<T>(List<T> result)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T)
                {
                    result.Add((T)(object)c);
                }
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.CollectInChildren(result);
            }
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                T found = t.m_GameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform) || (componentType == typeof(RectTransform) && m_Transform is RectTransform))
            {
                return m_Transform;
            }
            if (componentType == typeof(RectTransform))
            {
                RectTransform rt = new RectTransform();
                rt.m_GameObject = this;
                rt.TakeOver(m_Transform);
                m_Components[m_Components.IndexOf(m_Transform)] = rt;
                m_Transform.m_Destroyed = true;
                m_Transform = rt;
                return rt;
            }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: " + componentType.Name + " is not a component type that can be added.");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            if (m_InScene)
            {
                PlayerLoop.RegisterComponent(c);
                if (activeInHierarchy)
                {
                    PlayerLoop.AwakeAndEnable(c);
                }
            }
            return c;
        }

        void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is Transform)
            {
                m_Transform = (Transform)c;
            }
        }

        // Instantiate: copies the tree of original (new components, serialized state copied,
        // references into the tree remapped), puts it in the scene and wakes what is active.
        internal static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject root = CloneNode(original, null, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopySerialized(pair.Key, pair.Value, map);
                }
            }
            root.name = original.name + "(Clone)";
            root.m_Transform.position = original.m_Transform.position;
            root.m_Transform.rotation = original.m_Transform.rotation;
            root.PutInScene();
            if (root.activeInHierarchy)
            {
                PlayerLoop.Activate(root);
            }
            return root;
        }

        static GameObject CloneNode(GameObject original, GameObject parentCopy, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, true);
            copy.m_ActiveSelf = original.m_ActiveSelf;
            map[original] = copy;
            foreach (Component c in original.m_Components)
            {
                if (c.m_Destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            if ((object)parentCopy != null)
            {
                copy.m_Transform.m_Parent = parentCopy.m_Transform;
                parentCopy.m_Transform.m_Children.Add(copy.m_Transform);
            }
            foreach (Transform child in original.m_Transform.m_Children)
            {
                CloneNode(child.m_GameObject, copy, map);
            }
            return copy;
        }

        void PutInScene()
        {
            m_InScene = true;
            PlayerLoop.AddSceneObject(this);
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.PutInScene();
            }
        }

        internal void TakeOutOfScene()
        {
            m_InScene = false;
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.TakeOutOfScene();
            }
        }

        static readonly Dictionary<Type, List<FieldInfo>> s_SerializedFields = new Dictionary<Type, List<FieldInfo>>();

        static void CopySerialized(Object from, Object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                object value = f.GetValue(from);
                f.SetValue(to, CopyValue(value, f.FieldType, map));
            }
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(Remap(source.GetValue(i), map), i);
                }
                return array;
            }
            if (IsList(type))
            {
                IList source = (IList)value;
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in source)
                {
                    list.Add(Remap(item, map));
                }
                return list;
            }
            return Remap(value, map);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            Object copy;
            if ((object)o != null && map.TryGetValue(o, out copy))
            {
                return copy;
            }
            return value;
        }

        static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        static bool IsCopyableElement(Type type)
        {
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type);
        }

        // Public fields and [SerializeField] private ones, of the concrete type and its bases.
        static List<FieldInfo> SerializedFields(Type type)
        {
            List<FieldInfo> fields;
            if (s_SerializedFields.TryGetValue(type, out fields))
            {
                return fields;
            }
            fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = f.IsPublic ? !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) : f.IsDefined(typeof(SerializeField), false);
                    if (!serialized)
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    // Only value types, strings, engine objects, and one-dimensional arrays or
                    // List<> of those are copied. A field of any other reference type, such as a
                    // [Serializable] class, keeps the fresh instance's own value in the clone,
                    // whereas Unity deep-copies serializable classes.
                    bool copyable = IsCopyableElement(ft)
                        || (ft.IsArray && ft.GetArrayRank() == 1 && IsCopyableElement(ft.GetElementType()))
                        || (IsList(ft) && IsCopyableElement(ft.GetGenericArguments()[0]));
                    if (copyable)
                    {
                        fields.Add(f);
                    }
                }
            }
            s_SerializedFields[type] = fields;
            return fields;
        }
    }
}

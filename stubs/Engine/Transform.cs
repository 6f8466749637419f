// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy and local/world placement
// (position, rotation and scale composed through the parents). No layout engine.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        public virtual Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Vector3 position
        {
            get { return (object)m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition); }
            set { localPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = (object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// This stub has only a setter here, while Unity's localEulerAngles can also be read.
        /// </summary>
        public Vector3 localEulerAngles
        {
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 lossyScale
        {
            get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Transform parent
        {
            get { return m_Parent; }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public int GetSiblingIndex()
        {
            return (object)m_Parent == null ? PlayerLoop.RootIndex(m_GameObject) : m_Parent.m_Children.IndexOf(this);
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == (object)m_Parent)
            {
                return;
            }
            for (Transform t = p; (object)t != null; t = t.m_Parent)
            {
                if ((object)t == (object)this)
                {
                    Debug.LogError("SetParent: " + name + " cannot become a child of itself or of its own child.");
                    return;
                }
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = m_GameObject.activeInHierarchy;
            if ((object)m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = p;
            if ((object)p != null)
            {
                p.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                m_LocalScale = (object)p == null ? worldScale : Divide(worldScale, p.lossyScale);
            }
            PlayerLoop.OnHierarchyChanged(m_GameObject, wasActive);
        }

        public IEnumerator GetEnumerator()
        {
            // This stub walks a copy taken when the loop starts, so children added, moved or
            // removed during the loop do not change what it visits. Unity's enumerator reads the
            // live child list by index.
            return m_Children.ToArray().GetEnumerator();
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 local = localPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return (object)m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = (object)m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(m_LocalRotation) * (p - localPosition), m_LocalScale);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }

    // Anchors, pivot and sizeDelta are kept; rect's size is sizeDelta. localPosition follows from
    // anchoredPosition and the anchor point inside the parent's rect.
    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        /// <summary>
        /// This stub has only a setter here, while Unity's anchorMin can also be read.
        /// </summary>
        public Vector2 anchorMin
        {
            set { m_AnchorMin = value; }
        }

        /// <summary>
        /// This stub has only a setter here, while Unity's anchorMax can also be read.
        /// </summary>
        public Vector2 anchorMax
        {
            set { m_AnchorMax = value; }
        }

        public Rect rect
        {
            get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector3(m_AnchoredPosition.x + reference.x, m_AnchoredPosition.y + reference.y, m_LocalPosition.z);
            }
            set
            {
                Vector2 reference = AnchorReference();
                m_AnchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
                m_LocalPosition = new Vector3(0f, 0f, value.z);
            }
        }

        Vector2 AnchorReference()
        {
            RectTransform p = m_Parent as RectTransform;
            if ((object)p == null)
            {
                return Vector2.zero;
            }
            Rect r = p.rect;
            float ax = Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x);
            float ay = Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y);
            return new Vector2(r.xMin + r.width * ax, r.yMin + r.height * ay);
        }

        // AddComponent<RectTransform>() replaces the plain Transform in place.
        internal void TakeOver(Transform old)
        {
            m_Parent = old.m_Parent;
            if ((object)m_Parent != null)
            {
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            }
            m_Children = old.m_Children;
            foreach (Transform child in m_Children)
            {
                child.m_Parent = this;
            }
            old.m_Children = new List<Transform>();
            m_LocalRotation = old.m_LocalRotation;
            m_LocalScale = old.m_LocalScale;
            localPosition = old.localPosition;
        }
    }
}

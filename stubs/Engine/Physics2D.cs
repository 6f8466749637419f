// Stand-in for Unity's 2D physics components. No solver: Rigidbody2D only moves the transform,
// and a collider is a box (size times |lossyScale|) centred on its object; PlayerLoop reports
// boxes that begin to overlap with OnTriggerEnter2D.
using System;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        [SerializeField] bool m_IsKinematic;

        public bool isKinematic
        {
            set { m_IsKinematic = value; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Size = Vector2.one;

        public bool isTrigger
        {
            set { m_IsTrigger = value; }
        }

        // Not on every Unity collider: the box's size before scaling.
        public Vector2 size
        {
            set { m_Size = value; }
        }

        internal Rect Box()
        {
            Vector3 center = transform.position;
            Vector3 scale = transform.lossyScale;
            float width = m_Size.x * Math.Abs(scale.x);
            float height = m_Size.y * Math.Abs(scale.y);
            return new Rect(center.x - width / 2f, center.y - height / 2f, width, height);
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
    }

    public sealed class BoxCollider2D : Collider2D
    {
    }

    public sealed class CircleCollider2D : Collider2D
    {
    }
}

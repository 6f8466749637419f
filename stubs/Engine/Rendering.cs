// Stand-in for Unity's rendering, animation and audio components. Nothing is drawn or played:
// they keep their state (in [SerializeField] fields, so Instantiate copies it) and answer
// questions about it (bounds, screen points).
using System;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        readonly int m_Width;
        readonly int m_Height;
        readonly Color[] m_Pixels;

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }

        public Color GetPixel(int x, int y)
        {
            return m_Pixels[Index(x, y)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            m_Pixels[Index(x, y)] = color;
        }

        int Index(int x, int y)
        {
            return Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1);
        }
    }

    public sealed class Sprite : Object
    {
        Rect m_Rect;
        float m_PixelsPerUnit;

        Sprite()
        {
        }

        // Only the size counts here (bounds are centred on the object); texture and pivot are not kept.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite sprite = new Sprite();
            sprite.m_Rect = rect;
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }
    }

    public sealed class SpriteRenderer : Component
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_Enabled = true;
        [SerializeField] string m_SortingLayerName = "Default";

        public Sprite sprite
        {
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public bool enabled
        {
            set { m_Enabled = value; }
        }

        public string sortingLayerName
        {
            set { m_SortingLayerName = value; }
        }

        // Centred on the object; the sprite's size in units times |lossyScale|, zero without one.
        public Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.zero;
                if (m_Sprite != null)
                {
                    Vector3 scale = transform.lossyScale;
                    size = new Vector3(m_Sprite.rect.width / m_Sprite.pixelsPerUnit * Math.Abs(scale.x), m_Sprite.rect.height / m_Sprite.pixelsPerUnit * Math.Abs(scale.y), 0f);
                }
                return new Bounds(transform.position, size);
            }
        }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] bool m_Loop = true;
        [SerializeField] bool m_IsPlaying;

        public bool loop
        {
            set { m_Loop = value; }
        }

        public bool isPlaying
        {
            get { return m_IsPlaying; }
        }

        public void Play()
        {
            m_IsPlaying = true;
        }

        public void Stop()
        {
            m_IsPlaying = false;
        }

        // As in Unity, simulating leaves the system paused.
        public void Simulate(float t)
        {
            m_IsPlaying = false;
        }
    }

    public sealed class Animator : Behaviour
    {
        /// <summary>
        /// Only logs the state name; unlike Unity's Animator, no state changes and nothing is
        /// animated.
        /// </summary>
        public void Play(string stateName)
        {
            Debug.Log("[anim] " + gameObject.name + ": " + stateName);
        }
    }

    public static class Screen
    {
        public static int width
        {
            // Always 1280 by 720 here, where Unity reports the size of the real window or display.
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }
    }

    // An orthographic camera looking down -z at its position; its rotation is not used.
    public sealed class Camera : Behaviour
    {
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] bool m_Orthographic = true;

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public bool orthographic
        {
            set { m_Orthographic = value; }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float halfHeight = m_OrthographicSize;
            float halfWidth = m_OrthographicSize * aspect;
            return new Vector3(
                ((position.x - p.x) / halfWidth + 1f) * 0.5f * Screen.width,
                ((position.y - p.y) / halfHeight + 1f) * 0.5f * Screen.height,
                position.z - p.z);
        }
    }

    public sealed class AudioClip : Object
    {
        AudioClip()
        {
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] bool m_Loop;
        bool m_IsPlaying;

        public AudioClip clip
        {
            set { m_Clip = value; }
        }

        public bool loop
        {
            set { m_Loop = value; }
        }

        public bool isPlaying
        {
            get { return m_IsPlaying; }
        }

        public void Play()
        {
            // Only sets the flag; nothing is heard, and isPlaying stays true until Stop, where
            // Unity clears it once a non-looping clip has ended.
            m_IsPlaying = true;
        }

        public void Stop()
        {
            m_IsPlaying = false;
        }
    }
}

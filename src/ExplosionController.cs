using UnityEngine;

/// <summary>
/// On the explosion prefabs: plays the effect once and removes the object after lifeTime.
/// </summary>
public class ExplosionController : MonoBehaviour
{
    public enum ExplosionType
    {
        Hit, Part, Plane
    }

    public ExplosionType type;
    public float lifeTime = 1f;

    void Start()
    {
        ParticleSystem particles = GetComponentInChildren<ParticleSystem>();
        if (particles != null)
            particles.Play();
        Destroy(gameObject, lifeTime);
    }
}

using UnityEngine;

/// <summary>
/// Places explosion effects; each type is the Resources prefab "Explosions/" + its name.
/// </summary>
public class ExplosionManager : MonoBehaviour
{
    static ExplosionManager m_Instance;
    public static ExplosionManager instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<ExplosionManager>();
            return m_Instance;
        }
    }

    public void Explode(Vector3 pos, ExplosionController.ExplosionType type)
    {
        GameObject explosion = Instantiate(Resources.Load<GameObject>("Explosions/" + type.ToString()));
        explosion.transform.position = pos;
    }
}

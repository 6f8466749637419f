/*
 * Returns the component of type T on the transform's GameObject, adding one there first when it
 * has none.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static T GetOrAddComponent<T>(this Transform transform) where T : Component
    {
        T component = transform.GetComponent<T>();
        if (component == null)
            component = transform.gameObject.AddComponent<T>();
        return component;
    }
}

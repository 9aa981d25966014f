/*
 * Adds GetOrAddComponent, which returns the GameObject's existing component of type T or adds a
 * new one.
 */
using UnityEngine;

public static class UnityExtension
{
    public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
    {
        T result = gameObject.GetComponent<T>();
        if (result == null)
        {
            result = gameObject.AddComponent<T>();
        }

        return result;
    }
}

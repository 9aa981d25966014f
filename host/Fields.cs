// The parts' helpers: a serialized field of a component (its own or a base class's), read or set by name; a new child object.
using System.Reflection;
using UnityEngine;

public static class Fields
{
    public static FieldInfo Field(object target, string name)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                return f;
            }
        }
        throw new System.MissingFieldException(target.GetType().Name, name);
    }

    public static object Get(object target, string name)
    {
        return Field(target, name).GetValue(target);
    }

    public static void Set(object target, string name, object value)
    {
        Field(target, name).SetValue(target, value);
    }

    public static GameObject New(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }
}

/*
 * Extension helpers that set a GameObject's world or local position, Euler rotation and local
 * scale from loose floats or a vector, plus a reflection copy of one component's state onto
 * another of the same runtime type. The float overloads fill one shared static vector and then
 * assign it. Vector3 is a struct, so the transform gets a copy, and later reuse of the scratch
 * vector does not move objects set earlier.
 */
using System;
using System.Reflection;
using UnityEngine;

internal static class GameObjectUtils
{
    //temp values to move around
    private static Vector3 tempVector = new Vector3();

    internal static void Move(this GameObject go, float x, float y, float z = 0)
    {
        tempVector.Set(x, y, z);
        go.transform.position = tempVector;
    }

    internal static void Move(this GameObject go, Vector3 pos)
    {
        go.transform.position = pos;
    }

    internal static void MoveLocal(this GameObject go, float x, float y, float z = 0)
    {
        tempVector.Set(x, y, z);
        go.transform.localPosition = tempVector;
    }

    internal static void MoveLocal(this GameObject go, Vector3 pos)
    {
        go.transform.localPosition = pos;
    }

    internal static void SetRotation(this GameObject go, float x, float y, float z = 0)
    {
        tempVector.Set(x, y, z);
        go.transform.eulerAngles = tempVector;
    }

    /// <summary>
    /// With one float argument this overload is chosen over the three-float one, and the x and y
    /// angles are reset to zero rather than kept.
    /// </summary>
    internal static void SetRotation(this GameObject go, float z)
    {
        tempVector.Set(0, 0, z);
        go.transform.eulerAngles = tempVector;
    }

    internal static void SetScale(this GameObject go, float x, float y, float z = 0)
    {
        tempVector.Set(x, y, z);
        go.transform.localScale = tempVector;
    }

    internal static void SetScale(this GameObject go, Vector3 scale)
    {
        go.transform.localScale = scale;
    }

    internal static void SetScale(this Component component, float x, float y, float z = 0)
    {
        SetScale(component.gameObject, x, y, z);
    }

    /// <summary>
    /// Returns null and copies nothing when comp and other differ in runtime type. DeclaredOnly
    /// limits the copy to members declared on that exact type, so inherited fields and properties
    /// keep comp's own values. Read-only properties are skipped, but every declared field is
    /// overwritten.
    /// </summary>
    internal static T GetCopyOf<T>(this Component comp, T other) where T : Component
    {
        Type t = comp.GetType();
        if (t != other.GetType()) return null; // type mis-match
        BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        PropertyInfo[] pinfos = t.GetProperties(flags);
        foreach (var pinfo in pinfos)
        {
            if (pinfo.CanWrite)
            {
                pinfo.SetValue(comp, pinfo.GetValue(other, null), null);
            }
        }
        FieldInfo[] finfos = t.GetFields(flags);
        foreach (var finfo in finfos)
        {
            finfo.SetValue(comp, finfo.GetValue(other));
        }
        return comp as T;
    }

    /// <summary>
    /// Adds a fresh component of type T, then overwrites its declared state from toAdd through
    /// GetCopyOf.
    /// </summary>
    internal static T AddComponent<T>(this GameObject go, T toAdd) where T : Component
    {
        return go.AddComponent<T>().GetCopyOf(toAdd);
    }
}

/*
 * Extension helpers that fetch a component on an object or add it when it is missing, and that run
 * a callback over a GameObject and its whole child hierarchy.
 */
using System;
using UnityEngine;

public static class MethodExtensionForUnity
{
    /// <summary>
    /// Looks only on the component's own GameObject and adds T there if absent; it enables the
    /// result only when set_enable is true and the result is a Behaviour.
    /// </summary>
    public static T GetOrAddComponent<T>(this Component child, bool set_enable = false) where T : Component
    {
        T result = child.GetComponent<T>();
        if (result == null)
        {
            result = child.gameObject.AddComponent<T>();
        }
        if (set_enable && result as Behaviour != null)
        {
            (result as Behaviour).enabled = true;
        }
        return result;
    }
    /// <summary>
    /// Unlike the Component overload, this always enables a Behaviour result, even one that was
    /// already present and disabled.
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T t = go.transform.GetComponent<T>();
        if (t == null)
        {
            t = go.AddComponent<T>();
        }
        if (t as Behaviour != null)
        {
            (t as Behaviour).enabled = true;
        }
        return t;
    }
    /// <summary>
    /// Depth-first, pre-order: f runs on a node before any of its children, and the recursion depth
    /// equals the hierarchy depth.
    /// </summary>
    public static void walk(this GameObject o, Action<GameObject> f)
    {
        f(o);
        int n = o.transform.childCount;
        for (int i = 0; i < n; ++i)
        {
            walk(o.transform.GetChild(i).gameObject, f);
        }
    }
}

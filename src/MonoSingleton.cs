/*
 * Instance stays null until Awake runs, and each later Awake replaces it, so overrides must call
 * base.Awake.
 */
using UnityEngine;
public abstract class MonoSingleton<T> : MonoBehaviour where T:MonoBehaviour {
    private static T m_instance;
    public static T Instance {
        get {
            return m_instance;
        }
    }
    protected virtual void Awake()
    {
        m_instance = this as T;
    }
}

/*
 * Gives each subclass T one static instance. Awake registers the object that wakes, Instance
 * otherwise finds one in the scene on first use, and OnDestroy clears the reference only when it
 * points at the object being destroyed.
 */
using UnityEngine;

public abstract class SingletonMonobehavior<T> : MonoBehaviour where T : SingletonMonobehavior<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<T>();
            return _instance != null ? _instance : null;
        }
    }

    public static bool Exists
    {
        get { return Instance != null; }
    }

    protected virtual void Awake()
    {
        _instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }
}

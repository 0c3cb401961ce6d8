/*
 * Gives each MonoBehaviour type T a single lazily found or created instance. The first access
 * looks for a T already in the scene. If there is none, it makes a new object that holds a T and
 * keeps it across scene loads.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    private static object _lock = new object();

    public static T Instance
    {
        get
        {
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // With more than one T in the scene, an error is logged and the first one
                    // found is returned. It is already cached, so later calls return it without
                    // checking again.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                        " - there should never be more than 1 singleton!" +
                        " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "Singleton." + typeof(T).ToString();

                        // The created object survives scene loads, so the cached reference stays
                        // valid.
                        DontDestroyOnLoad(singleton);
                    }
                    else
                    {
                        Debug.Log("[Singleton] Using instance already created: " + 
                            _instance.gameObject.name);
                    }
                }

                return _instance;
            }
        }
    }
}

/*
 * Two generic bases that give a MonoBehaviour type one shared, lazily resolved instance. On first
 * access the getter searches the scene for a T, and if there is none it creates a GameObject named
 * after the type and adds a T to it. The DDOL variant also keeps the instance across scene loads.
 * After its instance is destroyed or the application quits, it logs a warning and returns null
 * instead of creating another. Init is an empty virtual hook for derived types.
 */
using UnityEngine;

// This class is NOT Don'tDestroyOnLoad save
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// Static fields in a generic class exist once per closed type, so each T has its own lock and
    /// instance.
    /// </summary>
    private static object m_Lock = new object();
    static T m_Instance;
    public static T instance
    {
        get
        {
            lock (m_Lock)
            {
                // Unity's == treats a destroyed object as null, so a destroyed instance is looked
                // up or created again.
                if (m_Instance == null)
                {

                    m_Instance = (T)FindObjectOfType(typeof(T));

                    if (m_Instance == null)
                    {
                        var singletonObject = new GameObject();
                        m_Instance = singletonObject.AddComponent<T>();
                        singletonObject.name = typeof(T).ToString() + " (Singleton)";
                    }
                }
                return m_Instance;
            }
        }
    }

    //virtual
    public virtual void Init() { }
}

// This class is DDOL
// Preferably innactive upon loading
public class SingletonDDOL<T> : MonoBehaviour where T : MonoBehaviour
{
    private static object m_Lock = new object();
    private static T m_Instance;

    /// <summary>
    /// Only ever set to true, so once it is set the getter returns null for the rest of the run.
    /// </summary>
    private static bool m_ShuttingDown = false;

    public static T instance
    {
        get
        {
            if (m_ShuttingDown)
            {
                Debug.LogWarning("[Singleton] Instance '" + typeof(T) +
                    "' already destroyed. Returning null.");
                return null;
            }

            lock (m_Lock)
            {
                if (m_Instance == null)
                {

                    m_Instance = (T)FindObjectOfType(typeof(T));

                    if (m_Instance == null)
                    {
                        var singletonObject = new GameObject();
                        m_Instance = singletonObject.AddComponent<T>();
                        singletonObject.name = typeof(T).ToString() + " (Singleton)";
                    }

                    // Runs only when an instance was just found or created.
                    DontDestroyOnLoad(m_Instance.gameObject);
                }

                return m_Instance;
            }
        }
    }

    private void OnApplicationQuit()
    {
        m_ShuttingDown = true;
    }

    private void OnDestroy()
    {
        m_ShuttingDown = true;
    }

    //virtual
    public virtual void Init() { }
}

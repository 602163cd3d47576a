/*
 * GetInstance first returns the cached T. Failing that, it finds one in the scene, and failing
 * that, it creates a GameObject named after T and adds a fresh T to it.
 */
using UnityEngine;

/* 씬에 하나만 있는 컨트롤러. 없으면 만든다. */
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    /// <summary>
    /// A static field in a generic class exists once per T, so each controller type keeps its own
    /// instance.
    /// </summary>
    private static T m_Instance;

    public static T GetInstance()
    {
        // Unity's bool conversion is false for destroyed objects, so a destroyed instance is
        // looked up again.
        if (!m_Instance)
        {
            m_Instance = FindObjectOfType(typeof(T)) as T;

            if (!m_Instance)
            {
                var obj = new GameObject();
                obj.name = typeof(T).Name;
                m_Instance = obj.AddComponent<T>();
            }
        }
        return m_Instance;
    }
}

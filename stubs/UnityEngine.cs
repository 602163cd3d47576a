// Stand-in for the Unity engine (UnityEngine): not Unity itself, only the members the scripts,
// the example and the tests call, so that the game's code builds and runs as a console program.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        private static List<Object> m_vLiveObjects = new List<Object>();

        private bool m_bDestroyed = false;

        public string name { get; set; }

        public Object()
        {
            m_vLiveObjects.Add(this);
        }

        public static Object FindObjectOfType(System.Type type)
        {
            foreach (Object obj in m_vLiveObjects)
            {
                if (type.IsInstanceOfType(obj))
                    return obj;
            }
            return null;
        }

        public static void DestroyImmediate(Object obj)
        {
            GameObject gameObject = obj as GameObject;
            if (gameObject != null)
            {
                foreach (Component component in gameObject.m_vComponents)
                    DestroyImmediate(component);
            }

            obj.m_bDestroyed = true;
            m_vLiveObjects.Remove(obj);
        }

        public static implicit operator bool(Object obj)
        {
            return obj != null && !obj.m_bDestroyed;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
    }

    public sealed class GameObject : Object
    {
        internal List<Component> m_vComponents = new List<Component>();

        public Component AddComponent(System.Type type)
        {
            // Awake runs at once through reflection, but unlike Unity, which sends OnEnable after
            // Awake on an active object, this stub sends nothing else.
            Component component = (Component)System.Activator.CreateInstance(type);
            component.gameObject = this;
            m_vComponents.Add(component);

            CallMethod(component, "Awake", null);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// A method name that no component has is skipped silently here, while Unity's SendMessage
        /// by default logs an error when nothing receives the message.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in m_vComponents)
                CallMethod(component, methodName, value);
        }

        private static void CallMethod(Component component, string methodName, object value)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
                return;

            method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { value });
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }
    }

    public static class Mathf
    {
        public static float Max(float a, float b)
        {
            return System.Math.Max(a, b);
        }

        public static float Pow(float f, float p)
        {
            return (float)System.Math.Pow(f, p);
        }
    }

    public static class Random
    {
        private static System.Random m_Random = new System.Random();

        // max is excluded.
        public static int Range(int min, int max)
        {
            return m_Random.Next(min, max);
        }

        // min and max are both included.
        public static float Range(float min, float max)
        {
            return min + (float)(m_Random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
        }
    }

    public static class Time
    {
        // Set by whoever drives the frames.
        public static float deltaTime { get; set; }
    }

    /// <summary>
    /// Only string values exist in this stub, kept in a JSON file at PLAYERPREFS_PATH, while
    /// Unity's PlayerPrefs also has int and float calls and keeps its own per-platform store.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> m_Table = null;
        private static string m_sPath = null;

        // Reads the file that PLAYERPREFS_PATH names whenever that path changes.
        private static Dictionary<string, string> Load()
        {
            string sPath = System.Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "PlayerPrefs.json";
            if (sPath != m_sPath)
            {
                m_sPath = sPath;
                m_Table = File.Exists(sPath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(sPath)) : new Dictionary<string, string>();
            }
            return m_Table;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Load().TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Load()[key] = value;
        }

        public static void DeleteAll()
        {
            Load().Clear();
        }

        public static void Save()
        {
            Dictionary<string, string> table = Load();
            File.WriteAllText(m_sPath, JsonSerializer.Serialize(table));
        }
    }
}

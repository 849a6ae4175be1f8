// Stand-in for the Unity engine's static services: Time, Input, Application, Screen, PlayerPrefs (a file
// in persistentDataPath), Resources (text files under src/Resources and assets that example/ registers),
// Debug, SceneManager, Handheld, and the editor attributes, which do nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public static class Input
    {
        internal static bool held, wasHeld, down, up;

        public static Vector3 mousePosition
        {
            // Always zero here; Unity gives the pointer's screen position.
            get { return Vector3.zero; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only the left button (0) is ever pressed here; Unity also reports buttons 1 and 2.
            return button == 0 && down;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && held;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && up;
        }
    }

    public static class Application
    {
        /// <summary>Settable here (host hook): the data folder that example/ chooses.</summary>
        public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-data");
        public static bool isPlaying = true;
        public static bool isEditor = false;
        public static int targetFrameRate = -1;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }

    public static class StaticBatchingUtility
    {
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color;
        public static Matrix4x4 matrix;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            // Only logs; nothing vibrates.
            Debug.Log("Handheld.Vibrate");
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.log(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            // Goes to the same log as Log, with no error level, unlike Unity.
            Log(message);
        }
    }

    /// <summary>Kept in a file in persistentDataPath, written when set, read back by the next run.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string loadedFrom;

        static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, int>();
                    if (File.Exists(loadedFrom))
                    {
                        foreach (var line in File.ReadAllLines(loadedFrom))
                        {
                            int eq = line.LastIndexOf('=');
                            if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v))
                            {
                                values[line.Substring(0, eq)] = v;
                            }
                        }
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            var lines = new List<string>();
            foreach (var kv in values)
            {
                lines.Add(kv.Key + "=" + kv.Value);
            }
            // Writes the file on every SetInt; Unity writes to disk on Save or at quit.
            File.WriteAllLines(FilePath, lines);
        }

        internal static void Reset()
        {
            values = null;
        }
    }

    public static class Resources
    {
        /// <summary>A text file under the resources folder with this path and any extension.</summary>
        public static Object Load(string path)
        {
            string full = Path.Combine(EngineHost.resourcesFolder, path);
            string dir = Path.GetDirectoryName(full);
            if (Directory.Exists(dir))
            {
                foreach (var f in Directory.GetFiles(dir))
                {
                    if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full))
                    {
                        return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(f) };
                    }
                }
            }
            return Load<Object>(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return EngineHost.assets.TryGetValue(path, out var asset) ? asset as T : null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            EngineHost.sceneToLoad = sceneBuildIndex;
        }
    }
}

namespace UnityEngine.Rendering
{
    // VehicleModel.cs names this namespace; the game uses nothing in it.
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

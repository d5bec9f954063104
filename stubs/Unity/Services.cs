// Stand-in for the Unity engine (UnityEngine services): Time, Debug, Application, Screen, PlayerPrefs, JsonUtility, Resources, Input, assets, audio, rendering, camera, particles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        static float s_DeltaTime = Engine.FrameSeconds;
        static float s_TimeScale = 1f;

        /// <summary>Scaled time of this frame's start, in seconds.</summary>
        public static float time => (float)s_Time;
        public static float deltaTime => s_DeltaTime;
        /// <summary>
        /// Always one frame's length and read-only in this stub; Unity's fixedDeltaTime is its own
        /// setting, which scripts can change.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameSeconds;

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = Math.Max(0f, value);
        }

        internal static void Advance()
        {
            s_DeltaTime = Engine.FrameSeconds * s_TimeScale;
            s_Time += (double)Engine.FrameSeconds * s_TimeScale;
        }

        internal static void Reset()
        {
            s_Time = 0;
            s_TimeScale = 1f;
            s_DeltaTime = Engine.FrameSeconds;
        }
    }

    /// <summary>Writes to standard error.</summary>
    public static class Debug
    {
        /// <summary>
        /// Always false here; in Unity it is true in the Editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Console.Error.WriteLine(message?.ToString() ?? "Null");

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + (message?.ToString() ?? "Null"));

        public static void LogException(Exception exception) => Console.Error.WriteLine(exception);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
    }

    public static class Application
    {
        /// <summary>The RuntimePlatform named by CRUSHER_PLATFORM; Android by default.</summary>
        public static RuntimePlatform platform =>
            Enum.TryParse(Environment.GetEnvironmentVariable("CRUSHER_PLATFORM"), true, out RuntimePlatform p) &&
            Enum.IsDefined(typeof(RuntimePlatform), p) ? p : RuntimePlatform.Android;

        /// <summary>
        /// Only logs the address; Unity's OpenURL hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    /// <summary>CRUSHER_SCREEN_WIDTH / _HEIGHT / _DPI, by default a 1080 × 1920 phone at 440 dpi.</summary>
    public static class Screen
    {
        public static int width => (int)Setting("CRUSHER_SCREEN_WIDTH", 1080);
        public static int height => (int)Setting("CRUSHER_SCREEN_HEIGHT", 1920);
        public static float dpi => Setting("CRUSHER_SCREEN_DPI", 440);

        static float Setting(string name, float fallback) =>
            float.TryParse(Environment.GetEnvironmentVariable(name), System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out float value) ? value : fallback;
    }

    /// <summary>
    /// Kept in a JSON file (CRUSHER_PLAYERPREFS, default playerprefs.json in the current directory),
    /// read on first use and written on every change.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath => Path.GetFullPath(Environment.GetEnvironmentVariable("CRUSHER_PLAYERPREFS") is string p &&
            p.Length > 0 ? p : "playerprefs.json");

        internal static void Unload() => s_Values = null;

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                    foreach (var entry in doc.RootElement.EnumerateObject())
                    {
                        if (entry.Value.ValueKind == JsonValueKind.String)
                        {
                            s_Values[entry.Name] = entry.Value.GetString();
                        }
                        else if (entry.Value.ValueKind == JsonValueKind.Number && entry.Value.TryGetInt32(out int i))
                        {
                            s_Values[entry.Name] = i;
                        }
                    }
                }
                return s_Values;
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            Save();
        }

        public static void Save()
        {
            string path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    /// <summary>Public fields of [Serializable] classes.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = CreateOptions();

        static JsonSerializerOptions CreateOptions()
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                for (int i = info.Properties.Count - 1; i >= 0; i--)
                {
                    if (!(info.Properties[i].AttributeProvider is FieldInfo)) info.Properties.RemoveAt(i);
                }
            });
            return new JsonSerializerOptions
            {
                IncludeFields = true,
                TypeInfoResolver = resolver,
                NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
            };
        }

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), s_Options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, s_Options);
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Loaded = new Dictionary<(string, Type), Object>();

        internal static void Clear() => s_Loaded.Clear();

        /// <summary>A blank asset named after the file when Resources/&lt;path&gt;.* exists beside the program, else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (s_Loaded.TryGetValue((path, typeof(T)), out var loaded)) return (T)loaded;
            string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string directory = Path.GetDirectoryName(full);
            string file = Path.GetFileName(full);
            var options = new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive };
            if (!Directory.Exists(directory) || Directory.GetFiles(directory, file + ".*", options).Length == 0) return null;
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = file;
            s_Loaded[(path, typeof(T))] = asset;
            return asset;
        }
    }

    public enum TouchPhase
    {
        Began,
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    /// <summary>Touch state set by the host for one frame; the host has no mouse.</summary>
    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();

        public static int touchCount => s_Touches.Count;
        public static Touch GetTouch(int index) => s_Touches[index];
        public static bool GetMouseButtonDown(int button) => false;
        public static Vector3 mousePosition => default;

        /// <summary>A touch seen during the next frame.</summary>
        public static void SetTouch(Vector2 position, TouchPhase phase)
        {
            s_Touches.Add(new Touch { position = position, phase = phase });
        }

        internal static void Clear()
        {
            s_Touches.Clear();
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        [SerializeField]
        float m_Volume = 1f;
        [SerializeField]
        AudioClip m_Clip;
        bool m_Playing;

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp(value, 0f, 1f);
        }

        /// <summary>Assigning another clip stops the playback.</summary>
        public AudioClip clip
        {
            get => m_Clip;
            set
            {
                m_Playing &= ReferenceEquals(m_Clip, value);
                m_Clip = value;
            }
        }

        /// <summary>Plays until stopped (clips have no length here); needs a clip and an active, enabled source.</summary>
        public bool isPlaying => m_Playing && enabled && gameObject.activeInHierarchy;

        public void Play() => m_Playing = m_Clip != null;
    }

    public class Renderer : Component
    {
        [field: SerializeField]
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField]
        public Sprite sprite { get; set; }

        [field: SerializeField]
        public bool flipX { get; set; }

        [field: SerializeField]
        public Color color { get; set; } = Color.white;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled, active scene camera on an object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.SceneList())
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>No renderer here: screen and world coordinates are the same.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public struct ParticleCollisionEvent
    {
        internal ParticleCollisionEvent(Component collider)
        {
            colliderComponent = collider;
        }

        public Component colliderComponent { get; }
    }

    public class ParticleSystem : Component
    {
        [SerializeField]
        bool m_EmissionEnabled = true;
        readonly Dictionary<GameObject, ParticleCollisionEvent> m_Collisions =
            new Dictionary<GameObject, ParticleCollisionEvent>(ReferenceEqualityComparer.Instance);

        public EmissionModule emission => new EmissionModule(this);

        /// <summary>Whether the emission module is enabled (what the host shows).</summary>
        public bool emitting => m_EmissionEnabled;

        /// <summary>Fills `events` with the collisions the host reported for `other`; returns their count.</summary>
        public int GetCollisionEvents(GameObject other, List<ParticleCollisionEvent> events)
        {
            // At most one event per object is returned here (the last one recorded), whereas Unity
            // can report several collision events with the same object.
            events.Clear();
            if (other is object && m_Collisions.TryGetValue(other, out var hit))
            {
                events.Add(hit);
            }
            return events.Count;
        }

        internal void Record(GameObject other, ParticleCollisionEvent hit) => m_Collisions[other] = hit;

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                // Setter only in this stub; Unity's EmissionModule.enabled can also be read.
                set => m_System.m_EmissionEnabled = value;
            }
        }
    }
}

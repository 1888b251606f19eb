// Stand-in for Unity's core services (time, screen, application, PlayerPrefs, Resources, Debug, attributes, events, Social, Handheld) and its rendering types, which only keep their values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// This is fixed at 1080 by 1920, whereas Unity gives the actual screen or window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum SystemLanguage { Chinese, Dutch, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, Turkish, Unknown }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }

        /// <summary>
        /// The language of the process's culture.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                // This reads the process's UI culture, where Unity asks the device. For en-US the
                // loop climbs to neutral en, whose name English parses as SystemLanguage.English.
                // A name Enum.TryParse cannot match, such as one with a script in brackets, gives
                // Unknown.
                CultureInfo culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && culture.Parent != culture && !culture.Equals(CultureInfo.InvariantCulture))
                {
                    culture = culture.Parent;
                }
                return Enum.TryParse(culture.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        public static string persistentDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "tower-game"); }
        }
    }

    /// <summary>
    /// Integer preferences kept in a file under persistentDataPath.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Load()
        {
            values.Clear();
            if (System.IO.File.Exists(File))
            {
                foreach (string line in System.IO.File.ReadAllLines(File))
                {
                    string[] pair = line.Split('=');
                    values[pair[0]] = int.Parse(pair[1]);
                }
            }
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue) { return values.TryGetValue(key, out int v) ? v : defaultValue; }
        /// <summary>
        /// The value stays in memory until Save; Unity also writes preferences when the application
        /// quits.
        /// </summary>
        public static void SetInt(string key, int value) { values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllLines(File, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    /// <summary>
    /// Prefabs the host registers, loaded by name.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        public static void Register(GameObject prefab)
        {
            prefab.asset = true;
            prefabs[prefab.name] = prefab;
        }

        public static T Load<T>(string path) where T : Object
        {
            prefabs.TryGetValue(path, out GameObject prefab);
            return prefab as T ?? (prefab == null ? null : prefab.GetComponent<T>());
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[log] " + message); }
        public static void LogWarning(object message) { Console.WriteLine("[warning] " + message); }
        public static void LogException(Exception e) { Console.WriteLine("[exception] " + e); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is dropped here, so nothing adds the required component, as Unity does when the
        /// script is added.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public readonly RuntimeInitializeLoadType loadType;

        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) { this.loadType = loadType; }
    }

    /// <summary>
    /// Sign-in stand-in: the local player signs in at once; leaderboards and scores are printed.
    /// </summary>
    public static class Social
    {
        public static readonly ILocalUser localUser = new LocalUser();

        public static void ShowLeaderboardUI() { Console.WriteLine("[social] leaderboard shown"); }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Console.WriteLine("[social] score " + score + " reported to " + board);
            callback(localUser.authenticated);
        }

        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Console.WriteLine("[social] local player signed in");
                callback(true);
            }
        }
    }

    /// <summary>
    /// Device stand-in: a vibration is printed.
    /// </summary>
    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("[device] vibrate"); }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Color color = Color.white;
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }

        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetInt(string name, int value) { properties[name] = value; }
        public void SetColor(string name, Color value) { properties[name] = value; }
    }

    public sealed class Shader : Object
    {
        public readonly string name;

        Shader(string name) { this.name = name; }

        /// <summary>
        /// Here any name gives a new shader, whereas Unity returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) { return new Shader(name); }
    }

    public sealed class Mesh : Object
    {
        public string name;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        Material instance;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>
        /// This renderer's own material, made on first use.
        /// </summary>
        public Material material
        {
            // Here this is a blank material with no shader, whereas Unity's getter clones the
            // renderer's shared material.
            get { return instance ?? (instance = new Material((Shader)null)); }
            set { instance = value; }
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Color fogColor;
        public static Material skybox;
    }

    public sealed class RenderTexture : Object { }

    public static class Graphics
    {
        /// <summary>
        /// This copies nothing, whereas Unity renders source into destination, through the material
        /// when one is given.
        /// </summary>
        public static void Blit(RenderTexture source, RenderTexture destination) { }
        public static void Blit(RenderTexture source, RenderTexture destination, Material material) { }
    }

    public sealed class ParticleSystem : Component
    {
        public MinMaxGradient startColor;
        public bool isPlaying { get; private set; }
        public MainModule main { get { return new MainModule(this); } }

        /// <summary>
        /// This only marks the system as playing: it never stops and makes no particles, whereas
        /// Unity ends a non-looping system after its duration.
        /// </summary>
        public void Play() { isPlaying = true; }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor { get { return system.startColor; } set { system.startColor = value; } }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) { this.color = color; }
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length;
    }

    public enum PlayMode { StopSameLayer, StopAll }

    /// <summary>
    /// Plays named placeholder clips: a clip only takes its length to run.
    /// </summary>
    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        float end;

        public bool isPlaying { get { return Time.time < end; } }

        public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; }

        /// <summary>
        /// The mode is ignored here, so playing a second clip just moves the end time.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            if (!clips.TryGetValue(animation, out AnimationClip clip))
            {
                return false;
            }
            end = Time.time + clip.length;
            return true;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { listeners.ToList().ForEach(call => call()); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0) { listeners.ToList().ForEach(call => call(arg0)); }
    }
}

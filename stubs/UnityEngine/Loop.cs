// Stand-in for Unity's player loop: launch, fixed 1/60 s frames, messages, invokes and coroutines; no editor, no scene files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float until;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>
    /// The host's handle on the engine: launch a scene, then advance game time.
    /// </summary>
    public static class Loop
    {
        public const float FRAME = 1f / 60;

        internal struct Pending
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        internal static bool loading;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly RenderTexture source = new RenderTexture(), destination = new RenderTexture();
        static double now, fixedNow;

        /// <summary>
        /// Resets every object and the engine's state, then loads the scene the host lays out.
        /// </summary>
        public static void Launch(Assembly game, int seed, Action layScene)
        {
            foreach (GameObject go in GameObject.all.ToArray())
            {
                go.DestroyNow();
            }
            behaviours.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            now = fixedNow = 0;
            Time.time = Time.unscaledTime = Time.deltaTime = 0;
            Input.Reset();
            Physics.Reset();
            Resources.prefabs.Clear();
            LayerMask.layers.Clear();
            PlayerPrefs.Load();
            Random.InitState(seed);
            Application.isPlaying = true;

            // This runs before layScene creates any object, whereas Unity calls these once the
            // first scene's objects are in memory, just before Awake.
            RunInitializers(game, RuntimeInitializeLoadType.BeforeSceneLoad);
            loading = true;
            try
            {
                layScene();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    go.AwakeTree();
                }
            }
            RunInitializers(game, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        static void RunInitializers(Assembly game, RuntimeInitializeLoadType type)
        {
            foreach (MethodInfo m in game.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            {
                RuntimeInitializeOnLoadMethodAttribute a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                if (a != null && a.loadType == type)
                {
                    m.Invoke(null, null);
                }
            }
        }

        public static void Advance(float seconds)
        {
            for (int i = Mathf.RoundToInt(seconds / FRAME); i > 0; i--)
            {
                Frame();
            }
        }

        /// <summary>
        /// One frame: fixed steps with physics, Start and Update, invokes, coroutines, UI meshes, cameras, destroys.
        /// </summary>
        public static void Frame()
        {
            now += FRAME;
            Input.BeginFrame();
            while (fixedNow + Physics.STEP <= now + 1e-6)
            {
                fixedNow += Physics.STEP;
                Time.time = Time.unscaledTime = (float)fixedNow;
                Time.deltaTime = Physics.STEP;
                Broadcast("FixedUpdate");
                Physics.Step(Physics.STEP);
            }
            Time.time = Time.unscaledTime = (float)now;
            Time.deltaTime = FRAME;

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b && b.isActiveAndEnabled)
                {
                    // Each behaviour's Start runs just before its own Update, so an earlier
                    // behaviour may update before a later one has started; Unity runs every
                    // pending Start ahead of the frame's Updates.
                    if (!b.started)
                    {
                        b.started = true;
                        Send(b, "Start");
                    }
                    // Only Start and Update are sent each frame; LateUpdate, which Unity sends
                    // after all Updates, is never called.
                    Send(b, "Update");
                }
            }

            foreach (Pending p in invokes.Where(p => p.due <= Time.time).ToArray())
            {
                invokes.Remove(p);
                if (p.owner)
                {
                    Send(p.owner, p.method);
                }
            }

            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy || !Step(c))
                {
                    coroutines.Remove(c);
                }
            }

            foreach (UI.Graphic g in Object.FindObjectsOfType<UI.Graphic>())
            {
                if (g.enabled)
                {
                    g.Rebuild();
                }
            }

            foreach (Camera camera in Object.FindObjectsOfType<Camera>())
            {
                foreach (MonoBehaviour b in camera.GetComponents<MonoBehaviour>())
                {
                    if (b.enabled)
                    {
                        Send(b, "OnPreCull");
                    }
                }
                foreach (MonoBehaviour b in camera.GetComponents<MonoBehaviour>())
                {
                    if (b.enabled)
                    {
                        // Every camera effect gets the same two empty textures each frame, so
                        // nothing is rendered or passed from one effect to the next as Unity does.
                        Send(b, "OnRenderImage", source, destination);
                    }
                }
            }

            foreach (Object o in destroyQueue.ToArray())
            {
                if (o is GameObject go)
                {
                    go.DestroyNow();
                }
                else if (o is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
            destroyQueue.Clear();
            behaviours.RemoveAll(b => !b);
        }

        /// <summary>
        /// Tells every active behaviour that the application pauses or resumes.
        /// </summary>
        public static void Pause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b && b.isActiveAndEnabled)
                {
                    Send(b, message, args);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            if (Step(c))
            {
                coroutines.Add(c);
            }
            return c;
        }

        /// <summary>
        /// Runs the coroutine until it waits; false once it has ended.
        /// </summary>
        static bool Step(Coroutine c)
        {
            while (true)
            {
                if (c.wait is CustomYieldInstruction instruction && instruction.keepWaiting)
                {
                    return true;
                }
                if (c.wait is WaitForSeconds && Time.time < c.until - 1e-4f)
                {
                    return true;
                }
                if (!c.routine.MoveNext())
                {
                    return false;
                }
                c.wait = c.routine.Current;
                if (c.wait is WaitForSeconds w)
                {
                    c.until = Time.time + w.seconds;
                    return true;
                }
                // Any other yielded value, a nested Coroutine included, resumes on the next frame,
                // whereas Unity waits for a yielded coroutine to finish.
                if (!(c.wait is CustomYieldInstruction))
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Calls a message by name as Unity does; what it throws is logged and the loop goes on.
        /// </summary>
        internal static void Send(MonoBehaviour target, string message, params object[] args)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                methods[(type, message)] = method;
            }
            try
            {
                method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}

// Stand-in for the Unity engine: the frame loop (Awake, Start, Update, coroutines, tweens, posted
// continuations, scene loads, destruction), Time, Input, Debug and PlayerPrefs. Engine is the loop
// that the host drives; the rest have the engine's names.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame moves game time on by exactly this step, whereas in Unity the frame length
        /// follows the real clock and varies.
        /// </summary>
        public const float FrameTime = 1f / 60;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroying = new List<Object>();
        internal static Action pendingLoad;
        private static LoopContext context = new LoopContext();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static bool building;
        internal static int frameCount;

        internal static IEnumerable<Component> Components(Type type)
        {
            return objects.Where(o => !o.destroyed && o.activeInHierarchy)
                          .SelectMany(o => o.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToList();
        }

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            if (!building && behaviour.gameObject.activeInHierarchy) Awake(behaviour);
        }

        // Builds a scene as a scene file would: the builder creates objects and sets fields, then
        // Awake runs on every component of the active objects in creation order.
        internal static void Build(Action builder)
        {
            int first = behaviours.Count;
            building = true;
            try { builder(); }
            finally { building = false; }
            foreach (MonoBehaviour behaviour in behaviours.Skip(first).ToList())
            {
                if (behaviour.gameObject.activeInHierarchy) Awake(behaviour);
            }
        }

        // Unity's defaults: serialized events, lists and arrays are never null.
        internal static void SetSerializedDefaults(Component component)
        {
            for (Type type = component.GetType(); type != null && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField));
                    Type t = field.FieldType;
                    if (!serialized || field.GetValue(component) != null) continue;
                    if (t.IsArray && t.GetArrayRank() == 1) field.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                    else if (typeof(UnityEventBase).IsAssignableFrom(t) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                        field.SetValue(component, Activator.CreateInstance(t));
                }
            }
        }

        private static void Awake(MonoBehaviour behaviour)
        {
            behaviour.awoken = true;
            Send(behaviour, "Awake");
        }

        private static void Send(MonoBehaviour behaviour, string message)
        {
            if (!messages.TryGetValue((behaviour.GetType(), message), out MethodInfo method))
            {
                for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                messages[(behaviour.GetType(), message)] = method;
            }
            try { method?.Invoke(behaviour, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static void Step(Coroutine coroutine)
        {
            bool more;
            try { more = coroutine.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more)
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.yieldFrame = frameCount;
            // Only WaitForSeconds delays a resume. Any other yielded value resumes on the next
            // frame, including a Coroutine; Unity, by contrast, waits for a yielded Coroutine to
            // finish.
            coroutine.resumeAt = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        // One frame: Start then Update on active, enabled behaviours, coroutines, posted
        // continuations, tweens, a pending scene load, then what was destroyed goes.
        private static void Frame()
        {
            frameCount++;
            Time.time = frameCount * FrameTime;
            Input.NextFrame();

            List<MonoBehaviour> live = behaviours.Where(b => !b.destroyed && !b.pendingDestroy && b.enabled && b.gameObject.activeInHierarchy).ToList();
            foreach (MonoBehaviour behaviour in live.Where(b => !b.started))
            {
                if (!behaviour.awoken) Awake(behaviour);
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in live.Where(b => !b.destroyed && !b.pendingDestroy)) Send(behaviour, "Update");

            foreach (Coroutine coroutine in coroutines.ToList())
            {
                // A coroutine stops here only when its owner is destroyed, so one whose GameObject
                // is inactive keeps running. Unity stops a GameObject's coroutines when it is
                // deactivated.
                if (coroutine.owner.destroyed) coroutines.Remove(coroutine);
                else if (coroutine.yieldFrame < frameCount && Time.time >= coroutine.resumeAt) Step(coroutine);
            }
            context.RunPosted();
            DG.Tweening.DOTween.Update(Time.time);

            Action load = pendingLoad;
            pendingLoad = null;
            load?.Invoke();

            foreach (Object obj in destroying)
            {
                if (!obj.destroyed) DestroyNow(obj);
            }
            destroying.Clear();
        }

        // Runs the host's input, then the given time's frames, each 1/60 s of game time and at
        // most 60 a real second, all on this thread with the loop's SynchronizationContext.
        public static void Run(float seconds, Action input = null)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                input?.Invoke();
                for (int frames = (int)Math.Round(seconds / FrameTime); frames > 0; frames--)
                {
                    TimeSpan next = clock.Elapsed + TimeSpan.FromSeconds(FrameTime);
                    Frame();
                    TimeSpan rest = next - clock.Elapsed;
                    if (rest > TimeSpan.Zero) Thread.Sleep(rest);
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        // Ends the world: every object, coroutine, tween, key and posted continuation goes.
        public static void Reset()
        {
            foreach (GameObject o in objects.ToList()) DestroyNow(o);
            coroutines.Clear();
            behaviours.Clear();
            destroying.Clear();
            pendingLoad = null;
            context = new LoopContext();
            DG.Tweening.DOTween.Clear();
            Input.NextFrame();
            Input.NextFrame();
        }

        internal static void Unload()
        {
            foreach (GameObject o in objects.Where(o => o.transform.parent == null && !o.persistent).ToList()) DestroyNow(o);
        }

        /// <summary>
        /// No OnDisable or OnDestroy message is sent here, unlike Unity, which calls OnDestroy on
        /// each script as it is destroyed.
        /// </summary>
        private static void DestroyNow(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                objects.Remove(go);
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyNow(c);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour b) behaviours.Remove(b);
            }
        }

        // Runs awaited continuations on the loop's thread, as the engine does.
        private class LoopContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> posted = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (posted) posted.Enqueue((d, state));
            }

            public void RunPosted()
            {
                (SendOrPostCallback, object)[] due;
                lock (posted)
                {
                    due = posted.ToArray();
                    posted.Clear();
                }
                foreach (var (callback, state) in due) callback(state);
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Only these keys exist, and their numeric values follow declaration order rather than
    /// Unity's: Return is 0 here but 13 in Unity.
    /// </summary>
    public enum KeyCode { Return, Space, A, D, S, W, X, Z, RightArrow, LeftArrow }

    public static class Input
    {
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        // The host presses a key; GetKeyDown is true for it during the next frame.
        public static void Press(KeyCode key) => pressed.Add(key);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void NextFrame()
        {
            down = pressed;
            pressed = new HashSet<KeyCode>();
        }
    }

    public static class Debug
    {
        /// <summary>
        /// This writes to standard error rather than to Unity's Console window and player log.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine("ERROR: " + message);

        /// <summary>
        /// This draws nothing in this stub, unlike Unity, which draws the ray in the Scene view for
        /// the given duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }

    public static class PlayerPrefs
    {
        // The stand-in's setting: the file that keeps the values between runs.
        public static string path = "playerprefs.txt";

        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != path)
                {
                    loadedFrom = path;
                    values = File.Exists(path)
                        ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1])
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void SetFloat(string key, float value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Values reach the file only through Save. Unity also writes PlayerPrefs to disk when the
        /// application quits, which this stub never does.
        /// </summary>
        public static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "\t" + p.Value));
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // The host registers a builder for each scene name.
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        private static Scene active;

        /// <summary>
        /// Before the first LoadSceneAsync this returns a Scene whose name is null, whereas in
        /// Unity a scene is always active from startup.
        /// </summary>
        public static Scene GetActiveScene() => active;

        // Loads at the end of the frame: every object not kept by DontDestroyOnLoad goes, then the
        // named scene is built.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out Action builder))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded: the host has no scene of that name");
                return null;
            }
            var operation = new AsyncOperation();
            Engine.pendingLoad = () =>
            {
                Engine.Unload();
                active = new Scene { name = sceneName };
                Engine.Build(builder);
                operation.isDone = true;
            };
            return operation;
        }
    }
}

// Stands in for the Unity engine: the player loop, Time and the scene list it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static int fixedSteps;
        internal static bool inFixedStep;
        /// <summary>
        /// Each frame adds this fixed step to game time here, while Unity's deltaTime follows the
        /// real time between frames.
        /// </summary>
        public static float frameDeltaTime = 1f / 60f;
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime = 0.02f;
        public static float time => inFixedStep ? fixedTime : (float)(frameCount * (double)frameDeltaTime);
        public static float fixedTime => (float)(fixedSteps * (double)fixedDeltaTime);
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;
    }

    // The host's side of the loop: the start and the tests run frames through Frame.
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        internal static bool loading;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed).ToList();

        static List<MonoBehaviour> Running() =>
            SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; found == null && t != null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
            }
            return methods[(type, name)] = found;
        }

        internal static void Send(Component c, string name, object arg = null)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null || c.destroyed) return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError($"{c.GetType().Name}.{name}: {e.InnerException}");
            }
        }

        internal static void Refresh(MonoBehaviour b)
        {
            if (loading || b.destroyed || b.gameObject is null) return;
            bool active = b.gameObject.activeInHierarchy;
            if (active && !b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (active && b.enabled && !b.enableSent)
            {
                b.enableSent = true;
                Send(b, "OnEnable");
            }
            else if ((!active || !b.enabled) && b.enableSent)
            {
                b.enableSent = false;
                Send(b, "OnDisable");
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in Running().Where(b => b.enabled && b.awoken && !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
        }

        static void Each(string method)
        {
            foreach (MonoBehaviour b in Running().Where(b => b.enabled && b.started)) Send(b, method);
        }

        // A new run of the game: time starts again from zero.
        public static void Reset() => Time.frameCount = Time.fixedSteps = 0;

        public static void Frame()
        {
            SceneManager.LoadPending();
            Time.frameCount++;
            Input.NextFrame();
            RunStarts();
            while ((Time.fixedSteps + 1) * (double)Time.fixedDeltaTime <= Time.frameCount * (double)Time.frameDeltaTime + 1e-6)
            {
                Time.fixedSteps++;
                Time.inFixedStep = true;
                Each("FixedUpdate");
                Physics.Simulate();
                Time.inFixedStep = false;
                RunStarts();
            }
            Each("Update");
            foreach (MonoBehaviour b in Running())
            {
                foreach (var call in b.invokes.Where(i => i.time <= Time.time).ToList())
                {
                    b.invokes.Remove(call);
                    Send(b, call.method);
                }
                foreach (Coroutine c in b.coroutines.ToList())
                {
                    try
                    {
                        if (c.Ready) c.Step();
                    }
                    catch (Exception e)
                    {
                        c.done = true;
                        Debug.LogError($"{b.GetType().Name} coroutine: {e}");
                    }
                }
                b.coroutines.RemoveAll(c => c.done);
            }
            Each("LateUpdate");
            foreach (var d in destroyQueue.Where(d => d.time <= Time.time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (Transform child in g.transform) DestroyNow(child.gameObject);
                foreach (Component c in g.components.ToList()) DestroyNow(c);
                g.transform.SetParentLocal(null);
                objects.Remove(g);
            }
            else if (obj is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                if (b.enableSent) Send(b, "OnDisable");
                if (b.awoken) Send(b, "OnDestroy");
            }
            if (obj is Component component && !(obj is Transform)) component.gameObject.components.Remove(component);
            obj.destroyed = true;
        }

        // Unloads every object of the scene and builds the next one; Awake and OnEnable follow the build.
        internal static void Load(Action build)
        {
            foreach (GameObject g in objects.Where(g => g.transform.parent is null).ToList()) DestroyNow(g);
            objects.Clear();
            destroyQueue.Clear();
            Physics.contacts.Clear();
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject g in objects.Where(g => g.transform.parent is null).ToList()) g.RefreshTree();
        }
    }
}

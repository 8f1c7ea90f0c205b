// A stand-in for the Unity engine: the frame loop, messages, coroutines, Destroy, Time, Application, Debug, Gizmos and scenes.
// EngineLoop, Application.hasQuit and SceneManager.Register are the stand-in's own, for the host's part.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int fixedStep;

        // One frame: a fixed step of 0.02 s (unless the game is paused), then the update.
        public static void Frame()
        {
            Time.frameCount++;
            RunStarts();
            if (Time.timeScale > 0)
            {
                // Exactly one fixed step runs each frame; Unity runs as many as the elapsed real
                // time calls for, possibly none.
                fixedStep++;
                Broadcast("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                ResumeAll(c => c.wait is WaitForFixedUpdate && c.fixedStep < fixedStep);
            }
            RunStarts();
            // Game time grows by 0.02 s times timeScale each frame, not by measured frame time as
            // in Unity.
            Time.time += Time.fixedDeltaTime * Time.timeScale;
            Broadcast("Update");
            ResumeAll(c => c.frame < Time.frameCount && (c.wait == null || c.wait is WaitForSeconds && Time.time >= c.until));
            ResumeAll(c => c.wait is WaitForEndOfFrame);
            DestroyPending();
            SceneManager.LoadPending();
            RunStarts();
        }

        internal static IEnumerable<GameObject> ActiveObjects() => objects.Where(o => !o.destroyed && o.activeInHierarchy).ToList();

        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in ActiveObjects().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.started && behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy) Send(behaviour, message);
            }
        }

        // Calls a message by name, found on the class or its base classes, private ones included.
        internal static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                }
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(behaviour, arguments); }
            catch (TargetInvocationException e) { Debug.Log("Exception in " + type.Name + "." + message + ": " + e.InnerException); }
        }

        internal static void SendToObject(GameObject gameObject, string message, params object[] arguments)
        {
            foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.enabled && behaviour.awoken && !behaviour.destroyed) Send(behaviour, message, arguments);
            }
        }

        internal static void Awaken(Component component)
        {
            if (SceneManager.loading || !(component is MonoBehaviour behaviour)) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
                toStart.Add(behaviour);
            }
            if (behaviour.enabled && !behaviour.destroyed) Send(behaviour, "OnEnable");
        }

        // Awake and OnEnable when an object becomes active, OnDisable when it stops being active.
        internal static void ActivationChanged(GameObject gameObject, bool wasActive, bool isActive)
        {
            if (wasActive == isActive || SceneManager.loading) return;
            foreach (Component component in gameObject.components.ToList())
            {
                if (isActive) Awaken(component);
                else if (component is MonoBehaviour behaviour && behaviour.awoken && behaviour.enabled) Send(behaviour, "OnDisable");
            }
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                GameObject child = gameObject.transform.GetChild(i).gameObject;
                if (child.activeSelf) ActivationChanged(child, wasActive, isActive);
            }
        }

        private static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in toStart.ToList())
            {
                if (behaviour.destroyed || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy) continue;
                toStart.Remove(behaviour);
                behaviour.started = true;
                Send(behaviour, "Start");
            }
        }

        // Runs a coroutine to its next yield, as Unity does when it starts one or its wait is over.
        internal static void Resume(Coroutine coroutine)
        {
            bool running;
            try { running = coroutine.routine.MoveNext(); }
            catch (Exception e) { Debug.Log("Exception in coroutine of " + coroutine.owner.GetType().Name + ": " + e); running = false; }
            if (!running)
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.wait = coroutine.routine.Current;
            coroutine.frame = Time.frameCount;
            coroutine.fixedStep = fixedStep;
            if (coroutine.wait is WaitForSeconds wait) coroutine.until = Time.time + wait.seconds;
        }

        private static void ResumeAll(Func<Coroutine, bool> due)
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy) coroutines.Remove(coroutine);
                else if (due(coroutine)) Resume(coroutine);
            }
        }

        internal static void Destroy(Object obj)
        {
            if (obj != null) toDestroy.Add(obj);
        }

        private static void DestroyPending()
        {
            List<Object> pending = toDestroy.ToList();
            toDestroy.Clear();
            foreach (Object obj in pending) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject gameObject)
            {
                ActivationChanged(gameObject, gameObject.activeInHierarchy, false);
                gameObject.SetActiveSilently(false);
                gameObject.transform.SetParent(null, true);
                MarkDestroyed(gameObject);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour && behaviour.awoken && behaviour.enabled && component.gameObject.activeInHierarchy) Send(behaviour, "OnDisable");
                MarkDestroyed(component);
                component.gameObject.components.Remove(component);
            }
            else obj.destroyed = true;
        }

        private static void MarkDestroyed(GameObject gameObject)
        {
            gameObject.destroyed = true;
            objects.Remove(gameObject);
            foreach (Component component in gameObject.components) MarkDestroyed(component);
            for (int i = 0; i < gameObject.transform.childCount; i++) MarkDestroyed(gameObject.transform.GetChild(i).gameObject);
        }

        // A behaviour that has woken gets OnDestroy.
        private static void MarkDestroyed(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviour.awoken) Send(behaviour, "OnDestroy");
            component.destroyed = true;
        }

        internal static void Clear()
        {
            foreach (GameObject gameObject in objects.Where(o => o.transform.parent == null).ToList()) DestroyNow(gameObject);
            objects.Clear();
            coroutines.Clear();
            toStart.Clear();
            toDestroy.Clear();
            Physics.contacts.Clear();
        }

        // Awake and OnEnable for a scene's objects once its builder has made them all.
        internal static void AwakenScene()
        {
            foreach (GameObject gameObject in objects.Where(o => o.transform.parent == null && o.activeSelf).ToList())
            {
                ActivationChanged(gameObject, false, true);
            }
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount;
    }

    public static class Application
    {
        public static bool hasQuit;

        /// <summary>
        /// Only sets hasQuit and ignores exitCode; in a Unity player, Quit closes the application.
        /// </summary>
        public static void Quit(int exitCode = 0) => hasQuit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// DrawRay and DrawLine draw nothing here; Unity shows them in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 direction, Color color, float duration = 0) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { }
    }

    public static class Gizmos
    {
        public static Color color;
        /// <summary>
        /// Gizmo drawing does nothing in this stub; Unity draws gizmos in the Scene view.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static string sceneName;
        private static string pending;
        internal static bool loading;

        public static void Register(string name, Action builder) => builders[name] = builder;
        public static Scene GetActiveScene() => new Scene { name = sceneName };

        // Loads at the end of the frame, as Unity does.
        public static void LoadScene(string name) => pending = name;

        internal static void LoadPending()
        {
            if (pending == null) return;
            string name = pending;
            pending = null;
            EngineLoop.Clear();
            sceneName = name;
            loading = true;
            // A name with no registered builder throws KeyNotFoundException here, after the old
            // scene has been cleared; Unity logs an error and keeps the current scene.
            try { builders[name](); }
            finally { loading = false; }
            EngineLoop.AwakenScene();
        }
    }
}

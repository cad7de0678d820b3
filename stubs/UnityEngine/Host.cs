// Stand-in for the Unity engine's player loop, coroutines, scenes, time, input and application.
// Host is what the engine does and the program around the scripts drives: it registers the build
// list with the code that creates each scene's objects, loads scenes and steps frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool building;
        internal static int current = -1, frame;
        internal static int? pending;
        static double clock;

        /// <summary>The touch of this frame in screen pixels, or null.</summary>
        public static Vector3? touch;
        /// <summary>Set once the application quit.</summary>
        public static bool quit;

        /// <summary>The build list, in order, each scene with the code that creates its objects.</summary>
        public static void Scenes(params (string name, Action build)[] list)
        {
            scenes.Clear();
            scenes.AddRange(list);
        }

        /// <summary>Loads a scene at once, as at the start of the program.</summary>
        public static void Load(string name) => LoadNow(scenes.FindIndex(s => s.name == name));

        /// <summary>A key pressed in the next frame.</summary>
        public static void Press(KeyCode key) => keys.Add(key);

        /// <summary>Takes an object and its children out of the scene, as a prefab.</summary>
        public static GameObject Prefab(GameObject g)
        {
            g.prefab = true;
            Out(g);
            return g;
        }

        static void Out(GameObject g)
        {
            objects.Remove(g);
            foreach (var c in g.components) behaviours.Remove(c as Behaviour);
            foreach (var child in g.transform.children) Out(child.gameObject);
        }

        public static void Step(float deltaTime = 1 / 60f)
        {
            Time.deltaTime = deltaTime;
            clock += deltaTime;
            Time.time = (float)clock;
            frame++;
            foreach (var b in Live())
                if (!b.started && Alive(b)) { b.started = true; Send(b, "Start"); }
            // FixedUpdate runs exactly once per Step with the frame's deltaTime, while Unity runs
            // it on its fixed timestep, zero or more times per frame, and gives fixedDeltaTime
            // inside it.
            Each("FixedUpdate");
            Physics.Contacts();
            Each("Update");
            foreach (var r in routines.ToArray())
                if (routines.Contains(r) && !(r.wait is WaitForEndOfFrame) && r.frame != frame
                    && !(r.wait is WaitForSeconds w && clock + 1e-6 < r.since + w.seconds)) Advance(r);
            foreach (var a in Live().OfType<NavMeshAgent>()) a.Move();
            Each("LateUpdate");
            foreach (var r in routines.Where(r => r.wait is WaitForEndOfFrame).ToArray())
                if (routines.Contains(r)) Advance(r);
            keys.Clear();
            if (pending is int next)
            {
                pending = null;
                LoadNow(next);
            }
        }

        /// <summary>Steps frames for the given seconds of game time.</summary>
        public static void Run(float seconds, float deltaTime = 1 / 60f)
        {
            for (float t = 0; t < seconds - 1e-4f; t += deltaTime) Step(deltaTime);
        }

        public static void Pause(bool paused) => Each("OnApplicationPause", paused);

        public static void Quit()
        {
            Each("OnApplicationQuit");
            quit = true;
        }

        static void LoadNow(int index)
        {
            var build = scenes[index].build;
            foreach (var g in objects.ToArray())
                if (g && !g.transform.parent && !g.keep) Object.Destroy(g);
            current = index;
            int from = objects.Count;
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (var g in objects.Skip(from).ToArray())
                if (g.activeInHierarchy)
                    foreach (var c in g.components.ToArray()) Wake(c);
        }

        static Behaviour[] Live() => behaviours.Where(Alive).ToArray();
        static bool Alive(Behaviour b) => b && b.enabledSelf && b.gameObject.activeInHierarchy;

        static void Each(string message, object arg = null)
        {
            foreach (var b in Live()) if (Alive(b)) Send(b, message, arg);
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b) || !c.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabledSelf && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Activation(GameObject g, bool on, bool root = true)
        {
            if (building || (!root && !g.active) || g.InPrefab) return;
            foreach (var c in g.components.ToArray())
                if (on) Wake(c);
                else if (c is Behaviour b && b.enabledSelf) Send(b, "OnDisable");
            foreach (var child in g.transform.children.ToArray()) Activation(child.gameObject, on, false);
            if (!on) routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
        }

        /// <summary>Calls a message: a method of that name, private ones too.</summary>
        internal static void Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour)) return;
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == message);
                messages[key] = m;
            }
            if (m == null) return;
            // A message method returning IEnumerator is invoked and its result dropped, so an
            // IEnumerator Start never runs its body here; Unity runs such a Start as a coroutine.
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e)
        {
            var r = new Coroutine { owner = owner, routine = e };
            routines.Add(r);
            Advance(r);
            return r;
        }

        static void Advance(Coroutine r)
        {
            if (!r.routine.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            // Any yielded value other than WaitForSeconds or WaitForEndOfFrame resumes on the next
            // frame, so yielding a Coroutine does not wait for it to finish, as it does in Unity.
            r.wait = r.routine.Current;
            r.frame = frame;
            r.since = clock;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal double since;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.keys.Contains(key);
        /// <summary>
        /// Only button 0 can ever read as down, and only while touch is set, unlike Unity, which
        /// reports each mouse button.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Host.touch.HasValue;
        public static Vector3 mousePosition => Host.touch ?? Vector3.zero;
    }

    public enum SystemLanguage { English, Russian }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Set by the host.</summary>
        public static string persistentDataPath { get; set; } = ".";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static void Quit() => Host.Quit();
    }

    public static class Screen
    {
        public static int width { get; set; } = 64;
        public static int height { get; set; } = 96;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// Draws nothing here; in Unity it draws a line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Host.scenes.Count;
        public static Scene GetActiveScene() => new Scene { name = Host.scenes[Host.current].name, buildIndex = Host.current };

        /// <summary>Takes effect at the frame's end.</summary>
        public static void LoadScene(string sceneName) => LoadScene(Host.scenes.FindIndex(s => s.name == sceneName));
        public static void LoadScene(int sceneBuildIndex) => Host.pending = sceneBuildIndex;
    }
}

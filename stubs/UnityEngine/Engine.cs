// Stand-in for the Unity engine (not Unity): the frame loop, time, input, resources and scenes.
// The host (example/) builds the scenes, feeds input and calls Engine.Step for each frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: runs frames and holds the scene.</summary>
    public static class Engine
    {
        internal static readonly List<Object> destroyQueue = new List<Object>();
        /// <summary>True while a scene builder runs: Awake and OnEnable wait until it is wired.</summary>
        internal static bool loading;

        public static IEnumerable<GameObject> Roots => GameObject.all.Where(o => o.transform.parent == null && !o.asset).ToList();

        /// <summary>Destroys everything and starts the clock, input and resources anew.</summary>
        public static void Reset()
        {
            foreach (var root in Roots) root.DestroyNow();
            MonoBehaviour.all.Clear();
            Resources.registered.Clear();
            Time.frameCount = 0;
            Time.timeAsDouble = 0;
            Input.mouseHeld = Input.wasHeld = false;
            Input.keys.Clear();
            SceneManager.loads.Clear();
        }

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.timeAsDouble += deltaTime;
            foreach (var behaviour in Live())
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    if (behaviour.Send("Start") is System.Collections.IEnumerator routine) behaviour.StartCoroutine(routine);
                }
            foreach (var behaviour in Live()) behaviour.Send("Update");
            foreach (var behaviour in MonoBehaviour.all.ToList()) if (!behaviour.destroyed) behaviour.StepCoroutines();
            foreach (var behaviour in Live()) behaviour.Send("LateUpdate");
            foreach (var obj in destroyQueue.ToList())
                (obj as GameObject ?? (obj as Component)?.gameObject)?.DestroyNow();
            destroyQueue.Clear();
            MonoBehaviour.all.RemoveAll(b => b.destroyed);
            Input.wasHeld = Input.mouseHeld;
            Input.keys.Clear();
            SceneManager.Step();
        }

        static List<MonoBehaviour> Live() =>
            MonoBehaviour.all.Where(b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList();

        internal static void Load(Action builder)
        {
            foreach (var root in Roots) Object.Destroy(root);
            foreach (var obj in destroyQueue.ToList()) (obj as GameObject)?.DestroyNow();
            destroyQueue.Clear();
            var before = GameObject.all.ToList();
            loading = true;
            try { builder(); }
            finally { loading = false; }
            foreach (var root in Roots.Except(before))
                if (root.activeInHierarchy) GameObject.Activate(root);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static double timeAsDouble { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { Escape }

    /// <summary>Fed by the host each frame: the pointer, its button and the keys held.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        internal static bool wasHeld;
        /// <summary>Keys held during the coming frame.</summary>
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool GetMouseButtonDown(int button) => mouseHeld && !wasHeld;
        public static bool GetMouseButton(int button) => mouseHeld;
        public static bool GetMouseButtonUp(int button) => !mouseHeld && wasHeld;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
    }

    public static class Screen
    {
        public static int height = 1920;
    }

    public static class Application
    {
        public static string persistentDataPath = Path.GetTempPath();
        /// <summary>Raised by Quit; the host ends its loop.</summary>
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>Writes to standard error, so the host's screen output stays readable.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class ReflectionProbe : Behaviour { }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        /// <summary>Host side: makes a prefab loadable; a registered GameObject becomes an asset.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject prefab) prefab.asset = true;
            registered[path] = asset;
        }

        /// <summary>Registered assets; text files from the Resources folder beside the program; a
        /// missing sprite comes back as a blank placeholder named by its path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (registered.TryGetValue(path, out var asset)) return asset as T;
            if (typeof(T) == typeof(TextAsset))
            {
                var file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
                return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) } as T;
            }
            return typeof(T) == typeof(Sprite) ? new Sprite { name = path } as T : null;
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        /// <summary>Integer version: max is excluded.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static float Abs(float f) => Math.Abs(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }
}

namespace UnityEngine.SceneManagement
{
    public class AsyncOperation
    {
        internal readonly string scene;
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;
        internal AsyncOperation(string scene) => this.scene = scene;
    }

    public static class SceneManager
    {
        /// <summary>Host side: what builds each scene, in place of Unity's scene files.</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();

        /// <summary>Progress reaches 0.9 on the next frame; the scene replaces the old one on the
        /// first frame that allows activation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation(sceneName);
            loads.Add(operation);
            return operation;
        }

        internal static void Step()
        {
            foreach (var operation in loads.ToList())
            {
                if (operation.progress < 0.9f) operation.progress = 0.9f;
                else if (operation.allowSceneActivation)
                {
                    loads.Remove(operation);
                    Engine.Load(builders[operation.scene]);
                    operation.progress = 1;
                }
            }
        }
    }
}

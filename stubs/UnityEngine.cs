// Stand-in for the Unity engine (UnityEngine): objects, components, transforms, coroutines, time,
// resources and logging, as the game's scripts call them. Engine runs the frame loop and scenes.
using System.Collections;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject copy = Clone(original, parent);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject copy = Instantiate(original, parent);
            copy.transform.position = position;
            // The rotation is set as a local rotation, while Unity's Instantiate treats it as a
            // world rotation.
            copy.transform.localRotation = rotation;
            return copy;
        }

        private static GameObject Clone(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.components.Clear();
            // Each component is a shallow copy, so a field that pointed at another object inside
            // the original still points at that object. Unity instead repoints such references at
            // the matching copies.
            foreach (Component c in original.components) { copy.components.Add(c.CloneFor(copy)); }
            copy.transform.SetParent(parent, false);
            foreach (Transform child in original.transform) { Clone(child.gameObject, copy.transform); }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Only GameObjects can be destroyed here; passing a component throws
            // InvalidCastException. The object also leaves the scene at once, while Unity can
            // destroy a component and delays destruction until after the current Update loop.
            GameObject go = (GameObject)obj;
            go.transform.SetParent(null);
            Engine.Remove(go);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public Transform transform => (Transform)components[0];

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            foreach (Type t in components.Where(t => t != typeof(RectTransform))) { AddComponent(t); }
            Engine.objects.Add(this);
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public bool CompareTag(string t) => tag == t;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>No object is ever made inactive here, so includeInactive changes nothing.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// Any tag string is accepted, and no match gives null, unlike Unity, which throws for a
        /// tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(o => o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal virtual Component CloneFor(GameObject go)
        {
            Component c = (Component)MemberwiseClone();
            c.gameObject = go;
            return c;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            // World position adds up the parents' local positions only and ignores their rotation
            // and scale, which Unity's position applies.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Quaternion rotation => parent == null ? localRotation : parent.rotation * localRotation;
        public Vector3 eulerAngles => rotation.eulerAngles;

        public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);

        public Transform Find(string n) => children.Find(c => c.gameObject.name == n);

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = world; }
        }

        public void SetAsFirstSibling()
        {
            parent?.children.Remove(this);
            parent?.children.Insert(0, this);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal override Component CloneFor(GameObject go)
        {
            Transform t = (Transform)base.CloneFor(go);
            t.parent = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    /// <summary>A UI object's transform; moving its offsets together moves the rect's centre.</summary>
    public class RectTransform : Transform
    {
        private Vector2 min, max;
        public Vector2 sizeDelta;

        public Vector2 offsetMin
        {
            get => min;
            // Changing an offset moves the centre by half the change and leaves sizeDelta as it
            // is, while in Unity it also resizes the rect. Anchors are not modelled.
            set { localPosition += (Vector3)(value - min) * 0.5f; min = value; }
        }

        public Vector2 offsetMax
        {
            get => max;
            set { localPosition += (Vector3)(value - max) * 0.5f; max = value; }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        private List<Routine> routines = new List<Routine>();

        public void StartCoroutine(IEnumerator routine)
        {
            Routine r = new Routine { steps = routine };
            routines.Add(r);
            Step(r);
        }

        internal void RunCoroutines()
        {
            foreach (Routine r in routines.ToList())
            {
                if (Time.frameCount > r.frame && Engine.clock >= r.wake - 1e-6) { Step(r); }
            }
        }

        private void Step(Routine r)
        {
            if (!r.steps.MoveNext()) { routines.Remove(r); return; }
            r.frame = Time.frameCount;
            r.wake = Engine.clock + ((r.steps.Current as WaitForSeconds)?.seconds ?? 0);
        }

        internal override Component CloneFor(GameObject go)
        {
            MonoBehaviour b = (MonoBehaviour)base.CloneFor(go);
            b.awoken = b.started = false;
            b.routines = new List<Routine>();
            return b;
        }

        private class Routine
        {
            public IEnumerator steps;
            public int frame;
            public double wake;
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Texture : Object { }

    public class MeshRenderer : Component
    {
        public Rendering.ShadowCastingMode shadowCastingMode;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Engine.clock;
        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static bool isEditor => false;
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    /// <summary>Loads the blank placeholders in the program's Resources folder by name.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Path.GetFileName(path);
            // Only whether a file with that name exists matters. The result is a fresh, empty
            // object, not the file's content.
            if (!Directory.Exists(dir) || !Directory.GetFiles(dir, file + ".*").Any(f => Path.GetFileNameWithoutExtension(f) == file)) { return null; }
            if (typeof(T) != typeof(GameObject)) { return (T)Activator.CreateInstance(typeof(T)); }
            GameObject prefab = new GameObject(file);
            Engine.Remove(prefab);
            return prefab as T;
        }
    }

    /// <summary>
    /// The engine's frame loop: Awake and Start once, input, Update, async continuations,
    /// coroutines, then a requested scene load. Not a Unity API.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static double clock;
        internal static int? sceneToLoad;
        private static readonly FrameContext context = new FrameContext();

        public static IEnumerable<GameObject> Roots => objects.Where(o => o.transform.parent == null).ToList();

        public static void Frame(float deltaTime, Action input = null)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.deltaTime = deltaTime;
            Time.frameCount++;
            clock += deltaTime;
            List<MonoBehaviour> live = Behaviours();
            // A behaviour added during a frame gets Awake and Start together at the start of the
            // next frame, unlike Unity, which calls Awake as soon as the component is created.
            foreach (MonoBehaviour b in live.Where(b => !b.awoken)) { b.awoken = true; Call(b, "Awake"); }
            foreach (MonoBehaviour b in live.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
            Run(input);
            foreach (MonoBehaviour b in live.Where(b => objects.Contains(b.gameObject))) { Call(b, "Update"); }
            context.RunPosted();
            foreach (MonoBehaviour b in Behaviours()) { b.RunCoroutines(); }
            if (sceneToLoad is int index) { Load(index); }
        }

        /// <summary>Destroys the scene's objects but the kept ones and builds the scene at index.</summary>
        public static void Load(int index)
        {
            sceneToLoad = null;
            foreach (GameObject root in Roots.Where(r => !r.kept)) { Object.Destroy(root); }
            SceneManager.active = index;
            SceneManager.buildList[index].build();
        }

        /// <summary>Takes an object and its children out of the scene, as a prefab.</summary>
        public static void Remove(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform) { Remove(child.gameObject); }
        }

        /// <summary>Shown: in the scene, and neither it nor a parent at scale 0.</summary>
        public static bool Shown(GameObject go) =>
            objects.Contains(go) && go.transform.localScale.x != 0
            && (go.transform.parent == null || Shown(go.transform.parent.gameObject));

        private static List<MonoBehaviour> Behaviours() =>
            objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        private static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (m != null) { Run(() => m.Invoke(b, null)); }
        }

        /// <summary>Runs a call as the engine does: an exception that escapes it is logged.</summary>
        public static void Run(Action action)
        {
            try { action?.Invoke(); }
            catch (Exception e) { Debug.Log(e is TargetInvocationException ? e.InnerException : e); }
        }

        private sealed class FrameContext : SynchronizationContext
        {
            private readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue(() => d(state));

            public void RunPosted()
            {
                int count = posted.Count;
                while (count-- > 0 && posted.TryDequeue(out Action a)) { Run(a); }
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        /// <summary>The build settings' scene list, filled by the program's start.</summary>
        public static readonly List<(string name, Action build)> buildList = new List<(string name, Action build)>();
        internal static int active;

        public static Scene GetActiveScene() => new Scene { name = buildList[active].name };

        public static void LoadScene(int index) => Engine.sceneToLoad = index;

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) =>
            LoadScene(buildList.FindIndex(s => s.name == name));
    }
}

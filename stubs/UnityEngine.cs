// Stand-in for the Unity engine (UnityEngine): the scene tree, the life cycle of components, a
// frame loop at a fixed step and the services that the game's scripts call. Nothing is drawn.
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Spine.Unity;

[assembly: InternalsVisibleTo("example")]
[assembly: InternalsVisibleTo("tests")]

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) => Clone(original, parent, position);

        public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays) =>
            Clone(original, parent, worldPositionStays ? original.transform.position : null);

        static GameObject Clone(GameObject original, Transform parent, Vector3? position)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = Copy(original, map);
            copy.name += "(Clone)";
            copy.transform.Attach(parent);
            if (position != null) copy.transform.position = position.Value;
            // Only public instance fields are copied. Private fields that Unity would serialize
            // come out at their defaults, and other reference values that Unity would copy or
            // reset stay shared with the original.
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                        field.SetValue(pair.Value, Map(field.GetValue(from), map));
            Engine.Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Dictionary<object, object> map)
        {
            var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original.components)
            {
                var fresh = (Component)Activator.CreateInstance(component.GetType());
                fresh.gameObject = copy;
                copy.components.Add(fresh);
                map[component] = fresh;
            }
            foreach (Transform child in original.transform.children)
                Copy(child.gameObject, map).transform.Attach(copy.transform);
            return copy;
        }

        static object Map(object value, Dictionary<object, object> map)
        {
            if (value is Object obj) return map.TryGetValue(obj, out object copy) ? copy : obj;
            if (value is Array array)
            {
                var fresh = (Array)array.Clone();
                for (int i = 0; i < fresh.Length; i++) fresh.SetValue(Map(array.GetValue(i), map), i);
                return fresh;
            }
            if (value is IList list)
            {
                var fresh = (IList)Activator.CreateInstance(list.GetType());
                foreach (object item in list) fresh.Add(Map(item, map));
                return fresh;
            }
            return value;
        }

        public static void Destroy(GameObject obj) => Engine.doomed.Add(obj);
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool destroyed;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
        }

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Nothing else happens here: unlike Unity, no OnDisable runs on deactivation and no
            // OnEnable on activation.
            activeSelf = value;
            Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Engine.Wake(this);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        public Vector3 position
        {
            // World position is the plain sum of local positions; unlike Unity, the parents' scale
            // and rotation play no part.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform GetChild(int index) => children[index];

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string name in path.Split('/'))
                if ((found = found.children.Find(child => child.gameObject.name == name)) == null) return null;
            return found;
        }

        public void SetParent(Transform p)
        {
            Vector3 world = position;
            Attach(p);
            position = world;
        }

        internal void Attach(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public void SetSiblingIndex(int index)
        {
            // Unlike Unity, calling this on a root object, which has no parent, throws here.
            parent.children.Remove(this);
            parent.children.Insert(index, this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(parent.childCount - 1);
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public static void print(object message) => Console.Error.WriteLine(message);

        internal void Call(string method)
        {
            // A Start returning IEnumerator is called, but its iterator is never run, unlike
            // Unity, which runs it as a coroutine.
            try { GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
        }
    }

    // The player loop: each frame runs Start, Update, animations, tweens, then the destroys.
    public static class Engine
    {
        public const float step = 1f / 32;
        internal static int frame;
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<GameObject> doomed = new List<GameObject>();

        static IEnumerable<Spine.AnimationState> Animations =>
            behaviours.OfType<SkeletonGraphic>().Where(s => s.gameObject.activeInHierarchy).Select(s => s.AnimationState);

        public static bool Moving => DOTween.tweens.Count > 0 || Animations.Any(a => a.current != null);

        internal static void Wake(GameObject obj)
        {
            if (!obj.activeInHierarchy) return;
            foreach (MonoBehaviour b in obj.components.OfType<MonoBehaviour>().ToList())
                if (!b.awake)
                {
                    b.awake = true;
                    behaviours.Add(b);
                    b.Call("Awake");
                }
            foreach (Transform child in obj.transform.children.ToList()) Wake(child.gameObject);
        }

        public static void Frame()
        {
            frame++;
            foreach (MonoBehaviour b in behaviours.ToList())
                if (!b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    b.Call("Start");
                }
            foreach (MonoBehaviour b in behaviours.ToList())
                if (b.started && b.gameObject.activeInHierarchy) b.Call("Update");
            foreach (Spine.AnimationState animation in Animations.ToList()) animation.Update(step);
            DOTween.Update(step);
            foreach (GameObject obj in doomed)
            {
                obj.transform.Attach(null);
                Doom(obj);
            }
            doomed.Clear();
            behaviours.RemoveAll(b => b.gameObject.destroyed);
        }

        static void Doom(GameObject obj)
        {
            obj.destroyed = true;
            foreach (Transform child in obj.transform.children) Doom(child.gameObject);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    // The console host has no keyboard that the game reads.
    public static class Input
    {
        public static bool anyKeyDown => false;
    }

    // Reads key=value lines from the file that UNITY_PLAYERPREFS names, else PlayerPrefs.txt.
    public static class PlayerPrefs
    {
        public static int GetInt(string key)
        {
            string file = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt";
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                    if (line.StartsWith(key + "=")) return int.Parse(line.Substring(key.Length + 1));
            return 0;
        }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static bool fullScreen = true;

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    // Serves the files under Resources/ beside the program, found by path without extension.
    public static class Resources
    {
        public static Object Load(string path, Type type)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
            if (file == null) return null;
            // Any file with that base name yields a fresh instance of the requested type, where
            // Unity returns null for an asset of another type. Only a TextAsset gets the file's
            // contents.
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            if (asset is TextAsset text) text.text = File.ReadAllText(file);
            return asset;
        }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    // The sound device's stand-in: each clip played is written to standard output.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;

        public void Play() => PlayOneShot(clip);
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("audio: " + clip.name);
    }
}

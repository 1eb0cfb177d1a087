// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement), not the engine itself:
// objects and their hierarchy, the behaviours' Awake / Start / Update, coroutines on a simulated clock,
// deferred Destroy, scene loading by registered builders, PlayerPrefs in a plain file and console
// logging. Engine is the stand-in's frame loop, the part that Unity's player runs. Only the members
// that the scripts and the start call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var clone = Instantiate(original, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        /// <summary>
        /// Copies the original's components into a new active object. Prefabs are kept as inactive
        /// objects, as an asset stays out of the scene.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var clone = new GameObject(original.name);
            foreach (var component in original.Components.Skip(1))
            {
                // Only components are copied, and only shallowly, and the original's children are
                // not copied at all, whereas Unity clones the whole hierarchy.
                clone.Add((Component)component.MemberwiseClone());
            }
            clone.transform.SetParent(parent);
            return clone;
        }

        public static void Destroy(Object obj)
        {
            // Only a GameObject can be destroyed here, because passing a component throws on the
            // cast, whereas Unity removes just that component.
            Engine.Doomed.Add((GameObject)obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).Kept = true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool Kept;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public Transform transform => (Transform)Components[0];

        public void SetActive(bool value)
        {
            // Only the flag changes, and Awake waits for the next frame, whereas Unity runs Awake
            // and OnEnable at once when an object first becomes active.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // Awake and Start wait for the next Frame, whereas Unity calls Awake inside
            // AddComponent on an active object.
            return Add((Component)Activator.CreateInstance(componentType));
        }

        internal T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            Components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                behaviour.Awoken = behaviour.Started = false;
                Engine.Behaviours.Add(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken, Started;

        /// <summary>
        /// Runs the routine at once up to its first yield, then the engine resumes it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // Unlike Unity, no Coroutine handle is returned, so the caller keeps nothing that
            // refers to the running routine.
            Engine.Step(new Engine.Coroutine { Owner = this, Routine = routine });
        }

        public static void print(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// Positions and rotations are kept in world space, so SetParent never moves an object.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get; private set; }

        public int childCount => _children.Count;

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            this.parent?._children.Remove(this);
            this.parent = parent;
            parent?._children.Add(this);
        }

        public IEnumerator GetEnumerator()
        {
            return _children.GetEnumerator();
        }
    }

    public static class Engine
    {
        internal class Coroutine
        {
            public MonoBehaviour Owner;
            public IEnumerator Routine;
            public int WakeFrame;
        }

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<GameObject> Doomed = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static int _frame;

        /// <summary>
        /// Runs frames until two frames in a row end with no coroutine waiting and no scene to load.
        /// </summary>
        public static void Run()
        {
            var idleFrames = 0;
            while (idleFrames < 2)
            {
                Frame();
                idleFrames = _coroutines.Count == 0 && SceneManager.Pending == null ? idleFrames + 1 : 0;
            }
        }

        /// <summary>
        /// One frame of Time.fixedDeltaTime: the pending scene, Awake, Start, Update, the
        /// coroutines that are due, then the objects destroyed during the frame.
        /// </summary>
        private static void Frame()
        {
            _frame++;
            if (SceneManager.Pending is int index)
            {
                SceneManager.Pending = null;
                foreach (var root in Objects.Where(o => !o.Kept && o.transform.parent == null).ToList())
                {
                    Kill(root);
                }
                SceneManager.Builders[index]();
            }
            foreach (var behaviour in Live().Where(b => !b.Awoken))
            {
                behaviour.Awoken = true;
                // Live skips disabled behaviours, so a disabled script never wakes here, whereas
                // Unity calls Awake on a disabled script whose object is active.
                Call(behaviour, "Awake");
            }
            foreach (var behaviour in Live().Where(b => !b.Started))
            {
                behaviour.Started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in Live())
            {
                Call(behaviour, "Update");
            }
            foreach (var coroutine in _coroutines.Where(c => c.WakeFrame <= _frame).ToList())
            {
                Step(coroutine);
            }
            foreach (var gameObject in Doomed.ToList())
            {
                Kill(gameObject);
            }
            Doomed.Clear();
        }

        /// <summary>
        /// Forgets every object, coroutine and pending scene, as a new run of the player would.
        /// </summary>
        public static void Reset()
        {
            Objects.Clear();
            Behaviours.Clear();
            Doomed.Clear();
            _coroutines.Clear();
            SceneManager.Pending = null;
        }

        internal static void Step(Coroutine coroutine)
        {
            _coroutines.Remove(coroutine);
            if (!coroutine.Routine.MoveNext())
            {
                return;
            }
            // Any yield other than WaitForSeconds waits one frame, including a nested IEnumerator,
            // which Unity would run to its end first; WaitForSeconds(0.5f) becomes 0.5 / 0.02 = 25
            // frames.
            var frames = coroutine.Routine.Current is WaitForSeconds wait ? (int)Math.Round(wait.Seconds / Time.fixedDeltaTime) : 1;
            coroutine.WakeFrame = _frame + Math.Max(1, frames);
            _coroutines.Add(coroutine);
        }

        private static List<MonoBehaviour> Live()
        {
            return Behaviours.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList();
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            behaviour.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.Invoke(behaviour, null);
        }

        private static void Kill(GameObject gameObject)
        {
            foreach (var child in gameObject.transform.Cast<Transform>().ToList())
            {
                Kill(child.gameObject);
            }
            gameObject.transform.SetParent(null);
            // No OnDisable or OnDestroy is called, as Unity would call them.
            Objects.Remove(gameObject);
            Behaviours.RemoveAll(b => b.gameObject == gameObject);
            _coroutines.RemoveAll(c => c.Owner.gameObject == gameObject);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public class WaitForFixedUpdate
    {
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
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

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1 };

        /// <summary>
        /// Unity's order: z, then x, then y, in degrees.
        /// </summary>
        public static Quaternion Euler(Vector3 euler)
        {
            var radians = MathF.PI / 180f;
            return From(System.Numerics.Quaternion.CreateFromYawPitchRoll(euler.y * radians, euler.x * radians, euler.z * radians));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return From(System.Numerics.Quaternion.Lerp(a.ToNumerics(), b.ToNumerics(), Math.Clamp(t, 0f, 1f)));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return From(a.ToNumerics() * b.ToNumerics());
        }

        private System.Numerics.Quaternion ToNumerics()
        {
            return new System.Numerics.Quaternion(x, y, z, w);
        }

        private static Quaternion From(System.Numerics.Quaternion q)
        {
            return new Quaternion { x = q.X, y = q.Y, z = q.Z, w = q.W };
        }
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }

        public static float Floor(float f)
        {
            return MathF.Floor(f);
        }
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return _random.Next(minInclusive, maxExclusive);
        }
    }

    public class AnimationCurve
    {
        private float _timeStart, _valueStart, _timeEnd, _valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { _timeStart = timeStart, _valueStart = valueStart, _timeEnd = timeEnd, _valueEnd = valueEnd };
        }

        public float Evaluate(float time)
        {
            return Mathf.Lerp(_valueStart, _valueEnd, (time - _timeStart) / (_timeEnd - _timeStart));
        }
    }

    public class ScriptableObject : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    /// <summary>
    /// Makes no sound.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public AudioClip clip;

        public void Play()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    /// <summary>
    /// Ints kept in a plain file of key=value lines (playerprefs.txt in the working folder unless
    /// Path says otherwise); no file is a fresh install.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string _path = "playerprefs.txt";
        private static Dictionary<string, int> _values;

        public static string Path
        {
            get => _path;
            set
            {
                // Path does not exist in Unity's PlayerPrefs; setting it drops the cached values
                // so the next read loads the new file.
                _path = value;
                _values = null;
            }
        }

        private static Dictionary<string, int> Values => _values ??= File.Exists(_path)
            ? File.ReadAllLines(_path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // The file is rewritten on every SetInt, whereas Unity keeps changes in memory until
            // PlayerPrefs.Save or quitting.
            File.WriteAllLines(_path, _values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            // Nothing is opened; the address is only printed.
            Console.WriteLine("Opening " + url);
        }
    }

    public enum AndroidActivityIndicatorStyle
    {
        Small,
    }

    /// <summary>
    /// There is no activity indicator to show.
    /// </summary>
    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style)
        {
        }

        public static void StartActivityIndicator()
        {
        }

        public static void StopActivityIndicator()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// The start registers one builder a build index; LoadScene loads at the next frame.
    /// </summary>
    public static class SceneManager
    {
        public static readonly Dictionary<int, Action> Builders = new Dictionary<int, Action>();
        internal static int? Pending;

        public static void LoadScene(int sceneBuildIndex)
        {
            Pending = sceneBuildIndex;
        }
    }
}

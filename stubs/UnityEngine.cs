// Stand-in for the Unity engine, not the engine: only the members the scripts in src/ call, so
// that they build and run outside Unity. Positions are plain world values (a parent does not move
// its children), and Destroy takes effect at once rather than at the end of the frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public enum Space
    {
        World,
        Self
    }

    public class Object
    {
        private bool destroyed;

        // A destroyed object, or a component of one, compares equal to null, as in Unity.
        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed || (o is Component c && c.gameObject.destroyed);
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Unlike Unity, no OnDestroy message is sent here, and a destroyed component stays in its
        /// object's list, so GetComponent can still return it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            obj.destroyed = true;
            if (obj is GameObject g)
            {
                GameObject.scene.Remove(g);
                foreach (Transform child in g.transform.children.ToArray())
                {
                    Destroy(child.gameObject);
                }
                g.transform.parent = null;
            }
        }

        /// <summary>
        /// Clones a GameObject with its components and children, under the given parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.transform.position = original.transform.position;
            copy.transform.eulerAngles = original.transform.eulerAngles;
            copy.transform.parent = parent;
            foreach (Component c in original.components.Where(c => c != original.transform))
            {
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Transform child in original.transform.children)
            {
                Instantiate(child.gameObject, copy.transform);
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public string name;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            scene.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            Transform parent = transform.parent;
            return found != null || parent == null ? found : parent.gameObject.GetComponentInParent<T>();
        }

        internal IEnumerable<T> InChildren<T>()
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.InChildren<T>()));
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        /// <summary>
        /// Inactive objects are included here, while Unity finds only active ones; a tag that is
        /// not defined gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return scene.Where(g => g.tag == tag).ToArray();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.InChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.InChildren<T>().ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position;
        public Vector3 eulerAngles;
        /// <summary>
        /// Always world up here, whatever the rotation, unlike Unity, where it turns with the
        /// object.
        /// </summary>
        public Vector3 up => Vector3.up;
        public int childCount => children.Count;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Transform Find(string name)
        {
            return children.FirstOrDefault(c => c.gameObject.name == name);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public int GetSiblingIndex()
        {
            // A root object gives 0 here, while Unity gives its index among the scene's root
            // objects.
            return parent == null ? 0 : parent.children.IndexOf(this);
        }

        public void Translate(Vector3 translation)
        {
            position = position + translation;
        }

        /// <summary>
        /// relativeTo is ignored here and the angles are simply added, whereas Unity rotates about
        /// local or world axes as asked.
        /// </summary>
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
        {
            eulerAngles = eulerAngles + new Vector3(xAngle, yAngle, zAngle);
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator -(Vector3 a)
        {
            return new Vector3(-a.x, -a.y, -a.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public static Color red => new Color { r = 1, a = 1 };
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, unlike Unity's read-only Screen.width and Screen.height, so the scene and
        /// the tests can pick a size.
        /// </summary>
        public static int width = 1129;
        public static int height = 635;
    }

    /// <summary>
    /// The input device: the example or a test moves the mouse and holds buttons for one frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static readonly HashSet<string> buttonsDown = new HashSet<string>();

        public static bool GetButtonDown(string buttonName)
        {
            return buttonsDown.Contains(buttonName);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // Writes to standard output, where the tests capture it, rather than to Unity's
            // console.
            Console.WriteLine(message);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Collider : Behaviour
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 size;
    }

    public class ParticleSystem : Component
    {
        private bool loop = true;
        private float rateOverTime = 10;
        private float radius = 1;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule { system = this };
        public EmissionModule emission => new EmissionModule { system = this };
        public ShapeModule shape => new ShapeModule { system = this };

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // The modules are views: writing to a copy writes to its system, as in Unity.
        public struct MainModule
        {
            internal ParticleSystem system;
            public bool loop { get { return system.loop; } set { system.loop = value; } }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public float rateOverTime { get { return system.rateOverTime; } set { system.rateOverTime = value; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem system;
            public float radius { get { return system.radius; } set { system.radius = value; } }
        }
    }

    /// <summary>
    /// The engine's own part: runs frames, delivers trigger messages and loads serialized fields.
    /// The scene is one static list of live objects; Reset empties it.
    /// </summary>
    public static class Engine
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly HashSet<Component> started = new HashSet<Component>();

        public static void Reset()
        {
            GameObject.scene.Clear();
            started.Clear();
            Input.buttonsDown.Clear();
        }

        /// <summary>
        /// Calls Start once on every behaviour not yet started, then Update on every live one.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            MonoBehaviour[] behaviours = GameObject.scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();
            // Start is sent here whether or not the behaviour is enabled, and Update checks only
            // enabled, not whether the GameObject is active; Unity skips both for disabled
            // behaviours and inactive objects, and Awake is never sent here.
            foreach (MonoBehaviour b in behaviours.Where(b => started.Add(b)))
            {
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b != null && b.enabled)
                {
                    Send(b, "Update");
                }
            }
            Input.buttonsDown.Clear();
        }

        public static void SendTrigger(GameObject target, string message, Collider other)
        {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>())
            {
                Send(b, message, other);
            }
        }

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, AnyInstance).SetValue(target, value);
        }

        private static void Send(Component target, string message, params object[] args)
        {
            target.GetType().GetMethod(message, AnyInstance)?.Invoke(target, args);
        }
    }
}

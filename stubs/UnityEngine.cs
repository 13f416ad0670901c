// Stand-in for the Unity engine, not the engine: a headless scene of game objects and components and
// the frame loop that Unity runs for them (MonoBehaviour.RunFrame). No rendering, physics, input or assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        internal virtual bool Alive => !destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => a?.Alive == true ? ReferenceEquals(a, b) : b?.Alive != true;

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            // Here the object compares equal to null at once; Unity delays destruction until after
            // the current Update loop, and until then the object does not equal null.
            obj.destroyed = true;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(copies, null);
            Transform root = original.transform;
            Quaternion turn = rotation * new Quaternion(-root.rotation.x, -root.rotation.y, -root.rotation.z, root.rotation.w);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                // Public and [SerializeField] fields are copied; references inside the original point at their copies.
                for (Type type = pair.Key.GetType(); pair.Key is Component && type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            object value = field.GetValue(pair.Key);
                            field.SetValue(pair.Value, value is Object inner && copies.TryGetValue(inner, out Object innerCopy) ? innerCopy : value);
                        }
                    }
                }
                if (pair.Value is Transform placed)
                {
                    Transform source = (Transform)pair.Key;
                    placed.position = position + turn * (source.position - root.position);
                    placed.rotation = turn * source.rotation;
                }
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> scene = new List<GameObject>();

        public string name;
        public string tag = "Untagged";
        // Stand-in only: a prefab and its children are not in the scene, as a prefab asset is not.
        public bool isPrefab;
        public readonly Transform transform;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            scene.Add(this);
        }

        internal override bool Alive => !destroyed && (transform.parent is null || transform.parent.gameObject.Alive);

        internal bool InScene => !destroyed && (transform.parent is null ? !isPrefab : transform.parent.gameObject.InScene);

        internal IEnumerable<MonoBehaviour> Behaviours => components.OfType<MonoBehaviour>();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();

        /// <summary>
        /// A tag that was never defined gives an empty array here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => scene.Where(found => found.InScene && found.tag == tag).ToArray();

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        internal GameObject Copy(Dictionary<Object, Object> copies, Transform parent)
        {
            // The copy keeps the original's name, where Unity appends (Clone) to the name of an
            // instantiated object's root.
            GameObject copy = new GameObject(name) { tag = tag };
            copy.transform.parent = parent;
            copies[this] = copy;
            copies[transform] = copy.transform;
            foreach (Component component in components)
            {
                // A new instance, so field initialisers and private fields start fresh.
                Component made = (Component)Activator.CreateInstance(component.GetType());
                made.gameObject = copy;
                copy.components.Add(made);
                copies[component] = made;
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copies, copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        internal override bool Alive => !destroyed && gameObject.Alive;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position = position + (relativeTo == Space.World ? translation : rotation * translation);
        }
    }

    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float due)> routines = new List<(MonoBehaviour, IEnumerator, float)>();
        static readonly List<(MonoBehaviour owner, string method, float due, float rate)> timers = new List<(MonoBehaviour, string, float, float)>();
        static float clock;
        bool awoken;
        bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Resume(this, routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            timers.Add((this, methodName, clock + time, repeatRate));
        }

        static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // A yield of anything but WaitForSeconds, null included, falls due at the current
                // clock, so a coroutine started during Update resumes later in that same frame;
                // Unity waits for the next frame.
                routines.Add((owner, routine, clock + (routine.Current is WaitForSeconds wait ? wait.seconds : 0f)));
            }
        }

        // Stand-in only: one frame of the engine's loop, in the order Unity keeps.
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            clock += deltaTime;
            GameObject.scene.RemoveAll(gone => !gone.Alive);
            List<MonoBehaviour> live = GameObject.scene.Where(found => found.InScene).SelectMany(found => found.Behaviours).ToList();
            // Awake waits for the next frame here; for an active object Unity sends it as the
            // object is instantiated or the component added, before Instantiate or AddComponent
            // returns.
            foreach (MonoBehaviour behaviour in live.Where(behaviour => !behaviour.awoken))
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            foreach (MonoBehaviour behaviour in live.Where(behaviour => behaviour.Alive && !behaviour.started))
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (MonoBehaviour behaviour in live.Where(behaviour => behaviour.Alive))
            {
                behaviour.Send("Update");
            }
            var due = routines.FindAll(routine => routine.due <= clock);
            routines.RemoveAll(routine => routine.due <= clock);
            foreach (var routine in due.Where(routine => routine.owner.Alive))
            {
                Resume(routine.owner, routine.routine);
            }
            timers.RemoveAll(timer => !timer.owner.Alive);
            for (int i = 0; i < timers.Count; i++)
            {
                var timer = timers[i];
                if (timer.due <= clock)
                {
                    timers[i] = (timer.owner, timer.method, timer.due + timer.rate, timer.rate);
                    timer.owner.Send(timer.method);
                }
            }
        }

        // Stand-in only: unloads the scene, its coroutines and timers.
        public static void ClearScene()
        {
            GameObject.scene.Clear();
            routines.Clear();
            timers.Clear();
            clock = 0f;
        }

        void Send(string message)
        {
            if (!messages.TryGetValue((GetType(), message), out MethodInfo method))
            {
                for (Type type = GetType(); method == null && type != null; type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                }
                messages[(GetType(), message)] = method;
            }
            method?.Invoke(this, null);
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

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : new Vector3(0f, 0f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    }

    // Unity's conventions: y up, degrees, Euler angles applied z, then x, then y.
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public Vector3 eulerAngles => new Vector3(
            Degrees(MathF.Asin(Math.Clamp(2f * (w * x - y * z), -1f, 1f))),
            Degrees(MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y))),
            Degrees(MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z))));

        public static Quaternion Euler(float x, float y, float z) => Turn(y, 0f, 1f, 0f) * Turn(x, 1f, 0f, 0f) * Turn(z, 0f, 0f, 1f);

        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            return Euler(Degrees(MathF.Asin(-f.y)), Degrees(MathF.Atan2(f.x, f.z)), 0f);
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0f ? -t : t;
            Quaternion q = new Quaternion(a.x * (1f - t) + b.x * s, a.y * (1f - t) + b.y * s, a.z * (1f - t) + b.z * s, a.w * (1f - t) + b.w * s);
            float length = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
        }

        static Quaternion Turn(float degrees, float ax, float ay, float az)
        {
            float half = degrees * MathF.PI / 360f;
            return new Quaternion(ax * MathF.Sin(half), ay * MathF.Sin(half), az * MathF.Sin(half), MathF.Cos(half));
        }

        static float Degrees(float radians) => (radians * 180f / MathF.PI % 360f + 360f) % 360f;
    }

    public enum Space
    {
        World,
        Self
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// A plain field that stays null unless set; Unity's Camera.main finds the enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main;
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public float fillAmount = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left,
            Right
        }

        public InputButton button;
    }
}

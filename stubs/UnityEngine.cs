// Stand-in for the Unity engine (UnityEngine): objects, components, their lifecycle and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// No implicit bool conversion is defined here, so if (obj) does not compile as it does in
    /// Unity.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        // Destroy takes effect at the end of the frame, DestroyImmediate at once.
        public static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) Engine.doomed.Add(obj); }
        public static void DestroyImmediate(Object obj) { if (!ReferenceEquals(obj, null)) Engine.Kill(obj); }

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating calls no OnDisable here, unlike Unity; only becoming active in the
        /// hierarchy calls back.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy && Engine.awake) Engine.Activated(transform);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(r.type.IsInstanceOfType)) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b && Engine.awake && activeInHierarchy) Engine.Wake(b);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Inactive objects and their children are passed over, as in Unity.
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found)
        {
            if (!t.gameObject.activeInHierarchy) return;
            found.AddRange(t.gameObject.components.OfType<T>());
            foreach (Transform child in t.children) Collect(child, found);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled calls neither OnEnable nor OnDisable here, unlike Unity; the frame loop
        /// only reads the flag.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        // Runs to the first yield now, then one step a frame after Update.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Whatever the routine yields is ignored, so each later step comes one frame on rather
            // than after a yielded wait as in Unity. An inactive object is not refused here
            // either, whereas Unity logs an error and starts nothing.
            var c = new Coroutine { owner = this, routine = routine };
            if (routine.MoveNext()) Engine.coroutines.Add(c);
            return c;
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Unity also lets parent be assigned directly; here only SetParent changes it.
        /// </summary>
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 right => rotation * Vector3.right;
        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        // The world position, rotation and scale stay as they were, as Unity's default does.
        public void SetParent(Transform newParent)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = pos;
            rotation = rot;
            localScale = newParent == null ? scale : Vector3.Scale(scale, Vector3.Reciprocal(newParent.lossyScale));
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            point = localRotation * Vector3.Scale(point, localScale) + localPosition;
            return parent == null ? point : parent.TransformPoint(point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parent != null) point = parent.InverseTransformPoint(point);
            return Vector3.Scale(Quaternion.Inverse(localRotation) * (point - localPosition), Vector3.Reciprocal(localScale));
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Vector3 origin = TransformPoint(Vector3.zero);
                return new Matrix4x4(TransformPoint(Vector3.right) - origin, TransformPoint(Vector3.up) - origin,
                    TransformPoint(Vector3.forward) - origin, origin);
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) => rotation = Quaternion.LookRotation(target.position - position, Vector3.up);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static void Quit() => Engine.quit = true;

        public static string persistentDataPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "HelmetFitting");
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static bool leftButton;
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        // What the host set for one frame is gone after it.
        internal static void Clear()
        {
            leftButton = false;
            axes.Clear();
        }

        /// <summary>
        /// Only button 0 is reported; buttons 1 and 2, which Unity supports, always read false
        /// here.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && leftButton;
        /// <summary>
        /// An axis the host did not set reads 0 here, where Unity throws for an axis not set up in
        /// its input settings.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = new JsonSerializerOptions { IncludeFields = true };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        /// <summary>
        /// System.Text.Json also writes and reads public properties, which Unity's JsonUtility
        /// leaves out.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) => JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, plain);
    }

    // The host's side of the engine: the player builds the scenes and runs the frames through it.
    internal static class Engine
    {
        internal const float frameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour behaviour, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string activeScene, pendingScene;
        internal static bool awake, quit, fresh;
        static int frame;

        internal static void Reset()
        {
            objects.Clear();
            frame = 0;
            quit = false;
            Input.Clear();
            pendingScene = null;
        }

        // Unloads every object, builds the named scene with its fields wired, then wakes it.
        internal static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not in the build.");
                return;
            }
            foreach (GameObject g in objects.ToList()) Kill(g);
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            awake = false;
            fresh = true;
            activeScene = name;
            build();
            awake = true;
            foreach (GameObject g in objects.ToList())
                if (g.transform.parent == null && g.activeInHierarchy) Activated(g.transform);
        }

        internal static void Frame()
        {
            fresh = false;
            Time.time = frame++ * frameTime;
            // Each frame is a fixed 0.02 s step, so the fourth Frame call reads a time of 0.06.
            // Unity's deltaTime follows the real frame rate.
            Time.deltaTime = frameTime;
            foreach (MonoBehaviour b in Behaviours())
                if (!b.started && Runs(b)) { b.started = true; Call(b, "Start"); }
            foreach (var i in invokes.ToList())
                if (i.due <= Time.time + frameTime / 2)
                {
                    invokes.Remove(i);
                    if (i.behaviour != null) Call(i.behaviour, i.method);
                }
            foreach (MonoBehaviour b in Behaviours()) if (b.started && Runs(b)) Call(b, "Update");
            // Disabling the owner ends its coroutine here for good. Unity stops coroutines when
            // the object is deactivated or destroyed, but keeps them running through enabled =
            // false.
            foreach (Coroutine c in coroutines.ToList())
                if (!Runs(c.owner) || !Guard(c.owner, () => c.routine.MoveNext())) coroutines.Remove(c);
            foreach (MonoBehaviour b in Behaviours()) if (b.started && Runs(b)) Call(b, "LateUpdate");
            foreach (Object o in doomed.ToList()) Kill(o);
            doomed.Clear();
            Input.Clear();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        static List<MonoBehaviour> Behaviours() => objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        static bool Runs(MonoBehaviour b) => b != null && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Wake(MonoBehaviour b)
        {
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled) Call(b, "OnEnable");
        }

        // An object became active in the hierarchy: Awake where it never ran, else OnEnable.
        internal static void Activated(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (!b.awoken) Wake(b);
                else if (b.enabled) Call(b, "OnEnable");
            }
            foreach (Transform child in t.children.ToList()) Activated(child);
        }

        internal static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToList()) Kill(child.gameObject);
                foreach (Component c in g.components.ToList()) Kill(c);
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                // No OnDisable runs before OnDestroy here, as it would in Unity for an enabled,
                // active behaviour.
                if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (m != null) Guard(b, () => m.Invoke(b, null));
        }

        // As in Unity, an exception in one script is logged and the frame goes on.
        static bool Guard(MonoBehaviour b, Func<object> step)
        {
            try
            {
                return step() is bool more && more;
            }
            catch (Exception e)
            {
                LogException(e is TargetInvocationException t ? t.InnerException : e);
                return false;
            }
        }

        /// <summary>
        /// Only the type name and message are logged, without the stack trace Unity's console
        /// shows.
        /// </summary>
        internal static void LogException(Exception e) => Debug.LogError(e.GetType().Name + ": " + e.Message);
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
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        // The scene is built anew at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}

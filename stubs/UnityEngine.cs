// Stand-in for the Unity engine (UnityEngine): objects, components, the frame loop and the engine
// services that the game's scripts call. No renderer and no physics simulation: the example and the
// tests deliver the engine's own messages (contacts, visibility) and drive the frames through EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Copies the object with its children and components; fields that point into the original's
        // hierarchy point into the copy. The copy is a root object and wakes at once when active.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = original.Copy(map);
            copy.name = original.name + "(Clone)";
            copy.transform.parentTransform = null;
            foreach (Component component in map.Values.OfType<Component>().ToList())
                component.Relink(map);
            // Only the position argument is used and rotation is ignored, whereas Unity's
            // Instantiate also gives the copy that rotation.
            copy.transform.position = position;
            if (copy.activeSelf)
                copy.Wake();
            return copy;
        }

        /// <summary>
        /// Here removal is immediate, works only on a GameObject because any other Object fails the
        /// cast, and sends no OnDisable or OnDestroy; Unity's Destroy also takes components and
        /// destroys after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var gameObject = (GameObject)obj;
            gameObject.transform.parent?.children.Remove(gameObject.transform);
            foreach (GameObject part in gameObject.Tree())
                EngineLoop.objects.Remove(part);
        }
    }

    public class GameObject : Object
    {
        List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        // A UI object is made with typeof(RectTransform), which takes the place of its Transform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Only RectTransform is looked for among the given types and the rest are ignored;
            // Unity's constructor adds a component of every listed type.
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            EngineLoop.objects.Add(this);
        }

        Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// This stub also searches inactive children, whereas Unity's GetComponentInChildren skips
        /// inactive GameObjects by default.
        /// </summary>
        public T GetComponentInChildren<T>() => Tree().SelectMany(part => part.components.OfType<T>()).FirstOrDefault();
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public IEnumerable<Component> Components => components;

        internal IEnumerable<GameObject> Tree() =>
            new[] { this }.Concat(transform.children.ToList().SelectMany(child => child.gameObject.Tree()));

        /// <summary>
        /// Deactivating sends no message here; Unity sends OnDisable to the scripts that become
        /// inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy)
                Wake();
        }

        // Awake once, when first active in the hierarchy; OnEnable each time it becomes active.
        internal void Wake()
        {
            if (!EngineLoop.loaded)
                return;
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList())
            {
                if (!script.awake)
                {
                    script.awake = true;
                    script.Message("Awake");
                }
                script.Message("OnEnable");
            }
            foreach (Transform child in transform.children.ToList())
                if (child.gameObject.active)
                    child.gameObject.Wake();
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList())
                script.Message(methodName, value);
        }

        internal GameObject Copy(Dictionary<object, object> map)
        {
            var copy = (GameObject)MemberwiseClone();
            map[this] = copy;
            copy.components = components.Select(component => component.CopyTo(copy, map)).ToList();
            copy.transform = (Transform)map[transform];
            copy.transform.children = transform.children.Select(child => child.gameObject.Copy(map).transform).ToList();
            EngineLoop.objects.Add(copy);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        internal Component CopyTo(GameObject owner, Dictionary<object, object> map)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            if (copy is MonoBehaviour script)
                script.awake = script.started = false;
            map[this] = copy;
            return copy;
        }

        // Points the copy's fields (and arrays) that hold parts of the original at the copy's parts.
        internal void Relink(Dictionary<object, object> map)
        {
            for (Type type = GetType(); type != typeof(Component); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(this);
                    if (value != null && map.TryGetValue(value, out object copy))
                        field.SetValue(this, copy);
                    else if (value is Object[] array)
                    {
                        var copies = (Object[])array.Clone();
                        for (int i = 0; i < copies.Length; i++)
                            if (copies[i] != null && map.TryGetValue(copies[i], out copy))
                                copies[i] = (Object)copy;
                        field.SetValue(this, copies);
                    }
                }
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 eulerAngles;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;

        public Vector3 position
        {
            // Parents' rotation and scale are ignored, so the world position is just the sum of
            // the local positions; Unity applies them.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
                position = world;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        // Calls a script's message by name, private ones too, as the engine does.
        internal object Message(string methodName, object value = null)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
                return null;
            object[] args = method.GetParameters().Length == 0 ? null : new[] { value };
            return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        public void Invoke(string methodName, float time) => EngineLoop.invokes.Add((this, methodName, Time.time + time));
        public bool IsInvoking(string methodName) => EngineLoop.invokes.Any(call => call.owner == this && call.method == methodName);
        public void CancelInvoke(string methodName) => EngineLoop.invokes.RemoveAll(call => call.owner == this && call.method == methodName);
        public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Message(methodName));
        public void StartCoroutine(IEnumerator routine) => EngineLoop.Step(this, routine);
    }

    // The player loop: the example and the tests wake the scene with Load and run it frame by frame.
    public static class EngineLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static List<(MonoBehaviour owner, IEnumerator routine, int frame, float until)> routines = new List<(MonoBehaviour, IEnumerator, int, float)>();
        static List<Action> later = new List<Action>();
        internal static bool loaded;
        static int frame;

        public static IEnumerable<GameObject> Objects => objects;
        public static bool HasQuit { get; internal set; }

        // Wakes every active object of the scene: all Awakes before the first Start.
        public static void Load()
        {
            loaded = true;
            foreach (GameObject root in objects.Where(o => o.transform.parent == null && o.activeSelf).ToList())
                root.Wake();
        }

        // One frame with a fixed time step; a tap is a press on the screen that lasts this frame.
        public static void Frame(bool tap = false)
        {
            frame++;
            Time.time += Time.deltaTime;
            Input.tapped = tap;
            List<Action> answers = later;
            later = new List<Action>();
            answers.ForEach(answer => answer());
            foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
                foreach (MonoBehaviour script in Scripts())
                    if (script.gameObject.activeInHierarchy && objects.Contains(script.gameObject))
                    {
                        if (!script.started)
                        {
                            script.started = true;
                            script.Message("Start");
                        }
                        script.Message(message);
                    }
            Input.tapped = false;
            foreach (var call in invokes.Where(call => call.due <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (objects.Contains(call.owner.gameObject))
                    call.owner.Message(call.method);
            }
            foreach (var step in routines.ToList())
                if (step.frame < frame && step.until <= Time.time)
                {
                    routines.Remove(step);
                    if (objects.Contains(step.owner.gameObject))
                        Step(step.owner, step.routine);
                }
        }

        static List<MonoBehaviour> Scripts() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components.OfType<MonoBehaviour>()).ToList();

        internal static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add((owner, routine, frame, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0)));
        }

        internal static void Later(Action answer) => later.Add(answer);

        // What a fresh start of the player has: no objects, time zero, empty prefs and services.
        public static void Reset()
        {
            objects.Clear();
            invokes.Clear();
            routines.Clear();
            later.Clear();
            loaded = HasQuit = false;
            frame = 0;
            Time.time = 0;
            Application.platform = RuntimePlatform.LinuxPlayer;
            Screen.SetResolution(0, 0, false);
            PlayerPrefs.DeleteAll();
            TouchScreenKeyboard.Opened = null;
            Advertisements.Advertisement.initialized = false;
            Purchasing.UnityPurchasing.Paid = false;
            PlayFab.PlayFabClientAPI.Reset();
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// Fixed at 0.02 every frame, whereas Unity's deltaTime is the measured length of the last
        /// frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Input
    {
        internal static bool tapped;
        public static bool GetMouseButtonDown(int button) => tapped && button == 0;
        public static int touchCount => tapped ? 1 : 0;
        /// <summary>
        /// The index is ignored and the phase is always Began; Unity returns the touch at that
        /// index.
        /// </summary>
        public static Touch GetTouch(int index) => new Touch { phase = TouchPhase.Began };
    }

    public struct Touch
    {
        public TouchPhase phase;
    }

    public enum TouchPhase { Began }

    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Prints the address instead of opening it, as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("open " + url);

        /// <summary>
        /// Unity closes the player here; this stub only prints and sets HasQuit.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("quit");
            EngineLoop.HasQuit = true;
        }
    }

    public static class Screen
    {
        public static int width, height;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount, antiAliasing, maxQueuedFrames;
        public static bool realtimeReflectionProbes;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key) => values.TryGetValue(key, out object value) ? (int)value : 0;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key) => values.TryGetValue(key, out object value) ? (string)value : "";
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static float value => (float)random.NextDouble();
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Bounds
    {
        public Vector3 center;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool simulated = true;
        public bool isKinematic;
        public float rotation;
        public void MoveRotation(float angle) => rotation = angle;
        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime;
    }

    public class Collider2D : Component
    {
        public Bounds bounds => new Bounds { center = transform.position };
    }

    public class Camera : Component { }

    public class Animation : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called; in Unity it turns false once the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool mute;
        public void Play() => PlayOneShot(clip);

        public void PlayOneShot(AudioClip clip)
        {
            if (!mute)
                Console.WriteLine("sound " + clip?.name);
        }
    }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        public string text;
        public bool active, done;

        public static bool isSupported => Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;

        // The keyboard on screen, which the example types into and closes.
        public static TouchScreenKeyboard Opened { get; internal set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure) =>
            Opened = new TouchScreenKeyboard { text = text, active = true };
    }

    public class HideInInspector : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}

// Stand-in for UnityEngine (not Unity itself): the objects, components and small engine types that
// the game's scripts call, plain but working. Host.cs beside it runs them frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public override string ToString() => name;

        public static GameObject Instantiate(GameObject original) => Host.Clone(original);

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Unity places the copy before its Awake runs. Here Clone has already run Awake at the
            // template's position, and the copy is moved afterwards.
            var copy = Host.Clone(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(GameObject obj) => Host.Destroy(obj);

        public static T FindObjectOfType<T>() where T : Component => Host.Live<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Component => Host.Live<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        public string tag = "Untagged";
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name = "GameObject", params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            foreach (var type in types.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
            Host.world.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool active
        {
            get => activeSelf;
            set => SetActive(value);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value && Host.world.Contains(this))
            {
                Host.Wake(this);
            }
        }

        /// <summary>
        /// Unity runs Awake at once on a script added to an active object. Here Awake waits until
        /// Host.Wake reaches the object, on a scene load, SetActive(true) or Clone.
        /// </summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Looks at this object and then every descendant; at inactive ones only when includeInactive is set.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var found = includeInactive || activeInHierarchy ? GetComponent<T>() : default;
            for (int i = 0; found == null && i < transform.children.Count; i++)
            {
                found = transform.children[i].gameObject.GetComponentInChildren<T>(includeInactive);
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            var found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.gameObject.GetComponentInParent<T>();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public bool CompareTag(string tag) => gameObject.tag == tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs the named IEnumerator method of this script up to its first yield, then once a frame.</summary>
        public void StartCoroutine(string methodName)
        {
            var method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Host.Resume(new Host.Routine { owner = this, body = (IEnumerator)method.Invoke(this, null) });
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>Keeps the local position, so a child set under a parent moves with it.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                // Unity's parent setter keeps the world position instead and changes the local
                // one.
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            // Only positions add up here. Unlike in Unity, a parent's rotation and scale do not
            // move or mirror its children: a child at local (1, 0) stays at parent + (1, 0) even
            // when the parent's localScale.x is -1, where Unity would put it at parent - (1, 0).
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }
    }

    /// <summary>A UI rect centred on its parent's; under an overlay Canvas its position is in screen pixels.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = value;
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            var c = position;
            float w = sizeDelta.x / 2, h = sizeDelta.y / 2;
            corners[0] = c + new Vector3(-w, -h);
            corners[1] = c + new Vector3(-w, h);
            corners[2] = c + new Vector3(w, h);
            corners[3] = c + new Vector3(w, -h);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public RigidbodyConstraints2D constraints;
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionY = 2
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
    }

    public class PolygonCollider2D : Collider2D
    {
    }

    public class SpriteRenderer : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public Sprite sprite;
    }

    public class Sprite : Object
    {
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetInteger(string name, int value) => parameters[name] = value;

        public void SetBool(string name, bool value) => parameters[name] = value;
    }

    public class AudioClip : Object
    {
    }

    /// <summary>The audio device is a line on the console for each clip played.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => Console.WriteLine($"[sound] {clip?.name} (music)");

        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"[sound] {clip?.name}");
    }

    /// <summary>An orthographic camera that maps the world onto Screen.width × Screen.height pixels.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var centre = transform.position;
            // The mapping is always orthographic and unrotated, whatever orthographic holds. With
            // a size of 5, one unit is 1080 / 10 = 108 pixels, so a point 1 unit right of the
            // camera maps to x 960 + 108 = 1068.
            float pixels = Screen.height / (2 * orthographicSize);
            return new Vector3((position.x - centre.x) * pixels + Screen.width / 2f, (position.y - centre.y) * pixels + Screen.height / 2f, position.z - centre.z);
        }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1920 × 1080, where Unity reports the real window size.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public enum KeyCode
    {
        None, Space, Escape, A, D, E, F, Q, S, W, X, Z, UpArrow, DownArrow, LeftArrow, RightArrow
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.down.Contains(key);

        /// <summary>
        /// Unlike in Unity, GetAxis has no smoothing and returns the raw -1, 0 or 1.
        /// </summary>
        public static float GetAxis(string axisName) => GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName)
        {
            // Any name other than Horizontal reads the vertical keys, whereas Unity throws for an
            // axis that is not set up.
            return axisName == "Horizontal" ? Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A) : Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
        }

        private static float Axis(KeyCode plus, KeyCode plus2, KeyCode minus, KeyCode minus2)
        {
            return (Host.held.Contains(plus) || Host.held.Contains(plus2) ? 1 : 0) - (Host.held.Contains(minus) || Host.held.Contains(minus2) ? 1 : 0);
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; } = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[log] {message}");

        public static void LogWarning(object message) => Console.WriteLine($"[warning] {message}");

        public static void LogError(object message) => Console.WriteLine($"[error] {message}");
    }

    public static class Application
    {
        public static void Quit() => Host.quit = true;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class SerializeField : Attribute
    {
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);

        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public static Quaternion identity => new Quaternion { w = 1 };

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * Math.PI / 360;
            float s = (float)Math.Sin(half);
            return new Quaternion { x = axis.x * s, y = axis.y * s, z = axis.z * s, w = (float)Math.Cos(half) };
        }

        public override string ToString() => $"({x:F5}, {y:F5}, {z:F5}, {w:F5})";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}

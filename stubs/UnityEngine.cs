// Stand-in for the Unity engine's core (UnityEngine), which can't be had here: the objects,
// components, transforms, maths, time, resources, physics, canvases and audio that src/ uses, plus
// a frame driver and reset of the stand-in's own (Engine) for the example and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None, HideAndDontSave }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public enum KeyCode
    {
        None, Tab, Return, Space, BackQuote,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    }

    public class Object
    {
        internal bool destroyed;
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        // Unity's fake null: a destroyed object equals null, while "is null" stays false.
        private static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();

        // Copies the whole hierarchy; fields of the copies that referred into the original
        // hierarchy are pointed at their copies.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Copy(original, map);
            foreach (Object o in map.Values) Remap(o, map);
            copy.transform.SetParent(parent, false);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = (GameObject)original.MemberwiseClone();
            copy.components = new List<Component>();
            GameObject.all.Add(copy);
            map[original] = copy;
            foreach (Component c in original.components)
            {
                // The clones get no Awake call here, and every field is copied as is, private ones
                // included. Unity runs Awake on the components of an active instance and copies
                // only serialized fields.
                var cc = (Component)c.MemberwiseClone();
                if (cc is Transform t) t.children = new List<Transform>();
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, map);
                ((Transform)map[original.transform]).children.Add((Transform)map[child]);
            }
            return copy;
        }

        private static void Remap(Object o, Dictionary<Object, Object> map)
        {
            for (Type type = o.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(o);
                    if (value is Object v && map.TryGetValue(v, out Object copy))
                    {
                        f.SetValue(o, copy);
                    }
                    else if (value is Object[] array)
                    {
                        var copies = (Object[])array.Clone();
                        for (int i = 0; i < copies.Length; i++)
                        {
                            if (copies[i] is not null && map.TryGetValue(copies[i], out Object c)) copies[i] = c;
                        }
                        f.SetValue(o, copies);
                    }
                }
            }
        }

        public static void DestroyImmediate(Object o)
        {
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform) DestroyImmediate(child.gameObject);
                g.transform.parent?.children.Remove(g.transform);
                // Neither OnDisable nor OnDestroy is called on the destroyed components in this
                // stub, unlike Unity.
                g.components.ForEach(c => c.destroyed = true);
                GameObject.all.Remove(g);
            }
            else if (o is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object o) { } // the stand-in loads no other scenes
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new();
        internal List<Component> components = new();
        private bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            all.Add(this);
            transform = (Transform)Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type));
            // Awake runs here even on an inactive object, and OnEnable never runs; Unity defers
            // Awake until the object is first active.
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, null);
            return c;
        }

        private Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            T found = GetComponent<T>();
            foreach (Transform child in transform)
            {
                if (found == null) found = child.gameObject.GetComponentInChildren<T>(includeInactive);
            }
            return found;
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too; Unity's GetComponentInParent with no
            // includeInactive argument returns only components on active objects.
            for (Transform t = transform; t is not null; t = t.parent)
            {
                if (t.gameObject.TryGetComponent(out T found)) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // The first step runs at once, as in Unity; the rest run after each frame's Updates.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            if (c.Step()) Engine.coroutines.Add(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine) => Engine.coroutines.Remove(routine);
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal float wakeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Step()
        {
            if (!routine.MoveNext()) return false;
            // Anything yielded other than WaitForSeconds resumes on the next frame here, including
            // a Coroutine; in Unity, yielding a Coroutine waits until it finishes.
            wakeAt = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // The stand-in has no rotation or scale: forward is always +z.
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get => parent is null ? localPosition : parent.position + localPosition;
            set => localPosition = parent is null ? value : value - parent.position;
        }

        public Vector3 forward => new(0f, 0f, 1f);
        public Vector3 InverseTransformPoint(Vector3 point) => point - position;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    // The anchored position is the local position; anchors are kept but not laid out.
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin, anchorMax, sizeDelta;
        public Vector2 pivot = new(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = value;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => default;
        public static Vector2 up => new(0f, 1f);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
        public static float Angle(Vector2 from, Vector2 to) => MathF.Abs(SignedAngle(from, to));

        // Counter-clockwise is positive.
        public static float SignedAngle(Vector2 from, Vector2 to) =>
            MathF.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * 180f / MathF.PI;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(float d, Vector3 a) => new(d * a.x, d * a.y, d * a.z);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new(1f, 1f, 1f);
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    // The game registers its prefabs by path.
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> prefabs = new();
        public static T Load<T>(string path) where T : Object => prefabs.GetValueOrDefault(path) as T;
        public static void Add(string path, Object prefab) => prefabs[path] = prefab;
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class LayerMask
    {
        private static readonly string[] names = { "Default", "UI", "Terrain", "Map" };
        /// <summary>
        /// Layer numbers are positions in this list, so UI is 1 and Terrain 2; in Unity the
        /// built-in UI layer is 5.
        /// </summary>
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        /// <summary>
        /// Bits are summed rather than OR-ed, and unknown names are not skipped. GetMask("Terrain",
        /// "Terrain") gives 8, not 4, and an unknown name shifts by -1, which C# treats as 31.
        /// Unity's GetMask ORs the bits and skips names it cannot find.
        /// </summary>
        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
    }

    public sealed class BoxCollider : Component
    {
        public Vector3 size = new(1f, 1f, 1f);
    }

    public static class Physics
    {
        // The nearest box collider on one of the mask's layers that the ray enters within range.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            foreach (BoxCollider box in Engine.All<BoxCollider>())
            {
                if (!box.gameObject.activeInHierarchy || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
                Vector3 c = box.transform.position;
                float[] lo = { c.x - box.size.x / 2, c.y - box.size.y / 2, c.z - box.size.z / 2 };
                float[] hi = { c.x + box.size.x / 2, c.y + box.size.y / 2, c.z + box.size.z / 2 };
                float near = 0f, far = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    if (d[i] == 0f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i]) far = -1f;
                        continue;
                    }
                    // The direction is not normalised, so distances come out in multiples of its
                    // length: a box face 4 m ahead is hit at 2 when the direction has length 2.
                    // Unity normalises the direction first.
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                // A ray that starts inside a box hits it at distance 0 here, because near stays 0;
                // Unity's Raycast ignores colliders that contain the ray's origin.
                if (near <= far && near < hit.distance) hit.distance = near;
            }
            return hit.distance <= maxDistance;
        }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public float scaleFactor = 1f;
        public Camera worldCamera;

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t is not null; t = t.parent)
                {
                    root = t.GetComponent<Canvas>() ?? root;
                }
                return root;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool ignoreParentGroups;
    }

    public sealed class Camera : Behaviour { }

    public static class RectTransformUtility
    {
        // On an overlay canvas a world point is its screen point; the stand-in renders no cameras.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 point, Camera cam)
        {
            Vector2 p = point - (Vector2)rect.position;
            float left = -rect.pivot.x * rect.sizeDelta.x, bottom = -rect.pivot.y * rect.sizeDelta.y;
            return p.x >= left && p.x <= left + rect.sizeDelta.x && p.y >= bottom && p.y <= bottom + rect.sizeDelta.y;
        }
    }

    public sealed class Material : Object { }

    public sealed class AudioClip : Object
    {
        public float length;
    }

    public sealed class AudioSource : Behaviour
    {
        private float end;
        public bool isPlaying => Time.time < end;
        public void PlayOneShot(AudioClip clip) => end = Time.time + clip.length;
    }

    /// <summary>The stand-in's own driver (no engine API): frames, and a reset that destroys everything.</summary>
    public static class Engine
    {
        internal static readonly List<Coroutine> coroutines = new();

        public static IEnumerable<T> All<T>() => GameObject.all.ToList().SelectMany(g => g.components.OfType<T>());

        // Advances time, runs the Update of each enabled behaviour on an active object, then the
        // coroutines that are due.
        public static void Frame(float seconds = 1f / 60f)
        {
            Time.time += seconds;
            Time.unscaledDeltaTime = seconds;
            Time.frameCount++;
            foreach (MonoBehaviour b in All<MonoBehaviour>().ToList())
            {
                if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) continue;
                try
                {
                    // Only Update is called. Start, LateUpdate and FixedUpdate never run in this
                    // stub, although Unity calls Start once before an enabled behaviour's first
                    // Update.
                    b.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy || (Time.time >= c.wakeAt && coroutines.Contains(c) && !c.Step()))
                {
                    coroutines.Remove(c);
                }
            }
        }

        public static void Reset()
        {
            GameObject.all.ToList().ForEach(Object.DestroyImmediate);
            coroutines.Clear();
            Resources.prefabs.Clear();
            Time.time = 0f;
            Time.frameCount = 0;
            InputSystem.Keyboard.current = new InputSystem.Keyboard();
            InputSystem.Mouse.current = new InputSystem.Mouse();
        }
    }
}

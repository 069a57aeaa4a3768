// Stand-in for the Unity engine: the members that the scripts in src/ call, worked out from how they
// call them, and the player loop that runs them (Engine). It is not Unity's code. Every GameObject
// carries a RectTransform, and the hierarchy composes positions only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        public string name;

        static Object Alive(Object o) => o is null || o.destroyed ? null : o;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Alive(a), Alive(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o) != null;
        public override bool Equals(object o) => o is Object other && this == other;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // A non-GameObject is copied member by member, so lists and other references stay
            // shared with the original. Unity instead instantiates a ScriptableObject by
            // serialization into its own copies.
            if (original is not GameObject go) return Engine.Copy(original);
            return (T)(Object)Engine.Clone(go, parent, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
        {
            var clone = (GameObject)(Object)Instantiate(original, parent);
            clone.transform.position = position;
            clone.transform.localRotation = rotation;
            return (T)(Object)clone;
        }

        public static void Destroy(Object obj) => Engine.pendingDestroys.Add(obj);

        public static T[] FindObjectsOfType<T>() => Engine.Active().SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new();
        public Transform transform { get; }
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new RectTransform { owner = this };
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.owner = this;
            components.Add(component);
            if (!Engine.loading && activeInHierarchy && component is MonoBehaviour mb) Engine.Wake(mb);
            return component;
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Engine.Walk(this, false).SelectMany(g => g.GetComponents<T>()).ToArray();

        public static GameObject FindGameObjectWithTag(string tag) => Engine.Active().FirstOrDefault(g => g.tag == tag);
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        /// <summary>An active object by name, or by a path of names such as "Parent/Child".</summary>
        public static GameObject Find(string name)
        {
            var path = name.Split('/');
            var found = Engine.Active().FirstOrDefault(g => g.name == path[0]);
            foreach (var part in path.Skip(1))
                found = found is null ? null : Engine.Walk(found, false).FirstOrDefault(g => g.name == part);
            return found;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public string tag { get => owner.tag; set => owner.tag = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && !destroyed && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        /// <summary>
        /// Returns nothing and ignores what the routine yields, so each step waits one frame. In
        /// Unity, WaitForSeconds and WaitForEndOfFrame decide when the routine resumes.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var entry = (this, routine);
            if (Engine.Step(entry)) Engine.routines.Add(entry);
        }

        public void StopAllCoroutines() => Engine.routines.RemoveAll(r => r.owner == this);
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.time + time));
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
        public bool IsInvoking() => Engine.invokes.Any(i => i.owner == this);
    }

    public class ScriptableObject : Object { }

    public class Transform : Component
    {
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform is null ? value : value - parentTransform.position;
        }

        /// <summary>Rotation about z only, as the 2D scripts turn things.</summary>
        public Vector3 up
        {
            get => new(-2 * localRotation.z * localRotation.w, 1 - 2 * localRotation.z * localRotation.z, 0);
            set
            {
                var half = MathF.Atan2(-value.x, value.y) / 2;
                localRotation = new Quaternion(0, 0, MathF.Sin(half), MathF.Cos(half));
            }
        }

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            bool was = owner.activeInHierarchy;
            if (parentTransform is null) Engine.roots.Remove(owner); else parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent is null) Engine.roots.Add(owner); else newParent.children.Add(this);
            if (worldPositionStays) position = world;
            Engine.ActiveChanged(owner, was);
        }
    }

    public class RectTransform : Transform { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// The screen is fixed at 1280 by 720, unlike Unity, where these follow the camera's actual
        /// pixel size.
        /// </summary>
        public int pixelWidth => 1280;
        public int pixelHeight => 720;
        float unit => 2 * orthographicSize / pixelHeight;

        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");

        public Vector3 ScreenToWorldPoint(Vector3 p) => new(transform.position.x + (p.x - pixelWidth / 2f) * unit,
            transform.position.y + (p.y - pixelHeight / 2f) * unit, transform.position.z + p.z);

        public Vector3 WorldToScreenPoint(Vector3 p) => new((p.x - transform.position.x) / unit + pixelWidth / 2f,
            (p.y - transform.position.y) / unit + pixelHeight / 2f, p.z - transform.position.z);
    }

    public class Sprite : Object { }
    public class Material : Object { }

    public class Renderer : Behaviour
    {
        public Material material;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new(1, 1, 1);
        public bool flipX;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public bool useWorldSpace = true;
        public Color startColor, endColor;
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Animation : Behaviour
    {
        public bool isPlaying;
        /// <summary>
        /// isPlaying is never cleared, so once played it stays true, unlike Unity, where it turns
        /// false when the clip ends.
        /// </summary>
        public bool Play() => isPlaying = true;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public bool Contains(Vector2 point, float margin = 0) => Vector2.Distance(transform.position, point) <= radius + margin;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    /// <summary>
    /// Raycast ignores direction, distance and layer mask and finds only CircleCollider2D objects,
    /// unlike Unity, which casts a ray against every 2D collider on the masked layers.
    /// </summary>
    public struct PhysicsScene2D
    {
        /// <summary>The scripts cast with a zero direction: the smallest collider under the point.</summary>
        public RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => new()
        {
            collider = Object.FindObjectsOfType<CircleCollider2D>().Where(c => c.enabled && c.Contains(origin))
                .OrderBy(c => c.radius).FirstOrDefault()
        };
    }

    public static class LayerMask
    {
        /// <summary>
        /// Always gives all layers, whatever names are passed, unlike Unity, which sets only the
        /// bits of the named layers.
        /// </summary>
        public static int GetMask(params string[] layerNames) => -1;
    }

    public class WaitForEndOfFrame { }

    public static class Input
    {
        /// <summary>Set by the host's part for one frame.</summary>
        public static readonly HashSet<KeyCode> Down = new(), Up = new();
        /// <summary>
        /// Writable so the host can place the mouse, unlike Unity, where mousePosition is
        /// read-only.
        /// </summary>
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Up.Contains(key);
    }

    public enum KeyCode { None, Space, Escape, A, D, I, K, L, U, Mouse0, Mouse1 }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum RuntimePlatform { LinuxPlayer, WebGLPlayer }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool HasQuit { get; internal set; }

        public static void Quit()
        {
            HasQuit = true;
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>()) Engine.Send(mb, "OnApplicationQuit");
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        static System.Random random = new();
        /// <summary>
        /// Backed by System.Random, so a seed gives a different sequence from the one Unity gives
        /// for the same seed.
        /// </summary>
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? random.Next(minInclusive, maxExclusive) : minInclusive;
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type type, Type type2 = null) { } }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
    }

    /// <summary>Sets a serialized member by name, as Unity's scene loading does.</summary>
    public static class Serialized
    {
        public static T Set<T>(this T target, string member, object value) where T : Object
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(member, Engine.Members) ?? type.GetField($"<{member}>k__BackingField", Engine.Members);
                if (field == null) continue;
                field.SetValue(target, value is string s && field.FieldType.IsEnum ? Enum.Parse(field.FieldType, s) : value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, member);
        }
    }

    /// <summary>
    /// The player loop as Unity runs it: Awake and OnEnable when an object becomes active in the
    /// hierarchy, Start before the first Update, then each frame FixedUpdate, the physics step,
    /// Update, coroutines, LateUpdate, Invoke timers and pending destroys.
    /// </summary>
    public static class Engine
    {
        public const float DeltaTime = 1 / 60f;
        internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        internal static readonly List<GameObject> roots = new();
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new();
        internal static readonly List<Object> pendingDestroys = new();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new();
        internal static bool loading;
        internal static float time;

        public static IEnumerable<GameObject> Roots => roots.ToArray();

        public static IEnumerable<GameObject> Walk(GameObject g, bool inactiveToo)
        {
            if (!inactiveToo && !g.activeSelf) yield break;
            yield return g;
            for (int i = 0; i < g.transform.childCount; i++)
                foreach (var child in Walk(g.transform.GetChild(i).gameObject, inactiveToo)) yield return child;
        }

        internal static IEnumerable<GameObject> Active() => roots.ToArray().SelectMany(r => Walk(r, false));

        /// <summary>Builds a scene: its objects wake together once all are made and wired.</summary>
        public static void Load(Action build)
        {
            var before = roots.ToList();
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (var root in roots.Except(before).ToArray()) ActiveChanged(root, false);
        }

        /// <summary>Destroys every object at once and starts a new world.</summary>
        public static void Reset()
        {
            foreach (var root in roots.ToArray()) DestroyNow(root);
            pendingDestroys.Clear();
            Input.Down.Clear();
            Input.Up.Clear();
            Input.mousePosition = default;
            EventSystems.EventSystem.current = new EventSystems.EventSystem();
            Application.HasQuit = false;
            time = 0;
        }

        public static void Frame()
        {
            Phase("FixedUpdate");
            var colliders = Object.FindObjectsOfType<CircleCollider2D>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = (colliders[i], colliders[j]);
                    // Only circle colliders are paired and only OnTriggerStay2D is sent, each
                    // frame the pair overlaps, with no Rigidbody2D needed. Unity also sends
                    // OnTriggerEnter2D and OnTriggerExit2D.
                    if ((a.isTrigger || b.isTrigger) && a.isActiveAndEnabled && b.isActiveAndEnabled && a.Contains(b.transform.position, b.radius))
                    {
                        SendAll(a.gameObject, "OnTriggerStay2D", b);
                        SendAll(b.gameObject, "OnTriggerStay2D", a);
                    }
                }
            Phase("Update");
            foreach (var entry in routines.ToArray())
                if (routines.Contains(entry) && (!entry.owner || !entry.owner.gameObject.activeInHierarchy || !Step(entry)))
                    routines.Remove(entry);
            Phase("LateUpdate");
            time += DeltaTime;
            foreach (var due in invokes.Where(i => i.due <= time + 1e-4f).ToArray())
            {
                invokes.Remove(due);
                if (due.owner) Send(due.owner, due.method);
            }
            foreach (var obj in pendingDestroys.ToArray()) DestroyNow(obj);
            pendingDestroys.Clear();
            Input.Down.Clear();
            Input.Up.Clear();
        }

        static void Phase(string message)
        {
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
                if (mb.enabled && mb.awoken && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>())
                if (mb.isActiveAndEnabled && mb.started) Send(mb, message);
        }

        static void SendAll(GameObject g, string message, object arg)
        {
            foreach (var mb in g.GetComponents<MonoBehaviour>()) Send(mb, message, arg);
        }

        /// <summary>Calls a message by name, private ones included; an exception is logged, as in Unity.</summary>
        public static void Send(object target, string message, params object[] args)
        {
            var key = (target.GetType(), message + args.Length);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); type != null && method == null; type = type.BaseType)
                    method = type.GetMethods(Members).FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messages[key] = method;
            }
            try { method?.Invoke(target, args); }
            catch (TargetInvocationException e) { Log(e.InnerException); }
        }

        internal static void Log(Exception e) => Debug.Log($"{e.GetType().Name}: {e.Message}\n{e.StackTrace?.Split('\n')[0]}");

        internal static bool Step((MonoBehaviour owner, IEnumerator routine) entry)
        {
            try { return entry.routine.MoveNext(); }
            catch (Exception e) { Log(e); return false; }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabled) Send(mb, "OnEnable");
        }

        internal static void ActiveChanged(GameObject g, bool wasActive)
        {
            // Only activation is handled, so no OnDisable is sent when an object goes inactive,
            // unlike Unity.
            if (loading || wasActive || !g.activeInHierarchy) return;
            foreach (var mb in Walk(g, false).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray()) Wake(mb);
        }

        /// <summary>
        /// Sends no OnDisable or OnDestroy, unlike Unity, which calls both on the destroyed
        /// behaviours.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            obj.destroyed = true;
            if (obj is Component c) c.gameObject.components.Remove(c);
            if (obj is not GameObject g) return;
            foreach (var o in Walk(g, true).ToArray())
            {
                o.destroyed = true;
                o.components.ForEach(x => x.destroyed = true);
            }
            if (g.transform.parent is null) roots.Remove(g); else g.transform.parent.children.Remove(g.transform);
            routines.RemoveAll(r => !r.owner);
            invokes.RemoveAll(i => !i.owner);
        }

        internal static T Copy<T>(T original) where T : Object
        {
            var copy = (T)typeof(object).GetMethod("MemberwiseClone", Members).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        /// <summary>
        /// Clones a hierarchy with its components; fields that point inside the original point
        /// inside the clone, and lists and events are the clone's own.
        /// </summary>
        internal static GameObject Clone(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            bool outer = map == null, wasLoading = loading;
            map ??= new Dictionary<Object, Object>();
            loading = true;
            var clone = new GameObject(original.name + (outer ? "(Clone)" : "")) { tag = original.tag };
            if (!original.activeSelf) clone.SetActive(false);
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (var c in original.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.owner = clone;
                clone.components.Add(copy);
                map[c] = copy;
            }
            clone.transform.SetParent(parent, false);
            for (int i = 0; i < original.transform.childCount; i++)
                Clone(original.transform.GetChild(i).gameObject, clone.transform, map);
            if (outer)
            {
                foreach (var (from, to) in map.Where(p => p.Key is Component).ToArray())
                    for (var type = from.GetType(); type != typeof(Object); type = type.BaseType)
                        foreach (var field in type.GetFields(Members).Where(f => !f.IsDefined(typeof(NonSerializedAttribute))))
                            field.SetValue(to, Remap(field.GetValue(from), map));
                loading = wasLoading;
                ActiveChanged(clone, false);
            }
            return clone;
        }

        internal static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Events.UnityEventBase e: return e.Clone(map);
                case IList list when value.GetType().IsGenericType:
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
                default: return value;
            }
        }
    }
}

// Stand-in for Unity's value types and modules (UI, EventSystems, Events, SceneManagement), TMPro and
// Unity.Mathematics: only what the scripts in src/ call, written from those calls. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new(0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
        {
            var step = target - current;
            return step.magnitude <= maxDistanceDelta ? target : current + step / step.magnitude * maxDistanceDelta;
        }

        public override string ToString() => $"({x:0.0}, {y:0.0})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new(0, 0, 0);
        public static Vector3 one => new(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new(0, 0, 0, 1);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Persistent calls (target, method by name, optional argument) are what a scene wires.</summary>
    public abstract class UnityEventBase
    {
        List<(Object target, string method, object argument)> persistent = new();
        protected readonly List<Delegate> listeners = new();

        public void AddPersistentListener(Object target, string method, object argument = null) =>
            persistent.Add((target, method, argument));

        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy.persistent = persistent.Select(p => ((Object)Engine.Remap(p.target, map), p.method, p.argument)).ToList();
            return copy;
        }

        protected void Call(params object[] dynamicArguments)
        {
            foreach (var (target, method, argument) in persistent.ToArray())
                if (target) Engine.Send(target, method, argument != null ? new[] { argument } : dynamicArguments);
            foreach (var listener in listeners.ToArray())
                try { listener.DynamicInvoke(dynamicArguments); }
                catch (System.Reflection.TargetInvocationException e) { Engine.Log(e.InnerException); }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => Call();
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg0) => Call(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }

    public class Slider : MonoBehaviour
    {
        float current;
        public float maxValue = 1;
        /// <summary>
        /// Clamps between 0 and maxValue, like Unity's with its default minValue of 0; this stub
        /// has no minValue to change that floor.
        /// </summary>
        public float value { get => current; set => current = Math.Clamp(value, 0, maxValue); }
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new();
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Carries no data in this stub, unlike Unity's, which holds the pointer's position, button and
    /// hit objects; handlers here each get a fresh empty one.
    /// </summary>
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }

    public class EventSystem
    {
        /// <summary>
        /// Always holds an instance in this stub, unlike Unity, where current is null until an
        /// enabled EventSystem component sets it.
        /// </summary>
        public static EventSystem current = new();
        GameObject pointed;

        /// <summary>Whether the pointer is over UI; set by the host's part.</summary>
        public bool pointerOverUI;
        /// <summary>
        /// Returns only the flag the host sets, unlike Unity, which asks the current input module
        /// whether the pointer is over a UI object.
        /// </summary>
        public bool IsPointerOverGameObject() => pointerOverUI;

        /// <summary>Points at a UI object (or nothing): exit to the one before, enter to this one.</summary>
        public void Point(GameObject target)
        {
            if (pointed) foreach (var h in pointed.GetComponents<IPointerExitHandler>()) h.OnPointerExit(new PointerEventData());
            pointed = target;
            if (target) foreach (var h in target.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>Scene builders by build index, registered by the host's part.</summary>
        public static readonly List<Action> Builders = new();
        static int active;

        public static Scene GetActiveScene() => new() { buildIndex = active };

        public static void LoadScene(int sceneBuildIndex)
        {
            active = sceneBuildIndex;
            Engine.Load(Builders[sceneBuildIndex]);
        }
    }
}

namespace UnityEngine.Serialization
{
    /// <summary>Present so that the scripts' using directive resolves.</summary>
    public class FormerlySerializedAsAttribute : Attribute { }
}

namespace UnityEngine.Assertions
{
    /// <summary>Present so that the scripts' using directive resolves.</summary>
    public static class Assert { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace Unity.Mathematics
{
    public static class math
    {
        public static float round(float x) => MathF.Round(x);
        public static int clamp(int x, int a, int b) => Math.Max(a, Math.Min(b, x));
    }
}

// Stand-in for the Unity engine: only what the scripts, the start and the tests call. TransformPoint
// and InverseTransformPoint apply the position only: no rotation, scale or parents. Engine plays the
// engine's part: it fills fields as a scene loads, steps frames and calls OnDrawGizmos.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 TransformPoint(Vector3 position) => position + this.position;
        public Vector3 InverseTransformPoint(Vector3 position) => position - this.position;
    }

    public class GameObject
    {
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }

        public GameObject()
        {
            transform = new Transform { gameObject = this };
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }
    }

    public static class Engine
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Fill<T>(T component, params (string name, object value)[] fields)
        {
            foreach (var (name, value) in fields)
                component.GetType().GetField(name, Members).SetValue(component, value);
            return component;
        }

        public static void Frame(float deltaTime, params GameObject[] scene)
        {
            Time.deltaTime = deltaTime;
            Call("Update", scene);
        }

        public static void DrawGizmos(params GameObject[] scene) => Call("OnDrawGizmos", scene);

        static void Call(string method, GameObject[] scene)
        {
            // Only the enabled flag is checked here. These objects have no active state, which
            // Unity also requires before it calls Update.
            foreach (var gameObject in scene)
                foreach (var component in gameObject.components)
                    if (component is MonoBehaviour { enabled: true })
                        component.GetType().GetMethod(method, Members)?.Invoke(component, null);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>
        /// Writes straight to standard output here, which the tests capture. Unity sends the
        /// message to its own log and Console window.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) =>
            Console.WriteLine($"Gizmos.DrawSphere color {color} center {center} radius {radius}");
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color yellow => new Color(1, 1, 0, 1);
        public static Color black => new Color(0, 0, 0, 1);
    }

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static float Atan(float f) => MathF.Atan(f);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// Any nonzero length is scaled to one here, however small. Unity's normalized gives the
        /// zero vector for a length below 1e-5.
        /// </summary>
        public Vector3 normalized => magnitude == 0 ? this : this * (1 / magnitude);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public override string ToString() => $"({x:0.###}, {y:0.###}, {z:0.###})";
    }

    public record struct Vector2(float x, float y)
    {
        float length => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => length == 0 ? this : this * (1 / length);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static float Distance(Vector2 a, Vector2 b) => (a - b).length;
    }
}

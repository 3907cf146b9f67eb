// Stand-in for the Unity engine (UnityEngine): screen, camera, line, animator, sprite, keyboard, gyroscope, Android bridge; not Unity's code.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// These sizes are fixed at 1080 by 1920, portrait; Unity reports the real screen or window
        /// size, and both can change.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    // Orthographic, centred on its position: 2*orthographicSize high, as wide as the screen's aspect.
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        // The first enabled camera on an active object.
        public static Camera main
        {
            get
            {
                // No tag is checked here, unlike Unity, where Camera.main is the first enabled
                // camera tagged MainCamera.
                foreach (var g in Engine.objects)
                    if (g.activeInHierarchy)
                        foreach (var c in g.components)
                            if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }

        float Height => 2 * orthographicSize;
        float Width => Height * Screen.width / Screen.height;

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            // The camera's rotation is ignored here; Unity's conversions use the camera's full
            // transform.
            var c = transform.position;
            return new Vector3((p.x - c.x) / Width + 0.5f, (p.y - c.y) / Height + 0.5f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * Width, c.y + (v.y - 0.5f) * Height, c.z + v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
    }

    public class LineRenderer : Component
    {
        Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, Math.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length) Debug.LogError("LineRenderer.SetPosition index out of bounds: " + index);
            else points[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index >= 0 && index < points.Length) return points[index];
            Debug.LogError("LineRenderer.GetPosition index out of bounds: " + index);
            return Vector3.zero;
        }

        /// <summary>
        /// The line takes the length of the given array here, whereas Unity keeps positionCount and
        /// copies only that many points.
        /// </summary>
        public void SetPositions(Vector3[] positions) => points = (Vector3[])positions.Clone();

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, points.Length);
            Array.Copy(points, positions, n);
            return n;
        }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>
        /// Always 0 in this stub; Unity gives the state's progress in loops, so code that waits for
        /// it to pass 1 never finishes here.
        /// </summary>
        public float normalizedTime => 0;
    }

    public class Animator : Behaviour
    {
        // Stand-in only: the state last played or the trigger last set.
        public string CurrentState { get; private set; }

        public void Play(string stateName) => CurrentState = stateName;
        public void SetTrigger(string name) => CurrentState = name;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
    }

    public class Sprite : Object { }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        public enum Status { Visible, Done, Canceled, LostFocus }

        // Stand-in only: the keyboard open and not done, else null.
        public static TouchScreenKeyboard Current { get; internal set; }

        public string text { get; set; }
        public Status status { get; private set; }
        public bool done => status != Status.Visible;

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            return Current = new TouchScreenKeyboard { text = text ?? "" };
        }

        // Stand-in only: the user types text and presses Done.
        public void Submit(string text)
        {
            this.text = text;
            status = Status.Done;
            if (Current == this) Current = null;
        }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        // A device lying still, face up.
        public Vector3 gravity => new Vector3(0, 0, -1);
    }

    public static class Input
    {
        public static Gyroscope gyro { get; } = new Gyroscope();
    }

    // Nothing reaches Java: each call prints what it was asked.
    public class AndroidJavaObject
    {
        internal readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            Console.WriteLine($"{GetType().Name} {className}.GetStatic<{typeof(T).Name}>({fieldName})");
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Console.WriteLine($"{GetType().Name} {className}.CallStatic({string.Join(", ", new object[] { methodName }.Concat(args))})");
        }

        public override string ToString() => "AndroidJavaObject " + className;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

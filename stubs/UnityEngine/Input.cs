// Stand-in for the Unity engine's Input: touches and the mouse position, as the host or a test sets them; no device is read.
using System;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] current = new Touch[0];

        static Input()
        {
            Host.resetting += () => { current = new Touch[0]; mousePosition = Vector3.zero; };
        }

        /// <summary>The touches of this frame (a copy, as in Unity).</summary>
        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }

        /// <summary>Mouse position in screen pixels; the setter is stand-in only.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Stand-in only: the touches that Input reports from now on, until set again.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            current = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }
    }
}

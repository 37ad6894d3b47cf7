// Stand-in for the Unity engine's Input: no device is read; the touches are what the host or a test sets.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Input()
        {
            Host.resetting += () => touches = new Touch[0];
        }

        /// <summary>The touches of this frame, as the host or a test set them last.</summary>
        public static Touch[] touches { get; private set; } = new Touch[0];

        /// <summary>Stand-in only: the touches that Input reports from now on, until set again.</summary>
        public static void SetTouches(params Touch[] touches) { Input.touches = touches; }
    }
}

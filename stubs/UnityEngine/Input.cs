// Stand-in for the Unity engine's Input: no device is read, so there are no touches.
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
        /// <summary>The touches of this frame: none.</summary>
        public static Touch[] touches { get { return new Touch[0]; } }
    }
}

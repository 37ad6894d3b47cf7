// Stand-in for the Rewired input library: per-player axes and buttons that the host or a test sets, and a controller-disconnected event; no device is read.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }

        public string name { get; private set; }
        public int controllerId { get; private set; }
        public ControllerType controllerType { get; private set; }
    }

    public static class ReInput
    {
        public sealed class PlayerHelper
        {
            readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

            internal PlayerHelper() { }

            public Player GetPlayer(int playerId)
            {
                if (!players.TryGetValue(playerId, out Player p)) players[playerId] = p = new Player(playerId);
                return p;
            }

            internal void Clear() { players.Clear(); }
        }

        static readonly PlayerHelper playerHelper = new PlayerHelper();

        static ReInput()
        {
            Host.resetting += () => { playerHelper.Clear(); ControllerDisconnectedEvent = null; };
        }

        public static PlayerHelper players { get { return playerHelper; } }

        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        /// <summary>Stand-in only: the joystick with that id is unplugged (raises ControllerDisconnectedEvent).</summary>
        public static void DisconnectController(int controllerId)
        {
            Debug.Log("Rewired: controller " + controllerId + " disconnected");
            ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs("Joystick " + controllerId, controllerId, ControllerType.Joystick));
        }
    }

    /// <summary>
    /// A player's input actions by name ("Horizontal", "Vertical", "Button1", ...). A value set
    /// while Time.frameCount is n is what the player reads from frame n + 1 on (the next
    /// Host.Step), as input is sampled at the start of a frame.
    /// </summary>
    public sealed class Player
    {
        // Per action: the values in the order set, each with the first frame it counts for.
        readonly Dictionary<string, List<(int frame, float value)>> actions = new Dictionary<string, List<(int, float)>>();

        internal Player(int id) { this.id = id; }

        public int id { get; private set; }

        /// <summary>Stand-in only: the axis value (-1 to 1) from the next frame on.</summary>
        public void SetAxis(string actionName, float value) { Set(actionName, Mathf.Clamp(value, -1f, 1f)); }
        /// <summary>Stand-in only: the button is held (or not) from the next frame on.</summary>
        public void SetButton(string actionName, bool pressed) { Set(actionName, pressed ? 1f : 0f); }

        public float GetAxis(string actionName) { return ValueAt(actionName, Time.frameCount); }
        public bool GetButton(string actionName) { return ValueAt(actionName, Time.frameCount) != 0f; }

        void Set(string actionName, float value)
        {
            if (!actions.TryGetValue(actionName, out var history)) actions[actionName] = history = new List<(int, float)>();
            int frame = Time.frameCount + 1;
            if (history.Count > 0 && history[history.Count - 1].frame == frame) history.RemoveAt(history.Count - 1);
            history.Add((frame, value));
            // Only the value that counts for this frame and later ones is ever read again.
            while (history.Count > 1 && history[1].frame <= Time.frameCount) history.RemoveAt(0);
        }

        float ValueAt(string actionName, int frame)
        {
            if (!actions.TryGetValue(actionName, out var history)) return 0f;
            float value = 0f;
            foreach (var (from, v) in history)
            {
                if (from > frame) break;
                value = v;
            }
            return value;
        }
    }
}

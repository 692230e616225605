// Stand-in for CnControls' input manager and virtual controls (CnControls.CnInputManager,
// VirtualAxis, VirtualButton): own code, the members src/ calls. On-screen sticks and buttons
// register virtual axes and buttons by name; GetAxis / GetButton* read them, and fall back to
// UnityEngine.Input when no virtual control of that name is registered. The host's
// "axis NAME VALUE" command (StandIn.Player.AxisSet) moves every virtual axis of that name and is
// kept for axes that are registered later. A press or release shows in GetButtonDown / GetButtonUp
// during the frame after the one in which it happened (the host feeds the pointer between frames).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public class VirtualAxis
    {
        public VirtualAxis(string name) { Name = name; }

        public string Name { get; private set; }
        public float Value { get; set; }
    }

    public class VirtualButton
    {
        public VirtualButton(string name)
        {
            Name = name;
            LastPressedFrame = -5;
            LastReleasedFrame = -5;
        }

        public string Name { get; private set; }
        internal bool IsPressed { get; private set; }
        internal int LastPressedFrame { get; private set; }
        internal int LastReleasedFrame { get; private set; }

        public void Press()
        {
            if (IsPressed) return;
            IsPressed = true;
            LastPressedFrame = Time.frameCount;
        }

        public void Release()
        {
            if (!IsPressed) return;
            IsPressed = false;
            LastReleasedFrame = Time.frameCount;
        }

        public bool GetButton { get { return IsPressed; } }
        public bool GetButtonDown { get { return LastPressedFrame == Time.frameCount - 1; } }
        public bool GetButtonUp { get { return LastReleasedFrame == Time.frameCount - 1; } }
    }

    public static class CnInputManager
    {
        private static readonly Dictionary<string, List<VirtualAxis>> s_axes = new Dictionary<string, List<VirtualAxis>>();
        private static readonly Dictionary<string, List<VirtualButton>> s_buttons = new Dictionary<string, List<VirtualButton>>();
        private static readonly Dictionary<string, float> s_fed = new Dictionary<string, float>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook()
        {
            StandIn.Player.AxisSet += FeedAxis;
            StandIn.Player.OnReset += () =>
            {
                s_axes.Clear();
                s_buttons.Clear();
                s_fed.Clear();
            };
        }

        /// <summary>The host moved an axis: every virtual axis of that name takes the value.</summary>
        private static void FeedAxis(string name, float value)
        {
            s_fed[name] = value;
            List<VirtualAxis> list;
            if (s_axes.TryGetValue(name, out list))
                foreach (VirtualAxis a in list) a.Value = value;
        }

        public static float GetAxis(string axisName)
        {
            List<VirtualAxis> list;
            if (s_axes.TryGetValue(axisName, out list) && list.Count > 0)
            {
                foreach (VirtualAxis a in list)
                    if (Mathf.Abs(a.Value) > 1e-6f) return a.Value;
                return 0f;
            }
            float fed;
            if (s_fed.TryGetValue(axisName, out fed)) return fed;
            return Input.GetAxis(axisName);
        }

        public static bool GetButton(string buttonName)
        {
            return AnyButton(buttonName, b => b.GetButton, Input.GetButton);
        }

        public static bool GetButtonDown(string buttonName)
        {
            return AnyButton(buttonName, b => b.GetButtonDown, Input.GetButtonDown);
        }

        public static bool GetButtonUp(string buttonName)
        {
            return AnyButton(buttonName, b => b.GetButtonUp, Input.GetButtonUp);
        }

        private static bool AnyButton(string name, Func<VirtualButton, bool> test, Func<string, bool> fallback)
        {
            List<VirtualButton> list;
            if (!s_buttons.TryGetValue(name, out list) || list.Count == 0) return fallback(name);
            foreach (VirtualButton b in list) if (test(b)) return true;
            return false;
        }

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            List<VirtualAxis> list;
            if (!s_axes.TryGetValue(axis.Name, out list)) s_axes[axis.Name] = list = new List<VirtualAxis>();
            if (list.Contains(axis)) return;
            list.Add(axis);
            float fed;
            if (s_fed.TryGetValue(axis.Name, out fed)) axis.Value = fed;
        }

        public static void UnregisterVirtualAxis(VirtualAxis axis)
        {
            List<VirtualAxis> list;
            if (s_axes.TryGetValue(axis.Name, out list)) list.Remove(axis);
        }

        public static void RegisterVirtualButton(VirtualButton button)
        {
            List<VirtualButton> list;
            if (!s_buttons.TryGetValue(button.Name, out list)) s_buttons[button.Name] = list = new List<VirtualButton>();
            if (!list.Contains(button)) list.Add(button);
        }

        public static void UnregisterVirtualButton(VirtualButton button)
        {
            List<VirtualButton> list;
            if (s_buttons.TryGetValue(button.Name, out list)) list.Remove(button);
        }
    }
}

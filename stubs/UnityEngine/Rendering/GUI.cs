// Stand-in for Unity's immediate-mode GUI and Gizmos as src/ calls them (own code): GUI, GUIStyle,
// GUIStyleState and Gizmos. Nothing is drawn and no button is ever pressed (the player loop does
// not call OnGUI or OnDrawGizmos); styles keep the values set on them.
using System;

namespace UnityEngine
{
    public static class GUI
    {
        public static void Label(Rect position, string text) { }

        public static void Label(Rect position, string text, GUIStyle style) { }

        public static bool Button(Rect position, string text) { return false; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        private readonly GUIStyleState m_normal = new GUIStyleState();

        public int fontSize { get; set; }

        public GUIStyleState normal { get { return m_normal; } }
    }

    public static class Gizmos
    {
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

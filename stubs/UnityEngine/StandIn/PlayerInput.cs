// The engine stand-in's own input entry (not a Unity API): the player's hands and eyes for the host
// and the tests. A pointer (one finger) presses, drags and releases on an object named by its scene
// path; the events go through the event system's rules (handlers on the object, or on the first
// parent that has one), and Input's mouse and first touch follow the finger. Keys and axes feed
// UnityEngine.Input. Screen() prints what the UI shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static partial class Player
    {
        /// <summary>Frames a Click holds the finger down (6 = 0.1 s, a quick tap).</summary>
        public static int TapFrames = 6;

        /// <summary>Raised by SetAxis, for virtual-axis stand-ins that keep their own axes.</summary>
        public static event Action<string, float> AxisSet;

        private static PointerEventData s_pointer;
        private static GameObject s_pointerTarget;
        private static bool s_inputHooked;

        /// <summary>
        /// The first active object at the path: the '/'-joined names from a root object, or from any
        /// object below a root. A name also matches the same name with "(Clone)" after it; a name
        /// with "#N" after it below the first part is the N-th active child of that name (from 1),
        /// as copies made from one prefab share their name.
        /// </summary>
        public static GameObject FindPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject root in s_roots.ToList())
            {
                GameObject found = Match(root, parts, 0);
                if (found != null) return found;
            }
            foreach (GameObject go in AllObjects())
            {
                if (go.transform.parent == null) continue;
                GameObject found = Match(go, parts, 0);
                if (found != null) return found;
            }
            return null;
        }

        private static GameObject Match(GameObject go, string[] parts, int i)
        {
            if (Object.IsNull(go) || !go.activeInHierarchy) return null;
            if (!Named(go, parts[i].Split('#')[0])) return null;
            if (i == parts.Length - 1) return go;
            string[] next = parts[i + 1].Split('#');
            int seen = 0;
            foreach (Transform c in go.transform.Children.ToList())
            {
                // "name#N": only the N-th active child of that name goes on.
                if (next.Length == 2 && c.gameObject.activeInHierarchy && Named(c.gameObject, next[0]) && ++seen != int.Parse(next[1])) continue;
                GameObject found = Match(c.gameObject, parts, i + 1);
                if (found != null) return found;
            }
            return null;
        }

        private static bool Named(GameObject go, string name) { return go.name == name || go.name == name + "(Clone)"; }

        private static GameObject Require(string path)
        {
            UILayout.RebuildAll();
            GameObject go = FindPath(path);
            if (go == null) throw new ArgumentException("No active object at " + path);
            return go;
        }

        /// <summary>Taps the object: pointer down, TapFrames frames held, pointer up and click.</summary>
        public static void Click(string path)
        {
            PointerDown(path);
            Step(TapFrames);
            PointerUp(null);
        }

        /// <summary>Puts the finger down on the object's centre: pointer enter and down, ready to drag.</summary>
        public static void PointerDown(string path)
        {
            GameObject go = Require(path);
            if (s_pointer != null) Release();
            Press(go, UILayout.ScreenPointOf(go));
        }

        /// <summary>
        /// Lifts the finger: pointer up, then click if it was a press and release on the same
        /// handler. With a path and no finger down, an up alone goes to that object.
        /// </summary>
        public static void PointerUp(string path)
        {
            if (s_pointer == null)
            {
                if (path == null) return;
                GameObject go = Require(path);
                PointerEventData data = NewPointer(go, UILayout.ScreenPointOf(go));
                ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerUpHandler);
                return;
            }
            UILayout.RebuildAll();
            Release();
        }

        /// <summary>
        /// Presses on the object, holds holdFrames frames (at least one), moves the finger by
        /// (dx, dy) screen pixels in `steps` frames (begin drag, drag each step) and lifts it
        /// (pointer up, end drag).
        /// </summary>
        public static void Drag(string path, float dx, float dy, int steps = 10, int holdFrames = 1)
        {
            PointerDown(path);
            Step(Math.Max(1, holdFrames));
            if (s_pointer == null) return;
            Vector2 start = s_pointer.position;
            steps = Math.Max(1, steps);
            for (int i = 1; i <= steps && s_pointer != null; i++)
            {
                UILayout.RebuildAll();
                Move(start + new Vector2(dx, dy) * ((float)i / steps));
                Step(1);
            }
            if (s_pointer != null)
            {
                UILayout.RebuildAll();
                Release();
            }
        }

        /// <summary>Presses the key (by KeyCode name, e.g. "Space", "A", "Escape") for one frame; it is up the frame after.</summary>
        public static void PressKey(string keyName)
        {
            KeyCode key = ParseKey(keyName);
            Input.QueueKey(key, true);
            Step(1);
            Input.QueueKey(key, false);
        }

        /// <summary>Sets an input axis (Input.GetAxis) and tells AxisSet's listeners.</summary>
        public static void SetAxis(string name, float value)
        {
            Input.SetAxis(name, value);
            if (AxisSet != null) AxisSet(name, value);
        }

        private static KeyCode ParseKey(string keyName)
        {
            KeyCode key;
            string n = keyName.Trim();
            if (n.Length == 1 && char.IsDigit(n[0])) n = "Alpha" + n;
            if (!Enum.TryParse(n, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
                throw new ArgumentException("No key named " + keyName);
            return key;
        }

        // ---- the finger ----

        private static PointerEventData NewPointer(GameObject go, Vector2 pos)
        {
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.pointerId = 0;
            data.button = PointerEventData.InputButton.Left;
            data.position = pos;
            data.pressPosition = pos;
            data.delta = Vector2.zero;
            RaycastResult hit = new RaycastResult();
            hit.gameObject = go;
            hit.screenPosition = pos;
            hit.worldPosition = go.transform.position;
            data.pointerCurrentRaycast = hit;
            data.pointerPressRaycast = hit;
            return data;
        }

        private static void SetFinger(Vector2 pos, Vector2 delta, TouchPhase phase)
        {
            Input.mousePosition = new Vector3(pos.x, pos.y, 0f);
            Touch t = new Touch();
            t.fingerId = 0;
            t.position = pos;
            t.deltaPosition = delta;
            t.phase = phase;
            t.tapCount = 1;
            Input.SetTouches(new[] { t });
        }

        private static void Press(GameObject go, Vector2 pos)
        {
            if (!s_inputHooked)
            {
                // A fresh world has no finger down.
                s_inputHooked = true;
                OnReset += () => { s_pointer = null; s_pointerTarget = null; };
            }
            PointerEventData data = NewPointer(go, pos);
            data.eligibleForClick = true;
            s_pointer = data;
            s_pointerTarget = go;
            SetFinger(pos, Vector2.zero, TouchPhase.Began);
            Input.QueueKey(KeyCode.Mouse0, true);

            // Enter: the object and its parents, as a finger arriving on it.
            data.pointerEnter = go;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                data.m_Hovered.Add(t.gameObject);
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
            }

            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            data.pointerPress = pressed;
            data.rawPointerPress = go;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (data.pointerDrag != null) ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
        }

        private static void Move(Vector2 pos)
        {
            PointerEventData data = s_pointer;
            data.delta = pos - data.position;
            data.position = pos;
            SetFinger(pos, data.delta, TouchPhase.Moved);
            if (data.pointerDrag == null) return;
            if (!data.dragging)
            {
                float threshold = EventSystem.current == null ? 5 : EventSystem.current.pixelDragThreshold;
                if (data.useDragThreshold && (data.pressPosition - pos).sqrMagnitude < threshold * threshold) return;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            // A press on something other than the dragged object is let go once a drag starts.
            if (data.pointerPress != data.pointerDrag)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
        }

        private static void Release()
        {
            PointerEventData data = s_pointer;
            GameObject over = s_pointerTarget;
            s_pointer = null;
            s_pointerTarget = null;
            data.delta = Vector2.zero;
            Input.QueueKey(KeyCode.Mouse0, false);
            Input.SetTouches(new Touch[0]);

            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            else if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            if (data.pointerDrag != null && data.dragging)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            data.dragging = false;
            data.pointerDrag = null;

            // The finger leaves: exit from what it entered.
            foreach (GameObject g in data.m_Hovered.ToList())
                ExecuteEvents.Execute(g, data, ExecuteEvents.pointerExitHandler);
            data.m_Hovered.Clear();
            data.pointerEnter = null;
        }

        // ---- the eyes ----

        /// <summary>
        /// Every active object under a Canvas, indented by depth below its canvas, with its Text,
        /// its Image's sprite (or RawImage's texture), a Button's state and a Slider's value. Root
        /// canvases come in sorting order, each headed by its scene path.
        /// </summary>
        public static string Screen()
        {
            UILayout.RebuildAll();
            StringBuilder sb = new StringBuilder();
            List<Canvas> roots = FindObjects(typeof(Canvas), false).Cast<Canvas>()
                .Where(c => c.enabled && c.isRootCanvas).ToList();
            roots = roots.OrderBy(c => c.sortingOrder).ToList();
            foreach (Canvas canvas in roots)
            {
                sb.Append(PathOf(canvas.gameObject)).Append(" [canvas ").Append(canvas.sortingOrder).Append(']').Append('\n');
                foreach (Transform c in canvas.transform.Children.ToList()) Describe(c.gameObject, 1, sb);
            }
            return sb.ToString();
        }

        private static string PathOf(GameObject go)
        {
            List<string> names = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
            return string.Join("/", names);
        }

        private static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            if (Object.IsNull(go) || !go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(go.name);
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled)
                sb.Append(" text=\"").Append(text.text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"")).Append('"');
            Image image = go.GetComponent<Image>();
            if (image != null && image.enabled)
                sb.Append(" sprite=").Append(image.sprite == null ? "none" : image.sprite.name);
            RawImage raw = go.GetComponent<RawImage>();
            if (raw != null && raw.enabled)
                sb.Append(" texture=").Append(raw.texture == null ? "none" : raw.texture.name);
            Button button = go.GetComponent<Button>();
            if (button != null)
                sb.Append(button.enabled && button.IsInteractable() ? " [button]" : " [button disabled]");
            Slider slider = go.GetComponent<Slider>();
            if (slider != null)
                sb.Append(" [slider ").Append(slider.value.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append('/')
                    .Append(slider.maxValue.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(']');
            sb.Append('\n');
            foreach (Transform c in go.transform.Children.ToList()) Describe(c.gameObject, depth + 1, sb);
        }
    }
}

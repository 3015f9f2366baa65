// Stand-in for Unity's Input and Camera (engine not available here): input is the state the host sets for
// the current frame through the stand-in-only setters (PressKey, SetMouse, SetTouches); FrameLoop clears
// it at frame end. Camera maps screen pixels to world for an orthographic camera over Screen.width x height.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow,
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
        public Touch(Vector2 position, TouchPhase phase, int fingerId = 0)
        {
            this.position = position; this.phase = phase; this.fingerId = fingerId; deltaPosition = default;
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new();
        static readonly bool[] mouseDown = new bool[3], mouseUp = new bool[3];
        static Touch[] touchList = Array.Empty<Touch>();

        /// <summary>Last mouse position set by the host; it stays between frames like a real pointer.</summary>
        public static Vector3 mousePosition;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => button is >= 0 and < 3 && mouseDown[button];
        public static bool GetMouseButtonUp(int button) => button is >= 0 and < 3 && mouseUp[button];
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static Touch GetTouch(int index) => touchList[index];

        // Stand-in-only setters for the host and tests; they hold for the next frame only.
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        /// <summary>Moves the mouse to position; down/up press or release the button for this frame.</summary>
        public static void SetMouse(Vector3 position, bool down = false, bool up = false, int button = 0)
        {
            mousePosition = position;
            mouseDown[button] |= down;
            mouseUp[button] |= up;
        }
        public static void SetTouches(params Touch[] touches) => touchList = touches ?? Array.Empty<Touch>();

        internal static void Clear()
        {
            keysDown.Clear();
            Array.Clear(mouseDown);
            Array.Clear(mouseUp);
            touchList = Array.Empty<Touch>();
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;

        /// <summary>The first live enabled camera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in FrameLoop.Components)
                    if (c is Camera cam && !cam.destroyed && cam.enabled && cam.go.activeInHierarchy) return cam;
                return null;
            }
        }

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, p.z + c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            float k = UnitsPerPixel;
            return new Vector3((w.x - c.x) / k + Screen.width / 2f, (w.y - c.y) / k + Screen.height / 2f, w.z - c.z);
        }
    }
}

// Stand-in for UnityEngine.Input, Touch, TouchPhase, KeyCode (Unity engine), written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, LeftShift = 304, LeftControl = 306, LeftAlt = 308 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    // Host/test queue: SetTouches/SetMouse/SetKeys give the state that the next frame (a new Time.frameCount) shows; with no new call
    // touches age (Began/Moved -> Stationary, Ended/Canceled dropped), buttons and keys stay held, Down/Up flags and scroll last one frame;
    // EngineLoop.Reset clears it all.
    public static partial class Input
    {
        static Touch[] pendingTouches, touchState = new Touch[0];
        static Vector3? pendingMouse;
        static int pendingButtons, buttons, lastButtons;
        static Vector2 pendingScroll, scroll;
        static KeyCode[] pendingKeys;
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        static Vector3 mouse;
        static int frame = -1;

        public static bool multiTouchEnabled = true;

        static Input()
        {
            EngineLoop.Resetting += () =>
            {
                pendingTouches = null;
                touchState = new Touch[0];
                pendingMouse = null;
                pendingKeys = null;
                buttons = lastButtons = 0;
                scroll = Vector2.zero;
                mouse = Vector3.zero;
                keys.Clear();
                lastKeys.Clear();
                frame = -1;
            };
        }

        /// <summary>Touches of the next frame; deltaPosition is filled from the same finger's last position when left zero.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            Sync();
            pendingTouches = touches;
        }

        /// <summary>Mouse of the next frame: buttons is a bit mask (1 left, 2 right, 4 middle).</summary>
        public static void SetMouse(Vector3 position, int buttonMask, Vector2 scrollDelta = default)
        {
            Sync();
            pendingMouse = position;
            pendingButtons = buttonMask;
            pendingScroll = scrollDelta;
        }

        /// <summary>Keys held from the next frame on.</summary>
        public static void SetKeys(params KeyCode[] held)
        {
            Sync();
            pendingKeys = held;
        }

        static void Sync()
        {
            int now = Time.frameCount;
            if (now == frame)
                return;
            // The state ages once for each frame passed since the last read. Queued input lands in
            // the first step, and the later steps turn its touches Stationary or drop them. A
            // first read, or a frame count that went back, steps just once. Unity's Input instead
            // refreshes from the devices at the start of each frame, whether or not anything reads
            // it.
            for (int i = frame < 0 || now < frame ? 1 : now - frame; i > 0; i--)
                Step();
            frame = now;
        }

        static void Step()
        {
            var next = new List<Touch>();
            if (pendingTouches != null)
            {
                foreach (Touch t in pendingTouches)
                {
                    Touch n = t;
                    int old = System.Array.FindIndex(touchState, x => x.fingerId == t.fingerId);
                    if (old >= 0 && n.deltaPosition == Vector2.zero && n.phase != TouchPhase.Began)
                        n.deltaPosition = n.position - touchState[old].position;
                    n.deltaTime = Time.deltaTime;
                    next.Add(n);
                }
            }
            else
            {
                foreach (Touch t in touchState)
                {
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                        continue;
                    Touch n = t;
                    n.phase = TouchPhase.Stationary;
                    n.deltaPosition = Vector2.zero;
                    next.Add(n);
                }
            }
            touchState = next.ToArray();
            pendingTouches = null;
            lastButtons = buttons;
            scroll = Vector2.zero;
            if (pendingMouse.HasValue)
            {
                mouse = pendingMouse.Value;
                buttons = pendingButtons;
                scroll = pendingScroll;
                pendingMouse = null;
            }
            lastKeys = new HashSet<KeyCode>(keys);
            if (pendingKeys != null)
                keys = new HashSet<KeyCode>(pendingKeys);
            pendingKeys = null;
        }

        public static int touchCount { get { Sync(); return multiTouchEnabled || touchState.Length == 0 ? touchState.Length : 1; } }

        public static Touch[] touches { get { Sync(); return touchCount == touchState.Length ? (Touch[])touchState.Clone() : new[] { touchState[0] }; } }

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touchCount)
                throw new System.ArgumentException("Index out of bounds.");
            return touchState[index];
        }

        public static Vector3 mousePosition { get { Sync(); return mouse; } }

        public static Vector2 mouseScrollDelta { get { Sync(); return scroll; } }

        public static bool GetMouseButton(int button) { Sync(); return (buttons & (1 << button)) != 0; }

        public static bool GetMouseButtonDown(int button) { Sync(); return (buttons & ~lastButtons & (1 << button)) != 0; }

        public static bool GetMouseButtonUp(int button) { Sync(); return (~buttons & lastButtons & (1 << button)) != 0; }

        public static bool GetKey(KeyCode key) { Sync(); return keys.Contains(key); }

        public static bool GetKeyDown(KeyCode key) { Sync(); return keys.Contains(key) && !lastKeys.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { Sync(); return !keys.Contains(key) && lastKeys.Contains(key); }
    }
}

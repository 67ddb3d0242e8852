// Stand-in for HedgehogTeam.EasyTouch.EasyTouch (EasyTouch plug-in), written from this project's callers.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace HedgehogTeam.EasyTouch
{
    /// <summary>
    /// Gesture detector over UnityEngine.Input: Tick (from the owner's Update) reads the touches, or the mouse
    /// when simulation is on (Alt/Ctrl adds a second finger mirrored about the screen centre), and raises the
    /// static events; DoLateUpdate (from LateUpdate) drops the fingers that ended this frame.
    /// </summary>
    public partial class EasyTouch : MonoBehaviour
    {
        public enum EvtType
        {
            None, On_TouchDown, On_TouchUp, On_SimpleTap, On_DoubleTap, On_DragStart, On_Drag, On_DragEnd,
            On_TouchDown2Fingers, On_TouchUp2Fingers, On_SwipeStart2Fingers, On_Swipe2Fingers, On_SwipeEnd2Fingers,
            On_Twist, On_TwistEnd, On_PinchIn, On_PinchOut
        }

        public enum SwipeDirection { None, Left, Right, Up, Down, UpLeft, UpRight, DownLeft, DownRight }

        public delegate void TouchHandler(Gesture gesture);

        public static event TouchHandler On_TouchDown, On_TouchUp, On_SimpleTap, On_DoubleTap, On_DragStart, On_Drag, On_DragEnd,
            On_TouchDown2Fingers, On_TouchUp2Fingers, On_SwipeStart2Fingers, On_Swipe2Fingers, On_SwipeEnd2Fingers,
            On_Twist, On_TwistEnd, On_PinchIn, On_PinchOut;

        public bool allowUIDetection = true;
        public bool enabledNGuiMode;
        public bool enableUIMode = true;
        public bool autoUpdatePickedUI = true;
        public bool enableRemote;
        public bool autoSelect = true;
        public bool enableSimulation = true;
        /// <summary>Pixels a finger may move and still count as stationary (tap, not drag).</summary>
        public float StationaryTolerance = 15f;
        /// <summary>Longest press, in seconds, that still counts as a tap.</summary>
        public float longTapTime = 1f;
        /// <summary>Most seconds between two taps that make a double tap.</summary>
        public float doubleTapTime = 0.3f;
        /// <summary>Least dot product of the two fingers' move directions that makes a two-finger swipe.</summary>
        public float swipeTolerance = 0.85f;

        class Finger
        {
            public int id;
            public Vector2 startPosition, position, deltaPosition;
            public float startTime;
            public bool up, dragging;
        }

        static EasyTouch current;
        readonly List<Finger> fingers = new List<Finger>();
        float clock, lastTapTime = -1f, startDistance, lastDistance, lastAngle;
        Vector2 lastTapPosition, startCenter;
        bool twoFingers, twisting, swiping2;

        public void Tick()
        {
            current = this;
            clock += Time.deltaTime;
            int before = fingers.Count;
            foreach (Touch t in ReadTouches())
            {
                Finger f = fingers.Find(x => x.id == t.fingerId && !x.up);
                if (f == null)
                {
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                        continue;
                    f = new Finger { id = t.fingerId, startPosition = t.position, position = t.position, startTime = clock };
                    fingers.Add(f);
                }
                f.deltaPosition = t.position - f.position;
                f.position = t.position;
                f.up = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
            }
            if (fingers.Count == 2 && before < 2)
                BeginTwoFingers();
            if (fingers.Count == 2)
                UpdateTwoFingers();
            else if (fingers.Count == 1 && !twoFingers)
                UpdateOneFinger(fingers[0]);
            else if (fingers.Count == 1 && fingers[0].up)
                Raise(On_TouchUp, EvtType.On_TouchUp, fingers[0]);
        }

        public void DoLateUpdate()
        {
            fingers.RemoveAll(f => f.up);
            if (fingers.Count == 0)
                twoFingers = false;
        }

        List<Touch> ReadTouches()
        {
            var list = new List<Touch>(Input.touches);
            if (list.Count > 0 || !enableSimulation || !(Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)))
                return list;
            Vector2 pos = Input.mousePosition;
            TouchPhase phase = Input.GetMouseButtonUp(0) ? TouchPhase.Ended : Input.GetMouseButtonDown(0) ? TouchPhase.Began : TouchPhase.Moved;
            list.Add(new Touch { fingerId = 0, position = pos, phase = phase });
            bool second = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.LeftControl);
            if (second || fingers.Exists(f => f.id == 1 && !f.up))
                list.Add(new Touch { fingerId = 1, position = new Vector2(Screen.width - pos.x, Screen.height - pos.y), phase = second ? phase : TouchPhase.Ended });
            return list;
        }

        void UpdateOneFinger(Finger f)
        {
            Vector2 moved = f.position - f.startPosition;
            if (!f.up)
                Raise(On_TouchDown, EvtType.On_TouchDown, f);
            if (!f.dragging && moved.magnitude > StationaryTolerance)
            {
                f.dragging = true;
                Raise(On_DragStart, EvtType.On_DragStart, f);
            }
            else if (f.dragging && f.deltaPosition != Vector2.zero)
                Raise(On_Drag, EvtType.On_Drag, f);
            if (!f.up)
                return;
            if (f.dragging)
                Raise(On_DragEnd, EvtType.On_DragEnd, f);
            Raise(On_TouchUp, EvtType.On_TouchUp, f);
            if (f.dragging || clock - f.startTime > longTapTime)
                return;
            bool isDouble = lastTapTime >= 0f && f.startTime - lastTapTime <= doubleTapTime && (f.position - lastTapPosition).magnitude <= StationaryTolerance;
            lastTapTime = isDouble ? -1f : clock;
            lastTapPosition = f.position;
            if (isDouble)
                Raise(On_DoubleTap, EvtType.On_DoubleTap, f);
            else
                Raise(On_SimpleTap, EvtType.On_SimpleTap, f);
        }

        void BeginTwoFingers()
        {
            if (fingers[0].dragging && !twoFingers)
                Raise(On_DragEnd, EvtType.On_DragEnd, fingers[0]);
            twoFingers = true;
            twisting = swiping2 = false;
            Vector2 v = fingers[1].position - fingers[0].position;
            startDistance = lastDistance = v.magnitude;
            lastAngle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
            startCenter = (fingers[0].position + fingers[1].position) * 0.5f;
        }

        void UpdateTwoFingers()
        {
            Finger a = fingers[0], b = fingers[1];
            Vector2 v = b.position - a.position;
            float distance = v.magnitude, angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
            Vector2 center = (a.position + b.position) * 0.5f;
            Gesture g = Make(EvtType.None, a, 2);
            g.position = center;
            g.startPosition = startCenter;
            g.deltaPosition = (a.deltaPosition + b.deltaPosition) * 0.5f;
            g.twoFingerDistance = distance;
            SetSwipe(g, center - startCenter);
            if (!a.up && !b.up)
                Raise2(On_TouchDown2Fingers, EvtType.On_TouchDown2Fingers, g);
            bool bothMove = a.deltaPosition != Vector2.zero && b.deltaPosition != Vector2.zero;
            if (bothMove && Vector2.Dot(a.deltaPosition.normalized, b.deltaPosition.normalized) >= swipeTolerance)
            {
                if (!swiping2 && (center - startCenter).magnitude > StationaryTolerance)
                {
                    swiping2 = true;
                    Raise2(On_SwipeStart2Fingers, EvtType.On_SwipeStart2Fingers, g);
                }
                else if (swiping2)
                    Raise2(On_Swipe2Fingers, EvtType.On_Swipe2Fingers, g);
            }
            else if (a.deltaPosition != Vector2.zero || b.deltaPosition != Vector2.zero)
            {
                float pinch = distance - lastDistance, twist = Mathf.DeltaAngle(lastAngle, angle);
                if (pinch != 0f)
                {
                    g.deltaPinch = Mathf.Abs(pinch);
                    Raise2(pinch < 0f ? On_PinchIn : On_PinchOut, pinch < 0f ? EvtType.On_PinchIn : EvtType.On_PinchOut, g);
                }
                if (twist != 0f)
                {
                    twisting = true;
                    g.twistAngle = twist;
                    Raise2(On_Twist, EvtType.On_Twist, g);
                }
            }
            lastDistance = distance;
            lastAngle = angle;
            if (!a.up && !b.up)
                return;
            g.deltaPinch = g.twistAngle = 0f;
            if (twisting)
                Raise2(On_TwistEnd, EvtType.On_TwistEnd, g);
            if (swiping2)
                Raise2(On_SwipeEnd2Fingers, EvtType.On_SwipeEnd2Fingers, g);
            twisting = swiping2 = false;
            Raise2(On_TouchUp2Fingers, EvtType.On_TouchUp2Fingers, g);
        }

        void Raise(TouchHandler handler, EvtType type, Finger f)
        {
            if (handler == null)
                return;
            Gesture g = Make(type, f, 1);
            SetSwipe(g, f.position - f.startPosition);
            handler(g);
        }

        void Raise2(TouchHandler handler, EvtType type, Gesture g)
        {
            if (handler == null)
                return;
            Gesture copy = (Gesture)g.Clone();
            copy.type = type;
            handler(copy);
        }

        Gesture Make(EvtType type, Finger f, int touchCount)
        {
            var g = new Gesture
            {
                type = type, fingerIndex = f.id, touchCount = touchCount, startPosition = f.startPosition, position = f.position,
                deltaPosition = f.deltaPosition, actionTime = clock - f.startTime, deltaTime = Time.deltaTime
            };
            if (autoSelect)
                g.pickedObject = PickObject(f.position);
            if (allowUIDetection && enableUIMode)
            {
                g.pickedUIElement = PickUI(f.position);
                g.isOverGui = g.pickedUIElement != null;
            }
            return g;
        }

        static void SetSwipe(Gesture g, Vector2 v)
        {
            g.swipeVector = v;
            g.swipeLength = v.magnitude;
            g.swipe = GetSwipe(v);
        }

        /// <summary>The nearest of the eight directions, by 45-degree sectors.</summary>
        static SwipeDirection GetSwipe(Vector2 v)
        {
            if (v == Vector2.zero)
                return SwipeDirection.None;
            int sector = Mathf.RoundToInt(Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg / 45f);
            SwipeDirection[] bySector = { SwipeDirection.Left, SwipeDirection.DownLeft, SwipeDirection.Down, SwipeDirection.DownRight,
                SwipeDirection.Right, SwipeDirection.UpRight, SwipeDirection.Up, SwipeDirection.UpLeft, SwipeDirection.Left };
            return bySector[sector + 4];
        }

        /// <summary>Restarts detection for a finger from where it is now (no drag, no tap pending).</summary>
        public static void ResetTouch(int fingerIndex)
        {
            Finger f = current == null ? null : current.fingers.Find(x => x.id == fingerIndex);
            if (f == null)
                return;
            f.startPosition = f.position;
            f.startTime = current.clock;
            f.dragging = false;
        }

        internal static GameObject PickObject(Vector2 position)
        {
            // This stub raycasts from Camera.main against all layers and returns the first hit.
            // EasyTouch instead picks through its own configured touch cameras and pickable
            // layers.
            Camera cam = Camera.main;
            RaycastHit hit;
            return cam != null && Physics.Raycast(cam.ScreenPointToRay(position), out hit) ? hit.collider.gameObject : null;
        }

        internal static GameObject PickUI(Vector2 position)
        {
            EventSystem es = EventSystem.current;
            if (es == null)
                return null;
            var results = new List<RaycastResult>();
            es.RaycastAll(new PointerEventData(es) { position = position }, results);
            return results.Count > 0 ? results[0].gameObject : null;
        }
    }
}

/*
 * Forwards touch gestures detected by EasyTouch to a single Lua global function. InitEasyTouch
 * takes the EasyTouch component from a given GameObject, sets its options and subscribes one
 * handler per gesture to EasyTouch's static events. The owner must then call Update and
 * DoLateUpdate each frame so EasyTouch is ticked. Each handler writes a label into the shared
 * fingerType field and calls CallLuaEventMethod. That method fetches and caches
 * TouchProxy_OnCSEvent, passes it the label and the Gesture, and clears the label; Dispose
 * releases the cached function and removes the subscriptions.
 */
using AlteZo;
using System;
using UnityEngine;
using XLua;
using HedgehogTeam.EasyTouch;

namespace AlteZo
{
    public class EasyTouchController : Singleton<EasyTouchController>,IDisposable
    {

        /// <summary>
        /// Stays null until InitEasyTouch runs; Update and DoLateUpdate test it, so ticking before
        /// initialization does nothing.
        /// </summary>
        EasyTouch easyTouch;
        /// <summary>
        /// Filled on the first gesture rather than at initialization, so the Lua global only has to
        /// exist by the time a gesture arrives; released in Dispose.
        /// </summary>
        LuaFunction luaFun;

        /// <summary>
        /// Static, so it is shared by every instance; it carries the label from a handler to
        /// CallLuaEventMethod and is empty between events.
        /// </summary>
        private static string fingerType = string.Empty;

        /// <summary>
        /// These strings are the first argument Lua receives and its only way to tell which gesture
        /// fired, so renaming one changes what the Lua side must match.
        /// </summary>
        const string FINGER_DOWN = "OnFingerDown";
        const string FINGER_UP = "OnFingerUp";
        const string FINGER_HELD_DOWN = "OnFingerHeldDown";
        const string FINGER_TAP = "OnFingerTap";
        const string FINGER_DOUBLETAP = "OnFingerDoubleTap";
        const string FINGER_UI_TAP = "OnFingerUITap";
        const string FINGER_SWIPE = "OnFingerSwipe";
        const string FINGER_SWIPE_UP = "OnFingerSwipeUp";
        const string FINGER_SWIPE_DOWN = "OnFingerSwipeDown";
        const string FINGER_SWIPE_LEFT = "OnFingerSwipeLeft";
        const string FINGER_SWIPE_RIGHT = "OnFingerSwipeRight";
        const string DRAG_START = "OnDragStart";
        const string DRAG_END = "OnDragEnd";
        const string DRAG = "OnDrag";
        const string SWIPE_START_2FINGERS = "OnSwipeStart2Fingers";
        const string SWIPE_END_2FINGERS = "OnSwipeEnd2Fingers";
        const string SWIPE_2FINGERS = "OnSwipe2Fingers";
        const string TOUCHDOWN_2FINGERS = "OnTouchDown2Fingers";
        const string TOUCHUP_2FINGERS = "OnTouchUp2Fingers";
        const string PINCH_START = "OnPinchStart";
        const string PINCH_END = "OnPinchEnd";
        const string PINCH_IN = "OnPinchIn";
        const string PINCH_OUT = "OnPinchOut";
        const string TWIST = "OnTwist";
        const string TWIST_END = "OnTwistEnd";


        /// <summary>
        /// gameMain must carry an EasyTouch component, or the next line throws; calling this twice
        /// adds every handler twice, so each gesture would then reach Lua twice.
        /// </summary>
        public void InitEasyTouch(GameObject gameMain)
        {
            easyTouch = gameMain.GetComponent<EasyTouch>();
            easyTouch.allowUIDetection = true;
            easyTouch.enabledNGuiMode = false;
            easyTouch.enableUIMode = false;
            easyTouch.autoUpdatePickedUI = true;
            easyTouch.enableRemote = false;
            easyTouch.autoSelect = true;
            easyTouch.enableSimulation = true;
            AddEvent();
        }

        /// <summary>
        /// 是否开启模拟多指
        /// </summary>
        /// <returns></returns>
        public bool GetEnableSimulation() {
            // Throws NullReferenceException if called before InitEasyTouch.
            return easyTouch.enableSimulation;
        }

        /// <summary>
        /// The events are static, so they hold a reference to this instance until RemoveEvent takes
        /// away each of the same sixteen handlers.
        /// </summary>
        private void AddEvent()
        {
            EasyTouch.On_TouchDown += OnTouchDownHandler;
            EasyTouch.On_TouchUp += OnTouchUpHandler;
            EasyTouch.On_SimpleTap += OnSimpleTapHandler;
            EasyTouch.On_DoubleTap += OnDoubleTapHandler;
            EasyTouch.On_PinchIn += OnPinchInHandler;
            EasyTouch.On_PinchOut += OnPinchOutHandler;
            EasyTouch.On_DragStart += OnDragStartHandler;
            EasyTouch.On_Drag += OnDragHandler;
            EasyTouch.On_DragEnd += OnDragEndHandler;
            EasyTouch.On_Twist += OnTwistHandler;
            EasyTouch.On_TwistEnd += OnTwistEndHandler;

            EasyTouch.On_SwipeStart2Fingers += OnSwipeStart2FingersHandler;
            EasyTouch.On_Swipe2Fingers += OnSwipe2FingersHandler;
            EasyTouch.On_SwipeEnd2Fingers += OnSwipeEnd2FingersHandler;
            EasyTouch.On_TouchDown2Fingers += OnTouchDown2FingersHandler;
            EasyTouch.On_TouchUp2Fingers += OnTouchUp2FingersHandler;

        }

        /// <summary>
        /// Removing a handler from an event it was never added to has no effect in C#, so Dispose
        /// still works when InitEasyTouch never ran.
        /// </summary>
        private void RemoveEvent()
        {

            EasyTouch.On_TouchDown -= OnTouchDownHandler;
            EasyTouch.On_TouchUp -= OnTouchUpHandler;
            EasyTouch.On_SimpleTap -= OnSimpleTapHandler;
            EasyTouch.On_DoubleTap -= OnDoubleTapHandler;
            EasyTouch.On_PinchIn -= OnPinchInHandler;
            EasyTouch.On_PinchOut -= OnPinchOutHandler;
            EasyTouch.On_DragStart -= OnDragStartHandler;
            EasyTouch.On_Drag -= OnDragHandler;
            EasyTouch.On_DragEnd -= OnDragEndHandler;
            EasyTouch.On_Twist -= OnTwistHandler;
            EasyTouch.On_TwistEnd -= OnTwistEndHandler;

            EasyTouch.On_SwipeStart2Fingers -= OnSwipeStart2FingersHandler;
            EasyTouch.On_Swipe2Fingers -= OnSwipe2FingersHandler;
            EasyTouch.On_SwipeEnd2Fingers -= OnSwipeEnd2FingersHandler;
            EasyTouch.On_TouchDown2Fingers -= OnTouchDown2FingersHandler;
            EasyTouch.On_TouchUp2Fingers -= OnTouchUp2FingersHandler;
        }

        public void Update(float deltaTime)
        {
            if(easyTouch != null) {
                // EasyTouch is advanced only through this call, so the owner must call Update once
                // per frame.
                easyTouch.Tick();
            }     

        }

        public override void Dispose()
        {
            // The function is released and nulled before the events are removed, so after a new
            // InitEasyTouch a gesture fetches it again instead of using a disposed reference.
            if (luaFun != null) {
                luaFun.Dispose();
                luaFun = null;
            }

            RemoveEvent();
            base.Dispose();

        }

        public void DoLateUpdate() {
            if(easyTouch != null) {
                easyTouch.DoLateUpdate();
            }
        }
        

        #region GestureHandler
        /// <summary>
        /// Every handler takes the same two steps; the label reaches Lua only through the static
        /// field, so setting it and calling CallLuaEventMethod must stay together.
        /// </summary>
        private void OnSwipeHandler(Gesture gesture)
        {
            fingerType = FINGER_SWIPE;
            CallLuaEventMethod(gesture);
        }

        private void OnDragStartHandler(Gesture gesture)
        {
            fingerType = DRAG_START;
            CallLuaEventMethod(gesture);
        }

        private void OnDragHandler(Gesture gesture)
        {
            fingerType = DRAG;
            CallLuaEventMethod(gesture);
        }

        private void OnDragEndHandler(Gesture gesture)
        {
            fingerType = DRAG_END;
            CallLuaEventMethod(gesture);
        }

        private void OnTwistHandler(Gesture gesture)
        {
            fingerType = TWIST;
            CallLuaEventMethod(gesture);
        }

        private void OnTwistEndHandler(Gesture gesture)
        {
            fingerType = TWIST_END;
            CallLuaEventMethod(gesture);
        }

        private void OnPinchOutHandler(Gesture gesture)
        {
            fingerType = PINCH_OUT;
            CallLuaEventMethod(gesture);
        }

        private void OnPinchInHandler(Gesture gesture)
        {
            fingerType = PINCH_IN;
            CallLuaEventMethod(gesture);
        }

        private void OnSimpleTapHandler(Gesture gesture)
        {
            fingerType = FINGER_TAP;
            CallLuaEventMethod(gesture);
        }

        private void OnDoubleTapHandler(Gesture gesture)
        {
            fingerType = FINGER_DOUBLETAP;
            CallLuaEventMethod(gesture);
        }

        private void OnTouchUpHandler(Gesture gesture)
        {
            fingerType = FINGER_UP;
            CallLuaEventMethod(gesture);
        }

        private void OnTouchDownHandler(Gesture gesture)
        {
            fingerType = FINGER_DOWN;
            CallLuaEventMethod(gesture);
        }

        private void OnSwipeStart2FingersHandler(Gesture gesture)
        {
            fingerType = SWIPE_START_2FINGERS;
            CallLuaEventMethod(gesture);
        }

        private void OnSwipe2FingersHandler(Gesture gesture)
        {
            fingerType = SWIPE_2FINGERS;
            CallLuaEventMethod(gesture);
        }

        private void OnSwipeEnd2FingersHandler(Gesture gesture)
        {
            fingerType = SWIPE_END_2FINGERS;
            CallLuaEventMethod(gesture);
        }

        private void OnTouchDown2FingersHandler(Gesture gesture)
        {
            fingerType = TOUCHDOWN_2FINGERS;
            CallLuaEventMethod(gesture);
        }

        private void OnTouchUp2FingersHandler(Gesture gesture)
        {
            fingerType = TOUCHUP_2FINGERS;
            CallLuaEventMethod(gesture);
        }

        #endregion

        private void CallLuaEventMethod(Gesture gesture)
        {

            // Looked up lazily; if the Lua global is not defined yet the result is null, the call
            // is skipped and the lookup is tried again on the next gesture.
            if (luaFun == null) {
                luaFun = Singleton<LuaEngine>.Instance.GetEnv().Global.Get<LuaFunction>("TouchProxy_OnCSEvent");
            }

            if(luaFun != null) {
             // Lua receives the label first and the EasyTouch Gesture object second.
             luaFun.Call(fingerType, gesture);
            }
            // Cleared even when no Lua function was found, so a label never carries over into the
            // next event.
            fingerType = string.Empty;

        }
    }

}

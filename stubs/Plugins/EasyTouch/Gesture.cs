// Stand-in for HedgehogTeam.EasyTouch.Gesture (EasyTouch plug-in), written from this project's callers.
using System;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    /// <summary>One detected gesture as EasyTouch raises it: finger positions in screen pixels and the gesture's values.</summary>
    public partial class Gesture : ICloneable
    {
        public int fingerIndex;
        public int touchCount;
        public Vector2 startPosition;
        public Vector2 position;
        public Vector2 deltaPosition;
        /// <summary>Seconds since the finger went down.</summary>
        public float actionTime;
        public float deltaTime;
        public GameObject pickedObject;
        public GameObject pickedUIElement;
        public bool isOverGui;
        public EasyTouch.SwipeDirection swipe;
        public float swipeLength;
        public Vector2 swipeVector;
        /// <summary>Change of the two-finger distance this frame, in pixels (always positive).</summary>
        public float deltaPinch;
        /// <summary>Change of the two-finger angle this frame, in degrees, positive counter-clockwise.</summary>
        public float twistAngle;
        public float twoFingerDistance;
        public EasyTouch.EvtType type = EasyTouch.EvtType.None;

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>The touch position on the plane z units in front of the main camera.</summary>
        public Vector3 GetTouchToWorldPoint(float z)
        {
            return Camera.main.ScreenToWorldPoint(new Vector3(position.x, position.y, z));
        }

        /// <summary>The touch position at the depth of the given world point.</summary>
        public Vector3 GetTouchToWorldPoint(Vector3 position3D)
        {
            Transform cam = Camera.main.transform;
            return GetTouchToWorldPoint(Vector3.Dot(position3D - cam.position, cam.forward));
        }

        public float GetSwipeOrDragAngle()
        {
            Vector2 v = swipeVector.normalized;
            return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
        }

        /// <summary>The position as a fraction of the screen size.</summary>
        public Vector2 NormalizedPosition()
        {
            return new Vector2(position.x / Screen.width, position.y / Screen.height);
        }

        public bool IsOverUIElement()
        {
            return EasyTouch.PickUI(position) != null;
        }

        public bool IsOverRectTransform(RectTransform tr, Camera camera = null)
        {
            return RectTransformUtility.RectangleContainsScreenPoint(tr, position, camera);
        }

        public GameObject GetCurrentFirstPickedUIElement(bool uGUIMode = false)
        {
            return EasyTouch.PickUI(position);
        }

        public GameObject GetCurrentPickedObject(bool anyHit = false)
        {
            return EasyTouch.PickObject(position);
        }

        /// <summary>Restarts EasyTouch's detection for this gesture's finger from its current position.</summary>
        public void Reset()
        {
            EasyTouch.ResetTouch(fingerIndex);
        }

        public int GetSwipeInt()
        {
            return (int)swipe;
        }
    }
}

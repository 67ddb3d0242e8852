/*
 * Turns pointer and touch input on a UI element into model callbacks. Single-pointer drags call
 * onPlayerUpDown or onDrag, depending on which axis dominates. Update drives scaling: the mouse
 * wheel in the editor, a two-finger pinch on a device. The Can setters gate each gesture, and
 * CanHandle must be set true before Update does anything.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using UnityEngine.UI;
using AlteZo;

public class UIComponentFor3D : EventTrigger
{
    public MaskableGraphic viewWidget;

    public Action<Vector2> onDrag;

    public Action<float> onPlayerScale;

    public Action<float> onPlayerUpDown;
    /// <summary>
    /// Stays true until a multi-touch frame has been processed, so the next pinch records a fresh
    /// baseline instead of jumping from old positions.
    /// </summary>
    bool firstPress = true;
    bool isCanUpDown = true;
    bool isCanScale = true;
    bool isCanRot = true;

    public bool CanUpDown
    {
        set { this.isCanUpDown = value; }
    }

    public bool CanScale
    {
        set { this.isCanScale = value; }
    }

    public bool CanRot
    {
        set { this.isCanRot = value; }
    }

    bool m_BCanHandle = false;
    public bool CanHandle
    {
        set { this.m_BCanHandle = value; }
    }

    /// <summary>
    /// Zeroes only the widget's local y, keeping x and z.
    /// </summary>
    public void Reset()
    {
        if (viewWidget != null)
            viewWidget.transform.localPosition = new Vector3(viewWidget.transform.localPosition.x, 0.0f, viewWidget.transform.localPosition.z);
    }

    bool m_isPressed;
    bool m_BDrag = false;

    public override void OnPointerDown(PointerEventData eventData)
    {
        m_isPressed = true;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        m_isPressed = false;
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        m_BDrag = false;
    }

    public override void OnDrag(PointerEventData eventData)
    {
        m_BDrag = true;
        // Multi-touch drags are left to the pinch handling in Update.
        if (Input.touchCount > 1)
            return;
        // For delta (2, -5) the vertical part dominates and onPlayerUpDown gets -5. For (5, 5) the
        // vertical part is not strictly larger, so onDrag gets the whole delta, as it also does
        // when up-down is off.
        if (isCanUpDown && onPlayerUpDown != null && Mathf.Abs(eventData.delta.y) > Mathf.Abs(eventData.delta.x))
            onPlayerUpDown(eventData.delta.y);
        else if (isCanRot && onDrag != null)
            onDrag(eventData.delta);
    }
    Vector2 oldPosition1 = new Vector2();
    Vector2 oldPosition2 = new Vector2();
    private void Update()
    {
        if (!m_BCanHandle)
            return;

        bool mouseDown = Input.GetMouseButtonDown(0);
        if (Application.isEditor)
        {
            // In the editor only the wheel is read: its y goes to onPlayerScale, and the touch
            // branch is skipped.
            if (Input.mouseScrollDelta != Vector2.zero)
            {
                if (isCanScale)
                {
                    if (onPlayerScale != null)
                    {
                        onPlayerScale(Input.mouseScrollDelta.y);
                    }
                }
            }
            return;
        }
        else
        {
            // Dropping below two touches re-arms firstPress, so the next pinch starts from new
            // positions.
            if (Input.touchCount <= 1)
            {
                firstPress = true;
                return;
            }

            if (m_isPressed)
            {
                UpdateDrag();
                firstPress = false;
            }
        }
    }

    /// <summary>
    /// The first two-finger frame only stores positions. Later frames where both touches moved
    /// report the change in finger distance, for example 100 px apart then 120 px gives +20.
    /// </summary>
    private void UpdateDrag()
    {
        if (!isCanScale)
        {
            return;
        }
        if (Input.touchCount > 1)
        {
            if (firstPress == false)
            {//上次已经是两个手指触屏
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    if (Input.GetTouch(1).phase == TouchPhase.Moved)
                    {
                        //获取这一次两个手指的位置
                        Vector2 tempPosition1 = Input.GetTouch(0).position;
                        Vector2 tempPosition2 = Input.GetTouch(1).position;
                        if (onPlayerScale != null)
                            onPlayerScale(Vector2.Distance(tempPosition1, tempPosition2) - Vector2.Distance(oldPosition1, oldPosition2));
                        oldPosition1 = tempPosition1;
                        oldPosition2 = tempPosition2;
                        return;
                    }
                }
            }
            // Also reached when both touches did not move, so a second finger landing resets the
            // baseline.
            if (Input.GetTouch(1).phase == TouchPhase.Began || firstPress)
            {
                Vector2 tempPosition1 = Input.GetTouch(0).position;
                Vector2 tempPosition2 = Input.GetTouch(1).position;
                oldPosition1 = tempPosition1;
                oldPosition2 = tempPosition2;
            }
        }
    }
}

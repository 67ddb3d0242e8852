/*
 * Lets one-finger drags either pan a ground target or orbit the camera, and keeps that target
 * inside a rectangle on the XZ plane. Enter reads the speeds from CameraCommonArgs and finds the
 * target by name. Input then moves the target along the camera's yaw or turns the camera through
 * the state machine. Tick refreshes the distance and places the camera every frame.
 */
using UnityEngine;
using AlteZo;

/// <summary>
/// 自由控制摄像机状态
/// </summary>
public class CCamState_Common : CCamState_Base
{
    private float moveSpeed;
    private float rotateSpeed;

    private GameObject moveTarget;

    /// <summary>
    /// The bounds start at 0. Until SetDragLimitArea is called, LimitPosition pins moveTarget to x = 0 and
    /// z = 0.
    /// </summary>
    private float boundMinX;
    private float boundMaxX;
    private float boundMinZ;
    private float boundMaxZ;

    public CCamState_Common(CCameraStateMachine context) : base(CamState.Common, context)
    {
    }

    public override void Enter(CamStateArgsBase args)
    {
        base.Enter(args);
        // Args must be a CameraCommonArgs; otherwise the cast gives null and the next line throws.
        var _args = args as CameraCommonArgs;
        moveSpeed = _args.MoveSpeed;
        rotateSpeed = _args.RotateSpeed;

        // When GameObject.Find returns null, Move does nothing.
        moveTarget = GameObject.Find(_args.FindName);
    }

    public override void Exit()
    {
        base.Exit();
    }

    public override bool Tick(float delta)
    {
        CameraCommData.RecalculateRealDistance();

        UpdateRotation();
        // The isSlow value left by the last input decides whether this frame eases or snaps.
        context.UpdateDis(false, isSlow);

        return false;
    }

    /// <summary>
    /// 位置调整
    /// </summary>
    private void UpdateRotation()
    {
    
    }

    public override void SetDragData(float xDelta, float yDelta, int touchCount, int swipeInt, int mouseBtnInt)
    {
        // Live dragging snaps the camera. SetDragEnd and zoom switch it back to easing.
        isSlow = false;
        if (touchCount == 1)
        {
            if (mouseBtnInt == 1)
            {
                // moveSpeed is applied here, not again inside Move.
                Move(xDelta * moveSpeed, yDelta * moveSpeed);
            }else
            {
                // Any button other than 1 orbits the camera. That includes the default -1 the
                // proxy passes for touch.
                context.ChangeCamRotate(xDelta * rotateSpeed, yDelta * rotateSpeed);
            }
          
        }
    }

    /// <summary>
    /// 预留接口, 限制拖动范围
    /// </summary>
    /// <param name="minX"></param>
    /// <param name="maxX"></param>
    /// <param name="minZ"></param>
    /// <param name="maxZ"></param>
    public override void SetDragLimitArea(float minX, float maxX, float minZ, float maxZ)
    {
        boundMinX = minX;
        boundMaxX = maxX;
        boundMinZ = minZ;
        boundMaxZ = maxZ;
    }

    /// <summary>
    /// 场景可活动区域限制
    /// 用四个边界值来控制视野移动的最大X, Z和最小X, Z
    /// </summary>
    /// <param name="trNeedLimit"></param>
    public void LimitPosition(Transform trNeedLimit)
    {
        // Only x and z are clamped; the height is kept.
        trNeedLimit.position = new Vector3(Mathf.Clamp(trNeedLimit.position.x, boundMinX, boundMaxX), trNeedLimit.position.y, Mathf.Clamp(trNeedLimit.position.z, boundMinZ, boundMaxZ));
    }

    /// <summary>
    /// 左右,上下移动(以找到moveTarget点为基准)
    /// </summary>
    /// <param name="xDelta"></param>
    /// <param name="yDelta"></param>
    public void Move(float xDelta, float yDelta)
    {

        // Only yaw is used, so panning stays level. For example, at yaw 0 with xDelta 2 and
        // deltaTime 0.02 the target moves -0.04 on x.
        Quaternion rotation = Quaternion.Euler(0, CameraCommData.XCurrentAngle, 0);

        if (moveTarget)
        {
            //+=号左侧为目标值
            moveTarget.transform.localPosition += rotation * new Vector3(-xDelta, 0, -yDelta) * Time.deltaTime;
            // Clamping after every step keeps the target inside the bounds even when one step
            // overshoots them.
            LimitPosition(moveTarget.transform);
        }
    }

    public override void SetDragEnd(float xDelta, float yDelta, int touchCount, int swipeInt, int mouseBtnInt)
    {
        isSlow = true;
        // Button 1 pans, so its release adds no rotation. Other releases apply the last delta
        // without rotateSpeed.
        if (touchCount == 1 && mouseBtnInt != 1)
        {
            context.ChangeCamRotate(xDelta, yDelta);
        }
    }

    public override void SetSwipeData(float xDelta, float yDelta)
    {
        isSlow = false;
        // Swipes always pan, whichever button started them.
        Move(xDelta * moveSpeed, yDelta * moveSpeed);
    }

    public override void SetSwipeEndData(float xDelta, float yDelta)
    {

    }



    public override void ChangeCameraDistance()
    {
        isSlow = true;
    }
}

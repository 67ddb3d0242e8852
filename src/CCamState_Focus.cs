/*
 * Auto-orbit state. After WaitTime seconds without input the camera yaws by XDelta each frame, and
 * a drag or zoom restarts the wait. Tick refreshes the distance, applies that frame's rotation and
 * then positions the camera.
 */
using UnityEngine;
using AlteZo;

/// <summary>
/// 战斗环顾状态
/// </summary>
public class CCamState_Focus : CCamState_Base
{
    /// <summary>
    /// 左右转动时间
    /// </summary>
    private float _waitTime = 3f;
    private float _xDelta;
    private float _curWaitTime;

    private float rotateSpeed;

    public CCamState_Focus(CCameraStateMachine context) : base(CamState.Focus,context)
    {
       
    }

    public override void Enter(CamStateArgsBase args)
    {
        base.Enter(args);
        var _args = args as CameraFocusArgs;
        _curWaitTime = 0;
        // Replaces the 3-second field default, so args must be a CameraFocusArgs.
        _waitTime = _args.WaitTime;
        _xDelta = _args.XDelta;
        rotateSpeed = _args.RotateSpeed;
    }

    public override void Exit()
    {
        base.Exit();
        _curWaitTime = 0;
    }

    public override bool Tick(float delta)
    {
        CameraCommData.RecalculateRealDistance();

        UpdateRotation();
        context.UpdateDis(false, isSlow);

        return false;
    }

    /// <summary>
    /// 位置调整
    /// </summary>
    private void UpdateRotation()
    {
        // The timer advances by the frame time, not by the delta passed to Tick.
        _curWaitTime += Time.deltaTime;
        if (_curWaitTime >= _waitTime)
        {
            // Yaw grows by XDelta × xSpeed × deltaTime. For example, 0.5 × 200 × 0.02 gives 1
            // degree per frame. Pitch stays unchanged.
            context.ChangeCamRotate(_xDelta, 0);
        }
        else
        {
            // Zero deltas leave both angles unchanged.
            context.ChangeCamRotate(0, 0);
        }
    }

    public override void SetDragData(float xDelta, float yDelta, int touchCount, int swipeInt, int mouseBtnInt)
    {
        if(touchCount == 1)
        {
            _curWaitTime = 0f;
            context.ChangeCamRotate(xDelta * rotateSpeed, yDelta * rotateSpeed);
            isSlow = false;
        }
    }

    public override void SetDragEnd(float xDelta, float yDelta, int touchCount, int swipeInt, int mouseBtnInt) {
        if (touchCount == 1) {
            _curWaitTime = 0f;
            context.ChangeCamRotate(xDelta, yDelta);
            // The release eases the camera into place and restarts the idle wait.
            isSlow = true;
        }
    }

    public override void SetTwistData(float angle)
    {

    }

    public override void ChangeCameraDistance()
    {
        isSlow = true;
        _curWaitTime = 0;
    }
}

/*
 * Free camera state. One-finger drags with button 1, and twists, turn only the yaw. Other
 * one-finger drags move a named target in the camera's view plane. Tick eases the camera toward
 * its goal every frame.
 */
using AlteZo;
using UnityEngine;

/// <summary>
/// 摄像机自由状态
/// </summary>
public class CCamState_Free : CCamState_Base
{
    private float moveSpeed;
    private float rotateSpeed;

    private GameObject moveTarget;
    public CCamState_Free(CCameraStateMachine context) : base(CamState.Free, context)
    {

    }

    public override void Enter(CamStateArgsBase args)
    {
        base.Enter(args);
        var _args = args as CameraFreeArgs;
        moveSpeed = _args.MoveSpeed;
        rotateSpeed = _args.RotateSpeed;
        // When GameObject.Find returns null, Move does nothing.
        moveTarget = GameObject.Find(_args.FindName);
    }

    public override bool Tick(float delta)
    {
        context.UpdateDis(false,true);
        return false;
    }

    public override void SetDragData(float xDelta, float yDelta, int touchCount, int swipeInt, int mouseBtnInt)
    {
        if (touchCount == 1)
        {
            // Button 1 turns yaw only. Any other input moves moveTarget.
            if (mouseBtnInt == 1)
            {
                context.ChangeCamRotate(xDelta * rotateSpeed, 0);
            }else
            {
                Move(xDelta * moveSpeed, yDelta * moveSpeed);
            }
        }
    }

    public void Move(float xDelta, float yDelta)
    {
        // Pitch is included along with yaw, so moves follow the camera's tilted screen plane
        // rather than the ground.
        var rotation = Quaternion.Euler(CameraCommData.YCurrentAngle, CameraCommData.XCurrentAngle, 0);
        
        if (moveTarget)
        {
            // moveSpeed was already applied by the caller.
            moveTarget.transform.position += rotation * new Vector3(-xDelta, -yDelta, 0) * Time.deltaTime;
        }
    }

    public override void SetTwistData(float angle)
    {
        // Twists change only yaw; pitch is left unchanged.
        context.ChangeCamRotate(angle * rotateSpeed, 0);
    }
}

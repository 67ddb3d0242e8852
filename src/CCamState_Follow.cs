/*
 * Keeps the camera orbiting its host with eased placement every frame. Any drag turns it, whatever
 * the finger count or button, scaled by RotateSpeed from CameraFollowArgs.
 */
using UnityEngine;
using AlteZo;

public class CCamState_Follow : CCamState_Base
{
    private float rotateSpeed;
    public CCamState_Follow(CCameraStateMachine context) : base(CamState.Follow,context)
    {
    }

    public override void Enter(CamStateArgsBase args)
    {
        base.Enter(args);
        var _args = args as CameraFollowArgs;
        rotateSpeed = _args.RotateSpeed;
    }

    public override bool Tick(float delta)
    {
        context.UpdateDis(false, true);

        return false;
    }

    public override void SetDragData(float xDelta, float yDelta, int touchCount, int swipeInt, int mouseBtnInt)
    {
        context.ChangeCamRotate(xDelta * rotateSpeed, yDelta * rotateSpeed);
    }
}

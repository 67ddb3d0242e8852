/*
 * Owns one instance of each camera state, routes ticks and input to the current one, and turns the
 * shared angles, offsets and distance in CameraCommData into the camera root's pose. ChangeState
 * always exits the old state before entering the new one with its args; None leaves no state
 * active. States call back into UpdateDis and ChangeCamRotate. The angles therefore live in
 * CameraCommData, while this class computes a position behind the look point.
 */
using System.Collections.Generic;
using AlteZo;
using UnityEngine;

public class CCameraStateMachine
{
    //当前相机状态
    private CCamState_Base curState = null;

    public Transform RootTran => _camRoot;

    public void Dispose()
    {
        // UpdateDis and Inertia write to this root, so they need it to be set.
        _camRoot = null;
    }
    
    /// <summary>
    /// Filled once in the constructor with Focus, Free, Follow and Common, so None has no entry.
    /// </summary>
    private Dictionary<CamState, CCamState_Base> allStates = new Dictionary<CamState, CCamState_Base>();

    private Transform _camRoot;

    public Transform target;
    public float minDistanceToTarget;
    /// <summary>
    /// Bounds for the pan offsets in Move. They default to the full float range, so nothing is
    /// clamped until they are set.
    /// </summary>
    public float xMinRangeLimit = float.MinValue;
    public float xMaxRangeLimit = float.MaxValue;
    public float yMinRangeLimit = float.MinValue;
    public float yMaxRangeLimit = float.MaxValue;
    public float zMinRangeLimit = float.MinValue;
    public float zMaxRangeLimit = float.MaxValue;
    public float maxDistanceToTarget = 10;
    /// <summary>
    /// Multipliers in ChangeCamRotate: xSpeed scales yaw input and ySpeed scales pitch input.
    /// </summary>
    public float xSpeed = 200;
    public float ySpeed = 120;
    public float scaleSpeed = 4;
    public float xMoveSpeed = 40;
    public float yMoveSpeed = 40;
    /// <summary>
    /// Easing rate. Each eased frame closes deltaTime × lerpSpeed of the gap, for example 0.02 × 5
    /// = 10%.
    /// </summary>
    public float lerpSpeed = 5;
    private float xMoveStep;
    private float yMoveStep;

    public CCameraStateMachine(Transform camRoot,float xLimit)
    {
        _camRoot = camRoot;
        //初始化所有状态
        allStates.Add(CamState.Focus, new CCamState_Focus(this));
        allStates.Add(CamState.Free, new CCamState_Free(this));
        allStates.Add(CamState.Follow, new CCamState_Follow(this));
        allStates.Add(CamState.Common, new CCamState_Common(this));
    }

    public void LateUpdate(float delta)
    {
        if (curState != null)
        {
            if (curState.Tick(delta))
            {
                // True raises the Lua callback, reporting that the state ended from its own Tick.
                ExitCurState(true);
            }
        }
    }

    /// <summary>
    /// 切换状态
    /// </summary>
    /// <param name="newState"></param>
    /// <param name="args"></param>
    public void ChangeState(CamState newState,CamStateArgsBase args)
    {
        // Passing false means external switches do not trigger the Lua callback.
        ExitCurState(false);

        if (newState != CamState.None)
        {
            // Every kind except None has an entry. An integer cast from the proxy outside the enum
            // throws KeyNotFoundException here.
            curState = allStates[newState];
            // The base Enter resets CameraCommData.X and Y before the state reads its args.
            curState.Enter(args);
        }
    }

    /// <summary>
    /// 获取当前状态值
    /// </summary>
    /// <returns></returns>
    public CamState GetCurState()
    {
        if(curState == null)
        {
            return CamState.None;
        }
        return curState.Type;
    }

    public void SetDragData(float xDelta, float yDelta,int touchCount,int swipeInt, int mouseBtnInt)
    {
        // Input is dropped while no state is active.
        if(curState != null)
        {
            curState.SetDragData(xDelta,yDelta,touchCount,swipeInt,mouseBtnInt);
        }
    }

    public void SetDragLimitArea(float minX, float maxX, float minZ, float maxZ)
    {
        if (curState != null)
        {
            curState.SetDragLimitArea(minX, maxX, minZ, maxZ);
        }
    }

    public void SetDragEnd(float xDelta, float yDelta, int touchCount, int swipeInt, int mouseBtnInt)
    {
        if (curState != null)
        {
            curState.SetDragEnd(xDelta, yDelta, touchCount, swipeInt, mouseBtnInt);
        }
    }

    public void SetSwipeData(float xDelta, float yDelta)
    {
        if (curState != null)
        {
            curState.SetSwipeData(xDelta,yDelta);
        }
    }

    public void SetSwipeEndData(float xDelta, float yDelta)
    {
        if (curState != null)
        {
            curState.SetSwipeEndData(xDelta, yDelta);
        }
    }

    public void SetTwistData(float angle)
    {
        if (curState != null)
        {
            curState.SetTwistData(angle);
        }
    }

    public void ExitCurState(bool notifyLua)
    {
        if(curState != null)
        {
            curState.Exit();
            // curState is cleared before the callback, so GetCurState reports None inside it.
            curState = null;

            if (notifyLua)
            {
                // The ?. skips the call when the lookup yields null.
                LuaEngine.Instance.GetEnv().Global.Get<XLua.LuaFunction>("LCameraManager.CurStateOver")?.Call();
            }
        }
    }

    public void UpdateDis(bool flash = false, bool isSlow = true)
    {
        // Euler takes pitch first, then yaw: YCurrentAngle turns about X and XCurrentAngle about
        // Y.
        var localRotation = Quaternion.Euler(CameraCommData.YCurrentAngle, CameraCommData.XCurrentAngle, 0);
        // Places the camera RealDistance behind the look point, shifted by the pan offsets. For
        // example, angles 0, offsets 0, distance 10 and look point (0,2,0) give (0,2,-10).
        var localPosition = localRotation * new Vector3(CameraCommData.X, CameraCommData.Y, -CameraCommData.RealDistance) + CameraCommData.LootPos;
        // flash snaps to the goal pose whatever isSlow says.
        if (flash)
        {
            _camRoot.rotation = localRotation;
            _camRoot.position = localPosition;
        }
        else
        {
            if (isSlow)
            {
                // Lerp closes a fraction of the gap each frame; a t above 1 is clamped, which
                // makes it a snap.
                _camRoot.rotation = Quaternion.Lerp(_camRoot.rotation, localRotation, Time.deltaTime * lerpSpeed);
                _camRoot.position = Vector3.Lerp(_camRoot.position, localPosition, Time.deltaTime * lerpSpeed);
            }
            else
            {
                _camRoot.rotation = localRotation;
                _camRoot.position = localPosition;
            }
        }

        
    }

    /// <summary>
    /// 惯性左右移动
    /// </summary>
    public void Inertia()
    {
        // Same goal pose as UpdateDis, but easing is always applied.
        var localRotation = Quaternion.Euler(CameraCommData.YCurrentAngle, CameraCommData.XCurrentAngle, 0);
        var localPosition = localRotation * new Vector3(CameraCommData.X, CameraCommData.Y, -CameraCommData.RealDistance) + CameraCommData.LootPos;
            _camRoot.rotation = Quaternion.Lerp(_camRoot.rotation, localRotation, Time.deltaTime * lerpSpeed);
            _camRoot.position = Vector3.Lerp(_camRoot.position, localPosition, Time.deltaTime * lerpSpeed);

    }

    /// <summary>
    /// 左右移动
    /// </summary>
    /// <param name="xDelta"></param>
    /// <param name="yDelta"></param>
    public void Move(float xDelta, float yDelta)
    {
        // A positive delta lowers the offset. For example, xDelta 1, deltaTime 0.02 and speed 40
        // give a step of -0.8.
        xMoveStep = -xDelta * Time.deltaTime * xMoveSpeed;
        yMoveStep = -yDelta * Time.deltaTime * yMoveSpeed;
        CameraCommData.X += xMoveStep;
        // Clamped after each step, so the offset never leaves the range.
        CameraCommData.X = Mathf.Clamp(CameraCommData.X, xMinRangeLimit, xMaxRangeLimit);
        CameraCommData.Y += yMoveStep;
        CameraCommData.Y = Mathf.Clamp(CameraCommData.Y, yMinRangeLimit, yMaxRangeLimit);
    }

    /// <summary>
    /// 改变相机朝向
    /// </summary>
    /// <param name="xAngle"></param>
    /// <param name="yAngle"></param>
    public void ChangeCamRotate(float xAngle, float yAngle)
    {
        // Yaw adds and pitch subtracts, so positive y input lowers pitch. Pitch then passes the
        // clamp in the YCurrentAngle setter; yaw has no bound.
        CameraCommData.XCurrentAngle += xAngle * xSpeed * Time.deltaTime;
        CameraCommData.YCurrentAngle -= yAngle * ySpeed * Time.deltaTime;
    }
    public void ChangeCamRotateEnd(float xAngle, float yAngle) {
        // Same calculation as ChangeCamRotate.
        CameraCommData.XCurrentAngle += xAngle * xSpeed * Time.deltaTime;
        CameraCommData.YCurrentAngle -= yAngle * ySpeed * Time.deltaTime;
    }

    /// <summary>
    /// 改变相机位置
    /// </summary>
    /// <param name="distanceOffset"></param>
    public void ReCalcCameraDistance(float distanceOffset)
    {
        // The Distance setter clamps to MinDis..MaxDis. For example, 9 plus an offset of 3 with a
        // max of 10 gives 10.
        CameraCommData.Distance += distanceOffset;

        if (curState != null)
        {
            // Lets the state switch to easing or reset its timers after a zoom.
            curState.ChangeCameraDistance();
        }
    }
}

#region
/// <summary>
/// Empty base so ChangeState can accept any state's args. Each state casts to the type it expects.
/// </summary>
public class CamStateArgsBase
{
}

public class CameraFreeArgs : CamStateArgsBase
{
    public float MoveSpeed;
    public float RotateSpeed;
    /// <summary>
    /// Name passed to GameObject.Find to locate the object this state moves.
    /// </summary>
    public string FindName;

    public CameraFreeArgs(float moveSpeed, float rotateSpeed,string findName)
    {
        MoveSpeed = moveSpeed;
        RotateSpeed = rotateSpeed;
        FindName = findName;
    }
}

public class CameraFocusArgs : CamStateArgsBase
{
    /// <summary>
    /// Seconds without input before the focus state starts auto-rotating.
    /// </summary>
    public float WaitTime;
    /// <summary>
    /// Yaw input applied each frame once auto-rotation has started.
    /// </summary>
    public float XDelta;
    public float RotateSpeed;

    public CameraFocusArgs(float waitTime,float xDelta,float rotateSpeed)
    {
        WaitTime = waitTime;
        XDelta = xDelta;
        RotateSpeed = rotateSpeed;
    }
}

public class CameraCommonArgs : CamStateArgsBase
{
    public float MoveSpeed;
    public float RotateSpeed;
    public string FindName;

    public CameraCommonArgs(float moveSpeed, float rotateSpeed, string findName)
    {
        MoveSpeed = moveSpeed;
        RotateSpeed = rotateSpeed;
        FindName = findName;
    }
}

public class CameraFollowArgs : CamStateArgsBase
{
    public float RotateSpeed;

    public CameraFollowArgs(float rotateSpeed)
    {
        RotateSpeed = rotateSpeed;
    }
}
#endregion

/*
 * Defines the camera state kinds and the base for every state. The state machine calls Enter with
 * its args on a switch, Tick every LateUpdate and Exit on leaving. The input hooks do nothing
 * unless a state overrides them.
 */
using UnityEngine;

public enum CamState
{
    None = 0,  //无
    Focus,  //战斗环顾状态
    Free,  //自由控制摄像机
    Follow,  //跟随
    DragMove, //拖拽移动相机
    Common,  //固定状态，用于非战斗
}

/// <summary>
/// 摄像机状态基类
/// </summary>
public abstract class CCamState_Base
{
    /// <summary>
    /// 状态类型
    /// </summary>
    public CamState Type { get; protected set; }
    /// <summary>
    /// 状态机
    /// </summary>
    protected CCameraStateMachine context;

    /// <summary>
    /// States pass this to UpdateDis. True eases the camera toward its goal pose and false snaps it
    /// there.
    /// </summary>
    public bool isSlow = false;

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="state">状态类型</param>
    /// <param name="_context">状态机</param>
    public CCamState_Base(CamState state, CCameraStateMachine _context)
    {
        Type = state;
        context = _context;
    }

    public virtual void Enter(CamStateArgsBase args)
    {
        // Clears the shared pan offsets so each new state starts centred on the look point.
        CameraCommData.X = 0;
        CameraCommData.Y = 0;
    }

    public virtual void Exit()
    {
      
    }

    /// <summary>
    /// Returning true makes the state machine exit this state and raise the Lua callback.
    /// </summary>
    public abstract bool Tick(float delta);

    public virtual void SetDragData(float xDelta,float yDelta, int touchCount, int swipeInt, int mouseBtnInt)
    {

    }

    public virtual void SetDragEnd(float xDelta, float yDelta, int touchCount, int swipeInt, int mouseBtnInt) {
        
    }
    public virtual void SetDragLimitArea(float minX, float maxX, float minZ, float maxZ) {

    }

    public virtual void SetTwistData(float angle) 
    {
        
    }

    public virtual void SetSwipeData(float xDelta, float yDelta)
    {

    }

    public virtual void SetSwipeEndData(float xDelta, float yDelta) {

    }

    public virtual void ChangeCameraDistance() { }
}

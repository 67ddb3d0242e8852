using AlteZo;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// 摄像机代理
/// </summary>
public class CCameraProxy
{
    /// <summary>
    /// 初始化相机数据, 该方法需要在相机主体创建之后打开游戏世界时调用一次
    /// </summary>
    /// <param name="camRoot">相机根节点, 如果有特效, 既放在摄像机根节点</param>
    /// <param name="fieldOfView">视野</param>
    /// <param name="near">近截面位置</param>
    /// <param name="far">远截面位置</param>
    /// <param name="minDis"></param>
    /// <param name="maxDis"></param>
    /// <param name="xLimit">主机 x轴坐标</param>
    public static void Init(Transform camRoot, float fieldOfView, float near, float far, float minDis, float maxDis, float xLimit)
    {
        // Must run once the camera root exists and before any state ticks, because UpdateDis
        // writes to this root's transform.
        CCameraManager.Instance.Init(camRoot, fieldOfView, near, far,  minDis, maxDis, xLimit);
    }

    /// <summary>
    /// 设置相机跟随的主机以及相关数据
    /// </summary>
    /// <param name="host"></param>
    /// <param name="hostHeight"></param>
    /// <param name="distance">相机跟随距离</param>
    public static void SetCameraData(Transform host, float hostHeight, float distance)
    {
        CCameraManager.Instance.SetCameraData(host, hostHeight, distance);
    }

    /// <summary>
    /// 设置相机朝向
    /// </summary>
    /// <param name="targetPos"></param>
    /// <param name="targetEuler">x为绕y轴旋转角度，y为绕x昼旋转角度</param>
    /// <param name="distance"></param>
    public static void SetCameraTarget(Vector3 targetPos, Vector2 targetEuler, float distance)
    {
        // targetEuler.x becomes the pitch (the first Euler component in UpdateDis) and is clamped
        // to yMinLimit..yMaxLimit. targetEuler.y becomes the yaw and is not clamped.
        CameraCommData.YCurrentAngle = targetEuler.x;
        CameraCommData.XCurrentAngle = targetEuler.y;
        // Distance is clamped to MinDis..MaxDis as it is stored. Nothing moves here; the active
        // state's next Tick moves the camera.
        CameraCommData.Distance = distance;
    }

    /// <summary>
    /// 获取主摄像机
    /// </summary>
    /// <returns></returns>
    public static Camera GetMainCamera()
    {
        return CCameraManager.Instance.GetMainCameraComp();
    }

    /// <summary>
    /// 重新计算相机的实际位置，主要用于缩放
    /// </summary>
    /// <param name="distanceOffset"></param>
    public static void ReCalcCameraDistance(float distanceOffset)
    {
        CCameraManager.Instance.ReCalcCameraDistance(distanceOffset);
    }

    public static void ChangeCamRotate(float xAngle, float yAngle)
    {
        CCameraManager.Instance.ChangeCamRotate(xAngle,yAngle);
    }

    public static void SetCameraEnabled(bool enabled)
    {
        CCameraManager.Instance.SetCameraEnabled(enabled);
    }
    
    #region 切换相机状态
    /// <summary>
    /// 切换相机
    /// </summary>
    /// <param name="intState">相机状态</param>
    /// <param name="args">状态参数</param>
    public static void ChangeState(int intState,CamStateArgsBase args)
    {
        // intState is cast to CamState (Focus 1, Free 2, Follow 3, Common 5). Only these four have
        // an instance registered. args must be the matching Create*Args type, because each state
        // casts with "as" and reads the result at once.
        CCameraManager.Instance.ChangeState((CamState)intState, args);
    }
  
    /// <summary>
    /// 退出相机状态
    /// </summary>
    public static void ExitCurState()
    {
        // Leaving through here does not call the script layer. Only a state whose Tick returns
        // true takes that path.
        CCameraManager.Instance.ChangeState(CamState.None,null);
    }

    /// <summary>
    /// 获取相机对于目标的距离
    /// </summary>
    /// <returns></returns>
    public static float GetCameraCommDistance() {
        return CameraCommData.Distance;
    }

    /// <summary>
    /// 设置跟随模式需要的参数, 并设置相机状态为 Follow
    /// </summary>
    /// <param name="follow"></param>
    /// <param name="targetEuler"></param>
    /// <param name="distance"></param>
    /// <param name="flash">是否跳转到目标点</param>
    public static void SetFollow(Transform follow, Vector2 targetEuler, float distance, bool flash = true)
    {
        // Only the shared data is written here. The active state is left as it is, and Follow must
        // still be chosen through ChangeState.
        CameraCommData.Host = follow;
        CameraCommData.YCurrentAngle = targetEuler.x;
        CameraCommData.XCurrentAngle = targetEuler.y;
        CameraCommData.Distance = distance;
        // With flash, the root jumps straight to the target pose. Without it, the active state's
        // Tick eases it there.
        if(flash)
            CCameraManager.Instance.UpdateDis(flash);
    }
    #endregion

    #region 参数控制
    /// <summary>
    /// 设置Y轴初始偏移值
    /// </summary>
    /// <param name="yOffset"></param>
    public static void SetYOffset(float yOffset)
    {
        CameraCommData.YOffset = yOffset;
    }

    /// <summary>
    /// 碰撞检测
    /// </summary>
    /// <param name="isCircle"></param>
    public static void SetIsCircle(bool isCircle)
    {
        // The setter recomputes RealDistance from the current Distance.
        CameraCommData.IsCircle = isCircle;

        if (isCircle)
        {
            CCameraManager.Instance.AddRaycastLayer(SceneLayer.Layer_Water);
        }
        else
        {
            CCameraManager.Instance.RemoveRaycastLayer(SceneLayer.Layer_Water);
        }
    }
    
    /// <summary>
    /// 设置视野远截面
    /// </summary>
    /// <param name="far"></param>
    public static void SetFarClipPlane(float far)
    {
        CCameraManager.Instance.SetFarClipPlane(far);
    }
    
    /// <summary>
    /// 设置镜头最大距离
    /// </summary>
    /// <param name="maxDis"></param>
    public static void SetMaxDis(float maxDis)
    {
        // Setting a limit re-clamps the current Distance straight away. For example, Distance 30
        // with a new max of 20 becomes 20.
        CameraCommData.MaxDis = maxDis;
    }
    
    /// <summary>
    /// 设置镜头最小距离
    /// </summary>
    /// <param name="minDis"></param>
    public static void SetMinDis(float minDis)
    {
        CameraCommData.MinDis = minDis;
    }

    /// <summary>
    /// 设置镜头最大和最小距离
    /// </summary>
    /// <param name="minDis"></param>
    /// <param name="maxDis"></param>
    public static void SetDistanceLimit(float minDis, float maxDis)
    {
        // Each setter re-clamps Distance in turn, so the new minimum is applied while the old
        // maximum is still in place.
        SetMinDis(minDis);
        SetMaxDis(maxDis);
    }

    /// <summary>
    /// 设置拖动数据
    /// </summary>
    /// <param name="offsetX">x偏移</param>
    /// <param name="offsetY">y偏移</param>
    /// <param name="touchCount">手指个数</param>
    /// <param name="swipe">是否滑动拖动</param>
    public static void SetDragData(float offsetX, float offsetY,int touchCount, int swipe, int mouseBtnInt = -1)
    {
        // mouseBtnInt -1 means no mouse button. The states only test for 1: Common pans on 1, Free
        // rotates on 1.
        CCameraManager.Instance.SetDragData(offsetX, offsetY,touchCount,swipe, mouseBtnInt);
    }

    /// <summary>
    /// 设置镜头移动范围限制,在上下均为正数时,需保 minZ >= maxZ; 
    /// </summary>
    /// <param name="minX"></param>
    /// <param name="maxX"></param>
    /// <param name="minZ"></param>
    /// <param name="maxZ"></param>
    public static void SetDragLimitArea(float minX, float maxX, float minZ,float maxZ)
    {
        // Only the active state receives this, and only Common stores it. With no active state,
        // the call is dropped. The stored bounds stay on the reused Common instance across exits.
        CCameraManager.Instance.SetDragLimitArea(minX, maxX, minZ, maxZ);
    }

    /// <summary>
    /// 设置拖动数据--结束
    /// </summary>
    /// <param name="offsetX">x偏移</param>
    /// <param name="offsetY">y偏移</param>
    /// <param name="touchCount">手指个数</param>
    /// <param name="swipe">是否滑动拖动</param>
    public static void SetDragEnd(float offsetX, float offsetY, int touchCount, int swipe, int mouseBtnInt = -1)
    {
        CCameraManager.Instance.SetDragEnd(offsetX, offsetY, touchCount, swipe, mouseBtnInt);
    }

    /// <summary>
    /// 设置拖动数据
    /// </summary>
    /// <param name="angle">旋转角度</param>
    public static void SetTwistData(float angle)
    {
        CCameraManager.Instance.SetTwistData(angle);
    }

    /// <summary>
    /// 惯性拖动
    /// </summary>
    /// <param name="offsetX"></param>
    /// <param name="offsetY"></param>
    public static void SetSwipeData(float offsetX, float offsetY) 
    {
        CCameraManager.Instance.SetSwipeData(offsetX, offsetY);
    }

    /// <summary>
    /// 惯性拖动--结束
    /// </summary>
    /// <param name="offsetX"></param>
    /// <param name="offsetY"></param>
    public static void SetSwipeEndData(float offsetX, float offsetY)
    {
        CCameraManager.Instance.SetSwipeEndData(offsetX, offsetY);
    }

    /// <summary>
    /// 设置y角度限制
    /// </summary>
    /// <param name="minAngle"></param>
    /// <param name="maxAngle"></param>
    public static void SetAngleLimit(float minAngle, float maxAngle)
    {
        // New limits apply on the next pitch assignment. The current pitch is not re-clamped.
        CameraCommData.yMinLimit = minAngle;
        CameraCommData.yMaxLimit = maxAngle;
    }
    #endregion

    #region 创建参数 
    /// <summary>
    /// Factories so the script layer can build state arguments without constructing C# types
    /// itself.
    /// </summary>
    public static CameraFocusArgs CreateFocusArgs(float waitTime, float xDelta,float rotateSpeed)
    {
        return new CameraFocusArgs(waitTime, xDelta, rotateSpeed);
    }
    public static CameraFreeArgs CreateFreeArgs(float moveSpeed, float rotateSpeed, string name)
    {
        return new CameraFreeArgs(moveSpeed, rotateSpeed, name);
    }
    public static CameraFollowArgs CreateFollowArgs(float rotateSpeed)
    {
        return new CameraFollowArgs(rotateSpeed);
    }

    public static CameraCommonArgs CreateCommonArgs(float moveSpeed, float rotateSpeed, string name)
    {
        return new CameraCommonArgs(moveSpeed, rotateSpeed, name);
    }
    #endregion
}

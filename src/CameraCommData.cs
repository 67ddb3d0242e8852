/*
 * Holds the camera's shared static state: orbit angles, preset and effective distance, pan offsets
 * and the followed host. Setters enforce limits as values arrive. Pitch is clamped to
 * yMinLimit..yMaxLimit and distance to MinDis..MaxDis. Each distance change refreshes
 * RealDistance, which the state machine reads when placing the camera.
 */
using UnityEngine;
using AlteZo;

/// <summary>
/// 摄像机状态机参数
/// </summary>
public class CameraCommData
{
    /// <summary>
    /// 获取中心目标
    /// </summary>
    public static Transform Host;
    /// <summary>
    /// Y轴初始偏移值
    /// </summary>
    public static float YOffset = 0f;
    public static float OffsetT = 0.80999994f;
    private static float _distance = 0f;
    private static float _minDis = 0f;
    private static float _maxDis = 1000f;

    private static float _xCurrentAngle;
    private static float _yCurrentAngle;
    private static bool _isCircle = false;

    /// <summary>
    /// Limits used by the YCurrentAngle setter. Changing them does not re-clamp the stored angle.
    /// </summary>
    public static float yMinLimit = -50f;
    public static float yMaxLimit = 90f;

    public static float X;
    public static float Y;

    /// <summary>
    /// 是否慢速启动
    /// </summary>
    public static bool IsSlowAction = false;

    /// <summary>
    /// 最小距离限制
    /// </summary>
    public static float MinDis
    {
        set
        {
            _minDis = value;

            // Reassigning the current distance re-clamps it. For example, a distance of 20 becomes
            // 15 when MaxDis is set to 15.
            Distance = _distance;
        }

        get
        {
            return _minDis;
        }
    }

    /// <summary>
    /// 最大距离限制
    /// </summary>
    public static float MaxDis
    {
        set
        {
            _maxDis = value;

            Distance = _distance;
        }

        get
        {
            return _maxDis;
        }
    }

    /// <summary>
    /// 碰撞检测
    /// </summary>
    public static bool IsCircle
    {
        set
        {
            // There is no getter; setting it stores the flag and refreshes RealDistance.
            _isCircle = value;
            RecalculateRealDistance();
        }
    }

    /// <summary>
    /// 预设镜头距离
    /// </summary>
    public static float Distance
    {
        get  { return _distance; }
        set
        {
            _distance = Mathf.Clamp(value, MinDis, MaxDis);
            // Zero sets RealDistance directly. Any other value copies the clamped distance.
            if (_distance == 0)
            {
                RealDistance = 0;
            }
            else
            {
                RecalculateRealDistance();
            }
        }
    }

    /// <summary>
    /// 相机实际位置
    /// </summary>
    public static float RealDistance
    {
        get;
        private set;
    }

    /// <summary>
    /// 相机跟随宿主目标的朝向向量
    /// </summary>
    public static Vector3 LootPos
    {
        get
        {
            if (Host == null)
            {
                // Logs an error and falls back to the world origin so callers still get a
                // position.
                AlteZo.Logger.LogError("CameraCommData->Host has not init!");
                return Vector3.zero;
            }
            Vector3 tempPos = Host.position;
            // Raises the look point YOffset above the host's pivot.
            tempPos.y += YOffset;
            return tempPos;
        }
    }

    /// <summary>
    /// 相机宿主目标的底部位置
    /// </summary>
    public static Vector3 HostBottomPos
    {
        get
        {
            if (Host == null)
            {
                AlteZo.Logger.LogError("CameraCommData->Host has not init!");
                return Vector3.zero;
            }
            return Host.position;
        }
    }
    /// <summary>
    /// 计算实际位置的算法
    /// </summary>
    public static void RecalculateRealDistance()
    {
        // The effective distance currently equals the preset distance.
        RealDistance = _distance;
    }

    /// <summary>
    /// 绕Y轴旋转角度
    /// </summary>
    public static float XCurrentAngle
    {
        set { 
            _xCurrentAngle = value; 
        }
        get
        {
            return _xCurrentAngle;
        }
    }

    /// <summary>
    /// 绕X轴旋转角度
    /// </summary>
    public static float YCurrentAngle
    {
        set
        {
            // Every assignment clamps. With limits -50..90, setting 120 stores 90.
            _yCurrentAngle = ClampAngle(value, yMinLimit, yMaxLimit);
        }
        get
        {
            return _yCurrentAngle;
        }
    }

    public static float ClampAngle(float angle, float min, float max)
    {
        // Only one turn is removed, so -400 becomes -40. The final clamp still bounds the result.
        if (angle < -360)
        {
            angle += 360;
        }

        if (angle > 360)
        {
            angle -= 360;
        }

        return Mathf.Clamp(angle, min, max);
    }
}

/*
 * Singleton that holds the game camera and one CCameraStateMachine built over a camera root. Init
 * must run first: until then, every call forwarded to the state machine does nothing, and the
 * camera setters skip a null camera. Init and Dispose both exit the current state with false and
 * dispose the old machine. Distance limits and the followed host are stored in the shared
 * CameraCommData statics, not in this instance.
 */
using AlteZo;
using UnityEngine;

/// <summary>
/// Owns the game camera under the camera root and the one CCameraStateMachine that moves that root.
/// </summary>
public class CCameraManager : Singleton<CCameraManager>
{
    /// <summary>
    /// Stays null before Init, or when Init finds no Camera; every method that uses it checks for
    /// null.
    /// </summary>
    private Camera m_camera;
    private CCameraStateMachine m_stateMachine;

    public void Init(Transform camRoot, float fieldOfView, float near, float far, float minDis, float maxDis, float xLimit)
    {
        // When Init runs again, the old machine exits its state and is disposed before it is
        // replaced, so only the new machine receives the forwarded calls.
        if (m_stateMachine != null)
        {
            m_stateMachine.ExitCurState(false);
            m_stateMachine.Dispose();
        }
        // The machine is created before the camera lookup. If no Camera is found, forwarding still
        // works, but field of view, clip planes, MinDis and MaxDis are not set.
        m_stateMachine = new CCameraStateMachine(camRoot, xLimit);

        // The camera sits on the root or below it (effects hang on the root too).
        m_camera = camRoot.GetComponentInChildren<Camera>();
        if (m_camera == null)
        {
            AlteZo.Logger.LogError("CCameraManager.Init: no Camera under " + camRoot.name);
            return;
        }
        m_camera.fieldOfView = fieldOfView;
        m_camera.nearClipPlane = near;
        m_camera.farClipPlane = far;

        CameraCommData.MinDis = minDis;
        CameraCommData.MaxDis = maxDis;
    }

    /// <summary>
    /// Writes only to the CameraCommData statics, so it works even before Init.
    /// </summary>
    public void SetCameraData(Transform host, float hostHeight, float distance)
    {
        CameraCommData.Host = host;
        CameraCommData.YOffset = hostHeight;
        CameraCommData.Distance = distance;
    }

    public Camera GetMainCameraComp()
    {
        return m_camera;
    }

    public void SetCameraEnabled(bool enabled)
    {
        if (m_camera != null)
            m_camera.enabled = enabled;
    }

    public void SetFarClipPlane(float far)
    {
        if (m_camera != null)
            m_camera.farClipPlane = far;
    }

    /// <summary>
    /// Lets the camera's event raycasts hit the given layer.
    /// </summary>
    public void AddRaycastLayer(int layer)
    {
        // Example: layer 8 ORs in 1 << 8 = 256; the bits of the other layers are left as they
        // were.
        if (m_camera != null)
            m_camera.eventMask |= 1 << layer;
    }

    public void RemoveRaycastLayer(int layer)
    {
        // Clears only that layer's bit; removing a layer that is not in the mask changes nothing.
        if (m_camera != null)
            m_camera.eventMask &= ~(1 << layer);
    }

    public void ChangeState(CamState state, CamStateArgsBase args)
    {
        m_stateMachine?.ChangeState(state, args);
    }

    public void UpdateDis(bool flash)
    {
        m_stateMachine?.UpdateDis(flash);
    }

    public void ReCalcCameraDistance(float distanceOffset)
    {
        m_stateMachine?.ReCalcCameraDistance(distanceOffset);
    }

    public void ChangeCamRotate(float xAngle, float yAngle)
    {
        m_stateMachine?.ChangeCamRotate(xAngle, yAngle);
    }

    public void SetDragData(float xDelta, float yDelta, int touchCount, int swipe, int mouseBtnInt)
    {
        m_stateMachine?.SetDragData(xDelta, yDelta, touchCount, swipe, mouseBtnInt);
    }

    public void SetDragLimitArea(float minX, float maxX, float minZ, float maxZ)
    {
        m_stateMachine?.SetDragLimitArea(minX, maxX, minZ, maxZ);
    }

    public void SetDragEnd(float xDelta, float yDelta, int touchCount, int swipe, int mouseBtnInt)
    {
        m_stateMachine?.SetDragEnd(xDelta, yDelta, touchCount, swipe, mouseBtnInt);
    }

    public void SetTwistData(float angle)
    {
        m_stateMachine?.SetTwistData(angle);
    }

    public void SetSwipeData(float xDelta, float yDelta)
    {
        m_stateMachine?.SetSwipeData(xDelta, yDelta);
    }

    public void SetSwipeEndData(float xDelta, float yDelta)
    {
        m_stateMachine?.SetSwipeEndData(xDelta, yDelta);
    }

    /// <summary>
    /// Called from Boot.LateUpdate; does nothing before Init.
    /// </summary>
    public void LateUpdate(float delta)
    {
        m_stateMachine?.LateUpdate(delta);
    }

    /// <summary>
    /// The order is: exit the state, dispose the machine, drop the references, then call
    /// base.Dispose last. Singleton's Dispose forgets the instance, so the next Instance creates a
    /// fresh manager that needs Init again.
    /// </summary>
    public override void Dispose()
    {
        if (m_stateMachine != null)
        {
            m_stateMachine.ExitCurState(false);
            m_stateMachine.Dispose();
            m_stateMachine = null;
        }
        m_camera = null;
        // Only Host is cleared; MinDis, MaxDis, YOffset and Distance keep their last values in
        // CameraCommData.
        CameraCommData.Host = null;
        base.Dispose();
    }
}

/// <summary>
/// Static tuning values for turning, vertically dragging and scaling the UI 3D model.
/// </summary>
public class UI3DParam
{
    public static float rotateSpeed = 0.7f;
    public static float modleRotateSpeed = -0.3f;
    public static float UpDownDragFactor = 1.0f;
    public static float minScale = 0.8f;
    public static float maxScale = 1.513f;
    public static float scaleStep = -0.1f;
}

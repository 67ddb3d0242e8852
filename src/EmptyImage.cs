using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty Image used to be a Raycast tatget
/// </summary>
public class EmptyImage : Graphic, ICanvasRaycastFilter
{
    protected override void Awake()
    {
        base.Awake();
        color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// No vertices are emitted, so nothing draws, while raycasts still hit the rect.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }

    public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return true;
    }
}

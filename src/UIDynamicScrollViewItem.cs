using UnityEngine;

/// <summary>
/// One recyclable row (or column) of a UIDynamicScrollView; it sits on the root of an item prefab.
/// </summary>
public class UIDynamicScrollViewItem : MonoBehaviour
{
    /// <summary>Index of the data shown, -1 while pooled.</summary>
    public int ItemIndex = -1;
    /// <summary>Serial number handed out by the pool on each reuse.</summary>
    public int ItemId = -1;
    public string ItemPrefabName;
    /// <summary>Gap after the item along the scroll direction.</summary>
    public float Padding;
    /// <summary>Offset across the scroll direction.</summary>
    public float StartPosOffset;
    public UIDynamicScrollView ParentListView;

    RectTransform mCachedRectTransform;

    public RectTransform CachedRectTransform
    {
        get
        {
            if (mCachedRectTransform == null)
                mCachedRectTransform = GetComponent<RectTransform>();
            return mCachedRectTransform;
        }
    }

    /// <summary>
    /// Height in a vertical list, width in a horizontal one.
    /// </summary>
    public float ItemSize
    {
        get
        {
            Rect rect = CachedRectTransform.rect;
            return ParentListView == null || ParentListView.IsVertList ? rect.height : rect.width;
        }
    }

    public float ItemSizeWithPadding => ItemSize + Padding;
}

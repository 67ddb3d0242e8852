using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A list on a ScrollRect that shows only the items near its viewport. Each item comes from
/// onGetItemByIndex (which takes it from NewListViewItem) and goes back to its prefab's ItemPool
/// once it scrolls away. With mItemSnapEnable the nearest item eases onto the viewport's snap point.
/// The viewport and content are pivoted at the list's start corner, so the content's local
/// position is 0 at the start and grows (TopToBottom, RightToLeft) or shrinks (the others) along it.
/// </summary>
public class UIDynamicScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public class SnapData
    {
        public SnapStatus mSnapStatus = SnapStatus.NoTargetSet;
        public int mSnapTargetIndex = -1;
        /// <summary>Move of the content that brings the target onto the snap point, and the part done.</summary>
        public float mTargetSnapVal;
        public float mCurSnapVal;

        public void Clear()
        {
            mSnapStatus = SnapStatus.NoTargetSet;
            mSnapTargetIndex = -1;
            mTargetSnapVal = 0;
            mCurSnapVal = 0;
        }
    }

    public List<ItemPrefabConfData> mItemPrefabDataList = new List<ItemPrefabConfData>();
    public ListItemArrangeType mArrangeType = ListItemArrangeType.TopToBottom;
    public bool mItemSnapEnable;
    /// <summary>Snap points as fractions of the viewport's and the item's rect, (0,0) bottom-left.</summary>
    public Vector2 mViewPortSnapPivot = Vector2.zero;
    public Vector2 mItemSnapPivot = Vector2.zero;
    public Action<UIDynamicScrollView, UIDynamicScrollViewItem> mOnSnapNearestChanged;
    public Action<UIDynamicScrollView, UIDynamicScrollViewItem> mOnSnapItemFinished;

    protected ScrollRect mScrollRect;
    protected RectTransform mContainerTrans;
    protected RectTransform mViewPortRectTransform;
    /// <summary>The shown items, by ascending ItemIndex without gaps.</summary>
    protected List<UIDynamicScrollViewItem> mItemList = new List<UIDynamicScrollViewItem>();
    protected Vector3[] mItemWorldCorners = new Vector3[4];
    protected Vector3[] mViewPortRectLocalCorners = new Vector3[4];
    protected Vector3 mLastSnapCheckPos;
    /// <summary>Frames in which the nearest item is checked even though the content did not move.</summary>
    protected int mLeftSnapUpdateExtraCount = 1;
    protected int mCurSnapNearestItemIndex = -1;
    protected SnapData mCurSnapData = new SnapData();
    protected bool mIsDraging;
    protected float mSmoothDumpVel;
    protected float mSmoothDumpRate = 0.3f;
    protected float mSnapFinishThreshold = 0.01f;
    protected float mSnapVecThreshold = 145f;

    float mDistanceForRecycle0 = 300;
    float mDistanceForNew0 = 200;
    float mDistanceForRecycle1 = 300;
    float mDistanceForNew1 = 200;
    float mItemDefaultWithPaddingSize = 20;
    Dictionary<string, ItemPool> mItemPoolDict = new Dictionary<string, ItemPool>();
    /// <summary>Size with padding of each index once it was shown, -1 before.</summary>
    List<float> mItemSizeList = new List<float>();
    float mKnownSizeSum;
    int mKnownSizeCount;
    int mItemTotalCount;
    Func<UIDynamicScrollView, int, UIDynamicScrollViewItem> mOnGetItemByIndex;
    bool mListViewInited;

    public bool IsVertList
    {
        get { return mArrangeType == ListItemArrangeType.TopToBottom || mArrangeType == ListItemArrangeType.BottomToTop; }
    }

    void Awake()
    {
        CacheComponents();
    }

    void CacheComponents()
    {
        if (mContainerTrans != null)
            return;
        mScrollRect = GetComponent<ScrollRect>();
        mContainerTrans = mScrollRect.content;
        mViewPortRectTransform = mScrollRect.viewport != null ? mScrollRect.viewport : (RectTransform)transform;
    }

    public virtual void InitListView(int itemTotalCount, Func<UIDynamicScrollView, int, UIDynamicScrollViewItem> onGetItemByIndex, UIDynamicScrollViewInitParam initParam = null)
    {
        if (initParam != null)
        {
            mDistanceForRecycle0 = initParam.mDistanceForRecycle0;
            mDistanceForNew0 = initParam.mDistanceForNew0;
            mDistanceForRecycle1 = initParam.mDistanceForRecycle1;
            mDistanceForNew1 = initParam.mDistanceForNew1;
            mSmoothDumpRate = initParam.mSmoothDumpRate;
            mSnapFinishThreshold = initParam.mSnapFinishThreshold;
            mSnapVecThreshold = initParam.mSnapVecThreshold;
            mItemDefaultWithPaddingSize = initParam.mItemDefaultWithPaddingSize;
        }
        CacheComponents();
        mScrollRect.horizontal = !IsVertList;
        mScrollRect.vertical = IsVertList;
        Vector2 corner = mArrangeType == ListItemArrangeType.BottomToTop ? Vector2.zero
            : mArrangeType == ListItemArrangeType.RightToLeft ? Vector2.one : new Vector2(0, 1);
        // Keep the viewport where it is while moving its pivot.
        mViewPortRectTransform.anchoredPosition += Vector2.Scale(corner - mViewPortRectTransform.pivot, mViewPortRectTransform.sizeDelta);
        mViewPortRectTransform.pivot = corner;
        mContainerTrans.anchorMin = corner;
        mContainerTrans.anchorMax = corner;
        mContainerTrans.pivot = corner;
        if (mItemPoolDict.Count == 0)
        {
            foreach (var conf in mItemPrefabDataList)
            {
                if (conf.mItemPrefab == null || mItemPoolDict.ContainsKey(conf.mItemPrefab.name))
                    continue;
                var pool = new ItemPool();
                pool.Init(conf.mItemPrefab, conf.mPadding, conf.mStartPosOffset, conf.mInitCreateCount, mContainerTrans);
                mItemPoolDict.Add(conf.mItemPrefab.name, pool);
            }
        }
        mOnGetItemByIndex = onGetItemByIndex;
        mListViewInited = true;
        SetListItemCount(itemTotalCount, true);
    }

    /// <summary>
    /// Takes an item of the named prefab from its pool, for onGetItemByIndex to fill and return.
    /// </summary>
    public UIDynamicScrollViewItem NewListViewItem(string itemPrefabName)
    {
        ItemPool pool;
        if (!mItemPoolDict.TryGetValue(itemPrefabName, out pool))
        {
            AlteZo.Logger.LogError("UIDynamicScrollView.NewListViewItem: no item prefab named " + itemPrefabName);
            return null;
        }
        UIDynamicScrollViewItem item = pool.GetItem();
        item.ParentListView = this;
        RectTransform rt = item.CachedRectTransform;
        rt.anchorMin = mContainerTrans.pivot;
        rt.anchorMax = mContainerTrans.pivot;
        rt.pivot = mContainerTrans.pivot;
        return item;
    }

    /// <summary>
    /// Changes the number of items; every shown item is asked for again. resetPos scrolls back to the start.
    /// </summary>
    public void SetListItemCount(int itemCount, bool resetPos = true)
    {
        mItemTotalCount = itemCount;
        while (mItemSizeList.Count > itemCount)
        {
            SetItemSize(mItemSizeList.Count - 1, -1);
            mItemSizeList.RemoveAt(mItemSizeList.Count - 1);
        }
        while (mItemSizeList.Count < itemCount)
            mItemSizeList.Add(-1);
        RecycleAllItem();
        if (resetPos)
        {
            mScrollRect.StopMovement();
            mContainerTrans.anchoredPosition = Vector2.zero;
        }
        mCurSnapData.Clear();
        mCurSnapNearestItemIndex = -1;
        mLeftSnapUpdateExtraCount = 1;
        UpdateListView();
        ClearTmpRecycledItems();
    }

    /// <summary>
    /// Asks onGetItemByIndex again for every shown item, e.g. after their data changed.
    /// </summary>
    public void RefreshAllShownItem()
    {
        RecycleAllItem();
        UpdateListView();
        ClearTmpRecycledItems();
    }

    public UIDynamicScrollViewItem GetShownItemByItemIndex(int itemIndex)
    {
        if (mItemList.Count == 0)
            return null;
        int i = itemIndex - mItemList[0].ItemIndex;
        return i >= 0 && i < mItemList.Count ? mItemList[i] : null;
    }

    void Update()
    {
        if (!mListViewInited)
            return;
        UpdateListView();
        if (IsVertList)
            UpdateSnapVertical();
        else
            UpdateSnapHorizontal();
        ClearTmpRecycledItems();
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        mIsDraging = true;
        mCurSnapData.Clear();
    }

    public virtual void OnDrag(PointerEventData eventData)
    {
        mIsDraging = true;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        mIsDraging = false;
        mLeftSnapUpdateExtraCount = 1;
    }

    #region items
    /// <summary>Distance of the viewport's start edge from the content's start.</summary>
    float ScrollPos
    {
        get
        {
            Vector2 p = mContainerTrans.anchoredPosition;
            switch (mArrangeType)
            {
                case ListItemArrangeType.TopToBottom: return p.y;
                case ListItemArrangeType.BottomToTop: return -p.y;
                case ListItemArrangeType.LeftToRight: return -p.x;
                default: return p.x;
            }
        }
    }

    float SizeAt(int index)
    {
        float size = mItemSizeList[index];
        if (size >= 0)
            return size;
        return mKnownSizeCount > 0 ? mKnownSizeSum / mKnownSizeCount : mItemDefaultWithPaddingSize;
    }

    void SetItemSize(int index, float size)
    {
        float old = mItemSizeList[index];
        if (old >= 0)
        {
            mKnownSizeSum -= old;
            mKnownSizeCount--;
        }
        if (size >= 0)
        {
            mKnownSizeSum += size;
            mKnownSizeCount++;
        }
        mItemSizeList[index] = size;
    }

    /// <summary>Distance of an item's start from the content's start (index == count gives the content size).</summary>
    float ItemStart(int index)
    {
        float pos = 0;
        for (int i = 0; i < index; i++)
            pos += SizeAt(i);
        return pos;
    }

    int IndexAt(float pos)
    {
        float end = 0;
        for (int i = 0; i < mItemTotalCount; i++)
        {
            end += SizeAt(i);
            if (end > pos)
                return i;
        }
        return mItemTotalCount - 1;
    }

    /// <summary>
    /// Recycles the items that went far out of the viewport, adds the ones that came near it and lays them out.
    /// </summary>
    void UpdateListView()
    {
        mViewPortRectTransform.GetLocalCorners(mViewPortRectLocalCorners);
        foreach (var shown in mItemList)
            SetItemSize(shown.ItemIndex, shown.ItemSizeWithPadding);
        Rect vp = mViewPortRectTransform.rect;
        float begin = ScrollPos;
        float end = begin + (IsVertList ? vp.height : vp.width);
        while (mItemList.Count > 0 && ItemStart(mItemList[0].ItemIndex + 1) < begin - mDistanceForRecycle0)
            RecycleAt(0);
        while (mItemList.Count > 0 && ItemStart(mItemList[mItemList.Count - 1].ItemIndex) > end + mDistanceForRecycle1)
            RecycleAt(mItemList.Count - 1);
        if (mItemList.Count == 0 && mItemTotalCount > 0)
            AddItem(IndexAt(begin - mDistanceForNew0), false);
        while (mItemList.Count > 0)
        {
            int first = mItemList[0].ItemIndex;
            if (first <= 0 || ItemStart(first) <= begin - mDistanceForNew0 || !AddItem(first - 1, true))
                break;
        }
        while (mItemList.Count > 0)
        {
            int last = mItemList[mItemList.Count - 1].ItemIndex;
            if (last >= mItemTotalCount - 1 || ItemStart(last + 1) >= end + mDistanceForNew1 || !AddItem(last + 1, false))
                break;
        }

        float pos = mItemList.Count > 0 ? ItemStart(mItemList[0].ItemIndex) : 0;
        foreach (var item in mItemList)
        {
            float cross = item.StartPosOffset;
            switch (mArrangeType)
            {
                case ListItemArrangeType.TopToBottom: item.CachedRectTransform.anchoredPosition = new Vector2(cross, -pos); break;
                case ListItemArrangeType.BottomToTop: item.CachedRectTransform.anchoredPosition = new Vector2(cross, pos); break;
                case ListItemArrangeType.LeftToRight: item.CachedRectTransform.anchoredPosition = new Vector2(pos, -cross); break;
                default: item.CachedRectTransform.anchoredPosition = new Vector2(-pos, -cross); break;
            }
            pos += item.ItemSizeWithPadding;
        }
        float total = ItemStart(mItemTotalCount);
        mContainerTrans.sizeDelta = IsVertList ? new Vector2(vp.width, total) : new Vector2(total, vp.height);
    }

    bool AddItem(int index, bool atFront)
    {
        UIDynamicScrollViewItem item = mOnGetItemByIndex(this, index);
        if (item == null)
            return false;
        item.ItemIndex = index;
        item.ParentListView = this;
        SetItemSize(index, item.ItemSizeWithPadding);
        if (atFront)
            mItemList.Insert(0, item);
        else
            mItemList.Add(item);
        mLeftSnapUpdateExtraCount = 1;
        return true;
    }

    void RecycleAt(int i)
    {
        UIDynamicScrollViewItem item = mItemList[i];
        mItemList.RemoveAt(i);
        item.ItemIndex = -1;
        ItemPool pool;
        if (mItemPoolDict.TryGetValue(item.ItemPrefabName ?? "", out pool))
            pool.RecycleItem(item);
        else
            Destroy(item.gameObject);
    }

    void RecycleAllItem()
    {
        while (mItemList.Count > 0)
            RecycleAt(mItemList.Count - 1);
    }

    /// <summary>Items recycled this frame and not taken again are hidden now.</summary>
    void ClearTmpRecycledItems()
    {
        foreach (var pool in mItemPoolDict.Values)
            pool.ClearTmpRecycledItem();
    }
    #endregion

    #region snap
    protected virtual void UpdateSnapVertical(bool immediate = false)
    {
        UpdateSnap(true, immediate);
    }

    protected virtual void UpdateSnapHorizontal(bool immediate = false)
    {
        UpdateSnap(false, immediate);
    }

    /// <summary>
    /// Picks the shown item whose snap point is nearest the viewport's, then eases the content until they meet.
    /// </summary>
    void UpdateSnap(bool vertical, bool immediate)
    {
        if (!mItemSnapEnable || mItemList.Count == 0)
            return;
        Vector3 pos = mContainerTrans.localPosition;
        bool check = vertical ? pos.y != mLastSnapCheckPos.y : pos.x != mLastSnapCheckPos.x;
        mLastSnapCheckPos = pos;
        if (!check && mLeftSnapUpdateExtraCount > 0)
        {
            mLeftSnapUpdateExtraCount--;
            check = true;
        }
        if (check)
        {
            UIDynamicScrollViewItem nearest = null;
            float minDis = float.MaxValue;
            foreach (var item in mItemList)
            {
                float dis = Mathf.Abs(GetSnapDistance(item, vertical));
                if (dis < minDis)
                {
                    minDis = dis;
                    nearest = item;
                }
            }
            int prevIndex = mCurSnapNearestItemIndex;
            mCurSnapNearestItemIndex = nearest.ItemIndex;
            if (nearest.ItemIndex != prevIndex && mOnSnapNearestChanged != null)
                mOnSnapNearestChanged(this, nearest);
        }
        if (!CanSnap())
        {
            ClearSnapData();
            return;
        }
        UpdateCurSnapData();
        if (mCurSnapData.mSnapStatus != SnapStatus.SnapMoving)
            return;
        mScrollRect.StopMovement();
        float oldSnapVal = mCurSnapData.mCurSnapVal;
        mCurSnapData.mCurSnapVal = Mathf.SmoothDamp(oldSnapVal, mCurSnapData.mTargetSnapVal, ref mSmoothDumpVel, mSmoothDumpRate);
        float dt = mCurSnapData.mCurSnapVal - oldSnapVal;
        if (immediate || Mathf.Abs(mCurSnapData.mTargetSnapVal - mCurSnapData.mCurSnapVal) < mSnapFinishThreshold)
        {
            dt = mCurSnapData.mTargetSnapVal - oldSnapVal;
            mCurSnapData.mSnapStatus = SnapStatus.SnapMoveFinish;
            UIDynamicScrollViewItem item = GetShownItemByItemIndex(mCurSnapData.mSnapTargetIndex);
            if (item != null && mOnSnapItemFinished != null)
                mOnSnapItemFinished(this, item);
        }
        if (vertical)
            pos.y += dt;
        else
            pos.x += dt;
        mContainerTrans.localPosition = pos;
    }

    /// <summary>
    /// How far the content must move along the list so that the item's snap point meets the viewport's.
    /// </summary>
    float GetSnapDistance(UIDynamicScrollViewItem item, bool vertical)
    {
        RectTransform rt = item.CachedRectTransform;
        Rect ir = rt.rect;
        Vector3 itemPt = mViewPortRectTransform.InverseTransformPoint(rt.TransformPoint(ir.min + Vector2.Scale(ir.size, mItemSnapPivot)));
        Rect vr = mViewPortRectTransform.rect;
        Vector2 vpPt = vr.min + Vector2.Scale(vr.size, mViewPortSnapPivot);
        return vertical ? vpPt.y - itemPt.y : vpPt.x - itemPt.x;
    }

    /// <summary>
    /// No snapping while dragging, while the scroll rect still moves fast, or when everything fits.
    /// </summary>
    protected bool CanSnap()
    {
        if (mIsDraging)
            return false;
        Rect content = mContainerTrans.rect;
        Rect vp = mViewPortRectTransform.rect;
        if (IsVertList ? content.height <= vp.height : content.width <= vp.width)
            return false;
        return Mathf.Abs(IsVertList ? mScrollRect.velocity.y : mScrollRect.velocity.x) <= mSnapVecThreshold;
    }

    protected void ClearSnapData()
    {
        mCurSnapData.Clear();
    }

    /// <summary>
    /// Aims the snap at the nearest item: a new nearest item restarts the move towards it, but a move
    /// dropped to NoTargetSet (out of range) is not restarted towards the same item.
    /// </summary>
    protected void UpdateCurSnapData()
    {
        SnapData data = mCurSnapData;
        if (mItemList.Count == 0)
        {
            data.Clear();
            return;
        }
        if (data.mSnapStatus == SnapStatus.SnapMoving || data.mSnapStatus == SnapStatus.SnapMoveFinish)
        {
            if (mCurSnapNearestItemIndex < 0 || data.mSnapTargetIndex == mCurSnapNearestItemIndex)
                return;
            data.mSnapStatus = SnapStatus.NoTargetSet;
        }
        if (data.mSnapStatus == SnapStatus.NoTargetSet)
        {
            if (GetShownItemByItemIndex(mCurSnapNearestItemIndex) == null || data.mSnapTargetIndex == mCurSnapNearestItemIndex)
                return;
            data.mSnapTargetIndex = mCurSnapNearestItemIndex;
            data.mSnapStatus = SnapStatus.TargetHasSet;
        }
        UIDynamicScrollViewItem target = GetShownItemByItemIndex(data.mSnapTargetIndex);
        if (target == null)
        {
            data.Clear();
            return;
        }
        data.mTargetSnapVal = GetSnapDistance(target, IsVertList);
        data.mCurSnapVal = 0;
        mSmoothDumpVel = 0;
        data.mSnapStatus = SnapStatus.SnapMoving;
    }
    #endregion
}

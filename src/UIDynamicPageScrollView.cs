/*
 * Page-style variant of UIDynamicScrollView in which every item is sized to the view itself, and
 * snapping moves to the page chosen by the latest drag direction. OnBeginDrag and OnDrag store the
 * last non-zero pointer delta per axis in mDragDir; the snap updates read it and reset it to zero
 * once a snap finishes. InitListView first resizes each item prefab through CheckItem, once per
 * instance. UpdateSnapVertical and UpdateSnapHorizontal pick the target item with CheckCurIndex or
 * CheckCurIndexReverse, ease the container toward the snap target with a per-frame Lerp, and clamp
 * it to the content bounds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDynamicPageScrollView : UIDynamicScrollView
{
    [SerializeField]
    private Vector2 mItemSnapConditionPivot = Vector2.zero;
    [SerializeField]
    private float mItemSnapVelocity = 8f;
    /// <summary>
    /// Set on the first CheckItem call, so the prefabs are resized at most once.
    /// </summary>
    private bool mHadCheckItem;

    /// <summary>
    /// Last non-zero pointer delta on each axis. Only its sign is used, and a zero component means
    /// no page search runs on that axis.
    /// </summary>
    Vector2 mDragDir = Vector2.zero;
    #region 接收并保存拖动Drag方向
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        // Zero deltas are skipped, so a frame with no movement on an axis keeps the previous
        // direction.
        if (eventData.delta.x != 0f)
        {
            mDragDir.x = eventData.delta.x;
        }
        if (eventData.delta.y != 0f)
        {
            mDragDir.y = eventData.delta.y;
        }
    }
    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        if (eventData.delta.x != 0f)
        {
            mDragDir.x = eventData.delta.x;
        }
        if (eventData.delta.y != 0f)
        {
            mDragDir.y = eventData.delta.y;
        }
    }
    #endregion
    public override void InitListView(int itemTotalCount, System.Func<UIDynamicScrollView, int, UIDynamicScrollViewItem> onGetItemByIndex, UIDynamicScrollViewInitParam initParam = null)
    {
        // Resizing runs first so the prefabs already have page size when the base setup runs.
        CheckItem();
        base.InitListView(itemTotalCount, onGetItemByIndex, initParam);
    }

    /// <summary>
    /// 检查Page需要的Item尺寸
    /// </summary>
    void CheckItem()
    {
        if (mHadCheckItem)
        {
            return;
        }
        // The flag is set before the size checks, so if the width or height is zero or negative on
        // the first call the prefabs stay unresized and later calls do nothing.
        mHadCheckItem = true;
        float realWidth = 0;
        float realHeight = 0;
        {
            realWidth = RealWidth();
            if (realWidth <= 0)
            {
                return;
            }
            realHeight = RealHeight();
            if (realHeight <= 0)
            {
                return;
            }
        }
        AlteZo.Logger.Log("UIDynamicPageScrollView:CheckItem, realWidth=", realWidth, " realHeight=", realHeight);

        //一些错误检测
        foreach (var conf in mItemPrefabDataList)
        {
            if (conf.mItemPrefab == null)
                continue;
            //Item尺寸设为ScrollRect尺寸
            RectTransform itemTran = conf.mItemPrefab.GetComponent<RectTransform>();
            // Resizes the template object itself, so every clone made from it afterwards inherits
            // the view's width and height.
            itemTran.sizeDelta = new Vector2(realWidth, realHeight);

            //检查：不应该挂在Grid组件，会导致Item的setSize无效！！！
            if (conf.mItemPrefab.GetComponent<GridLayoutGroup>())
            {
                AlteZo.Logger.LogError("The Page Item Do Not Need component named GridLayoutGroup, please delete!");
            }
        }
    }

    #region overrite Vertical系列
    //Snap Vertical
    protected override void UpdateSnapVertical(bool immediate = false)
    {
        if (!mItemSnapEnable)
        {
            return;
        }
        var itemCount = mItemList.Count;
        if (itemCount == 0)
        {
            return;
        }
        var pos = mContainerTrans.localPosition;
        // The nearest-page search runs only when the container moved on y since the last check, or
        // while mLeftSnapUpdateExtraCount still grants extra checks, one per call.
        bool needCheckNearestIndex = pos.y != mLastSnapCheckPos.y;
        mLastSnapCheckPos = pos;

        if (needCheckNearestIndex)
        {
        }
        else
        {
            if (mLeftSnapUpdateExtraCount > 0)
            {
                mLeftSnapUpdateExtraCount--;
                needCheckNearestIndex = true;
            }
        }
        if (needCheckNearestIndex)
        {
            mItemList[0].CachedRectTransform.GetWorldCorners(mItemWorldCorners);
            int indexCenter = -1;
            // Drag direction selects the search: a negative y delta scans backward from the last
            // shown item and a positive one scans forward from the first. When mDragDir.y is zero
            // neither runs, indexCenter stays -1 and the nearest index is cleared.
            if (mArrangeType == ListItemArrangeType.TopToBottom)
            {
                // turning to end: content anchored position moving : from small to big
                if (mDragDir.y < 0)
                {
                    //topleft first, from bottom to top
                    CheckCurIndexReverse(ref indexCenter, itemCount, 0/*BottomLeft*/, true, 1, -1);
                }
                // turning to begin: content anchored position moving : from small to big
                else if (mDragDir.y > 0)
                {
                    //topleft second, from top to bottom
                    CheckCurIndex(ref indexCenter, itemCount, 1, true, mViewPortRectTransform.rect.height, -1, 1, -1);
                }
            }
            else if (mArrangeType == ListItemArrangeType.BottomToTop)
            {
                if (mDragDir.y < 0)
                {
                    //bottomleft first, from top to bottom
                    CheckCurIndex(ref indexCenter, itemCount, 0, true, mViewPortRectTransform.rect.height, 1, -1, 1);
                }
                else if (mDragDir.y > 0)
                {
                    //bottomleft second, from bottom to top
                    CheckCurIndexReverse(ref indexCenter, itemCount, 1, true, -1, 1);
                }
            }

            if (indexCenter >= 0)
            {
                //caculate distance from viewport, min distance is nearest with the item
                AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:curIndex=" + indexCenter + " isDraggind=" + mIsDraging);
                int prevIndex = mCurSnapNearestItemIndex;
                // mCurSnapNearestItemIndex holds the data index (ItemIndex), not the position in
                // mItemList; the change callback fires only when that data index differs from the
                // previous one.
                mCurSnapNearestItemIndex = mItemList[indexCenter].ItemIndex;
                if (mItemList[indexCenter].ItemIndex != prevIndex && mOnSnapNearestChanged != null)
                {
                    mOnSnapNearestChanged(this, mItemList[indexCenter]);
                }
            }
            else
            {
                mCurSnapNearestItemIndex = -1;
            }
        }

        // Snap motion continues only when CanSnap allows it; otherwise the snap state is cleared.
        if (!CanSnap())
        {
            ClearSnapData();
            return;
        }

        //Fix drag inertial.
        var velocity = Mathf.Abs(mScrollRect.velocity.y);

        //Until now, nearBy's really CAN Be ITEM IN DATA!!!				
        UpdateCurSnapData();

        // Only a snap in the SnapMoving state moves the container; in any other state the
        // container stays where scrolling left it.
        if (mCurSnapData.mSnapStatus != SnapStatus.SnapMoving)
        {
            return;
        }

        //Force Stop inertial.
        if (velocity > 0f) mScrollRect.StopMovement();

        // The container is shifted by the change in the snap value rather than set to it, so the
        // snap value and the container position move together.
        var oldSnapVal = mCurSnapData.mCurSnapVal;
        // With t = Time.deltaTime * mItemSnapVelocity, moving from 0 toward 100 at 0.016 s and
        // velocity 8 gives t = 0.128, so the value becomes 12.8 (dt 12.8), then 23.96 the next
        // frame; a t above 1 is clamped by Lerp and lands on the target at once.
        mCurSnapData.mCurSnapVal = Mathf.Lerp(mCurSnapData.mCurSnapVal, mCurSnapData.mTargetSnapVal, Time.deltaTime * mItemSnapVelocity);
        var dt = mCurSnapData.mCurSnapVal - oldSnapVal;
        AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:Mathf.Lerp  mCurSnapData.mCurSnapVal=" + mCurSnapData.mCurSnapVal + " mCurSnapData.mTargetSnapVal=" + mCurSnapData.mTargetSnapVal + " mCurSnapNearestItemIndex=" + mCurSnapNearestItemIndex + " dt=" + dt
                 + " isDraggind=" + mIsDraging);

        // On finishing, the whole gap from the old value to the target is added, so the container
        // lands exactly on the target; mDragDir is reset so the next search waits for a new drag.
        if (immediate || Mathf.Abs(mCurSnapData.mTargetSnapVal - mCurSnapData.mCurSnapVal) < mSnapFinishThreshold)
        {
            pos.y += (mCurSnapData.mTargetSnapVal - oldSnapVal);
            mCurSnapData.mSnapStatus = SnapStatus.SnapMoveFinish;
            mDragDir = Vector2.zero;
            AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:** Set SnapMoveFinish");
            if (mOnSnapItemFinished != null)
            {
                // The finish callback receives the shown item for the nearest data index and is
                // skipped if that item is not shown right now.
                UIDynamicScrollViewItem shownItem = GetShownItemByItemIndex(mCurSnapNearestItemIndex);
                if (shownItem != null)
                {
                    mOnSnapItemFinished(this, shownItem);
                }
            }
        }
        else
        {
            pos.y += dt;
        }

        //prevent overshooting with bounds in non-infinite scroll.
        if (mArrangeType == ListItemArrangeType.TopToBottom)
        {
            // For TopToBottom, y may range from 0 up to the viewport's corner 0 local y plus the
            // content height. Leaving that range drops the snap to NoTargetSet, and the position
            // is then clamped into it.
            float maxY = (mViewPortRectLocalCorners[0].y + mContainerTrans.rect.height);

            if (pos.y < 0 || pos.y > maxY)
            {
                AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:pos y outside range, SnapStatus.SnapMoving, Set NoTargetSet, mCurSnapNearestItemIndex="
                 + mCurSnapNearestItemIndex);
                mCurSnapData.mSnapStatus = SnapStatus.NoTargetSet;
            }

            pos.y = Mathf.Clamp(pos.y, 0f, maxY);
            mContainerTrans.localPosition = pos;
        }
        else if (mArrangeType == ListItemArrangeType.BottomToTop)
        {
            // BottomToTop mirrors this with a range from the viewport's corner 1 local y minus the
            // content height up to 0.
            float minY = (mViewPortRectLocalCorners[1].y - mContainerTrans.rect.height);
            if (pos.y < minY || pos.y > 0)
            {
                AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:pos y outside range, SnapStatus.SnapMoving, Set NoTargetSet, mCurSnapNearestItemIndex="
                 + mCurSnapNearestItemIndex);
                mCurSnapData.mSnapStatus = SnapStatus.NoTargetSet;
            }

            pos.y = Mathf.Clamp(pos.y, minY, 0f);
            mContainerTrans.localPosition = pos;
        }
    }
    //+++++++++++++++++++++++++++++Horizontal系列++++++++++++++++++++++++++++++++++
    //Snap Horizontal
    protected override void UpdateSnapHorizontal(bool immediate = false)
    {
        if (!mItemSnapEnable)
        {
            return;
        }
        var itemCount = mItemList.Count;
        if (itemCount == 0)
        {
            return;
        }
        var pos = mContainerTrans.localPosition;
        // Same flow as UpdateSnapVertical, on the x axis.
        bool needCheckNearestIndex = pos.x != mLastSnapCheckPos.x;
        mLastSnapCheckPos = pos;

        if (needCheckNearestIndex)
        {
        }
        else
        {
            if (mLeftSnapUpdateExtraCount > 0)
            {
                mLeftSnapUpdateExtraCount--;
                needCheckNearestIndex = true;
            }
        }
        if (needCheckNearestIndex)
        {
            mItemList[0].CachedRectTransform.GetWorldCorners(mItemWorldCorners);
            int indexCenter = -1;
            // RightToLeft uses corners 1 and 2 of the items and LeftToRight mirrors it; as in the
            // vertical case, a zero mDragDir.x leaves indexCenter at -1.
            if (mArrangeType == ListItemArrangeType.RightToLeft)
            {
                // turning to end: content anchored position moving : from small to big
                if (mDragDir.x < 0)
                {
                    CheckCurIndexReverse(ref indexCenter, itemCount, 1/*TopLeft*/, false, 1, -1);
                }
                // turning to begin: content anchored position moving : from small to big
                else if (mDragDir.x > 0)
                {
                    CheckCurIndex(ref indexCenter, itemCount, 2, false, mViewPortRectTransform.rect.width, -1, 1, -1);
                }
            }
            else if (mArrangeType == ListItemArrangeType.LeftToRight)
            {

                if (mDragDir.x < 0)
                {
                    CheckCurIndex(ref indexCenter, itemCount, 1, false, mViewPortRectTransform.rect.width, 1, -1, 1);
                }
                else if (mDragDir.x > 0)
                {
                    CheckCurIndexReverse(ref indexCenter, itemCount, 2, false, -1, 1);
                }
            }
            if (indexCenter >= 0)
            {
                //caculate distance from viewport, min distance is nearest with the item
                AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:curIndex=" + indexCenter + " isDraggind=" + mIsDraging);
                int prevIndex = mCurSnapNearestItemIndex;
                mCurSnapNearestItemIndex = mItemList[indexCenter].ItemIndex;
                if (mItemList[indexCenter].ItemIndex != prevIndex && mOnSnapNearestChanged != null)
                {
                    mOnSnapNearestChanged(this, mItemList[indexCenter]);
                }
            }
            else
            {
                mCurSnapNearestItemIndex = -1;
            }

        }

        if (!CanSnap())
        {
            ClearSnapData();
            return;
        }

        //Fix drag inertial.
        var velocity = Mathf.Abs(mScrollRect.velocity.x);

        //Until now, nearBy's really CAN Be ITEM IN DATA!!!				
        UpdateCurSnapData();

        if (mCurSnapData.mSnapStatus != SnapStatus.SnapMoving)
        {
            return;
        }

        //Force Stop inertial.
        if (velocity > 0f) mScrollRect.StopMovement();

        var oldSnapVal = mCurSnapData.mCurSnapVal;
        mCurSnapData.mCurSnapVal = Mathf.Lerp(mCurSnapData.mCurSnapVal, mCurSnapData.mTargetSnapVal, Time.deltaTime * mItemSnapVelocity);
        var dt = mCurSnapData.mCurSnapVal - oldSnapVal;
        AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:Mathf.Lerp  mCurSnapData.mCurSnapVal=" + mCurSnapData.mCurSnapVal + " mCurSnapData.mTargetSnapVal=" + mCurSnapData.mTargetSnapVal + " mCurSnapNearestItemIndex=" + mCurSnapNearestItemIndex + " dt=" + dt
                 + " isDraggind=" + mIsDraging);

        if (immediate || Mathf.Abs(mCurSnapData.mTargetSnapVal - mCurSnapData.mCurSnapVal) < mSnapFinishThreshold)
        {
            pos.x += (mCurSnapData.mTargetSnapVal - oldSnapVal);
            mCurSnapData.mSnapStatus = SnapStatus.SnapMoveFinish;
            mDragDir = Vector2.zero;
            AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:** Set SnapMoveFinish");
            if (mOnSnapItemFinished != null)
            {
                UIDynamicScrollViewItem shownItem = GetShownItemByItemIndex(mCurSnapNearestItemIndex);
                if (shownItem != null)
                {
                    mOnSnapItemFinished(this, shownItem);
                }
            }
        }
        else
        {
            pos.x += dt;
        }

        //prevent overshooting with bounds in non-infinite scroll.
        if (mArrangeType == ListItemArrangeType.LeftToRight)
        {
            // LeftToRight range: from the viewport's corner 2 local x minus the content width up
            // to 0.
            float minX = (mViewPortRectLocalCorners[2].x - mContainerTrans.rect.width);

            if (pos.x < minX || pos.x > 0)
            {
                AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:pos x outside range, SnapStatus.SnapMoving, Set NoTargetSet, mCurSnapNearestItemIndex="
                 + mCurSnapNearestItemIndex);
                mCurSnapData.mSnapStatus = SnapStatus.NoTargetSet;
            }

            pos.x = Mathf.Clamp(pos.x, minX, 0f);
            mContainerTrans.localPosition = pos;
        }
        else if (mArrangeType == ListItemArrangeType.RightToLeft)
        {
            // RightToLeft range: from 0 up to the viewport's corner 1 local x plus the content
            // width.
            float maxX = (mViewPortRectLocalCorners[1].x + mContainerTrans.rect.width);
            if (pos.x < (0) || pos.x > maxX)
            {
                AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:pos x outside range, SnapStatus.SnapMoving, Set NoTargetSet, mCurSnapNearestItemIndex="
                 + mCurSnapNearestItemIndex);
                mCurSnapData.mSnapStatus = SnapStatus.NoTargetSet;
            }

            pos.x = Mathf.Clamp(pos.x, (0), maxX);
            mContainerTrans.localPosition = pos;
        }
    }
    #endregion
    #region 检查滚动时候的页面
    //cornerIndex 0:BottomLeft  1:TopLeft  2:TopRight 3:BottomRight
    private void CheckCurIndex(ref int curIndex, int count, int cornerIndex, bool vertical,
        float inVpValue, int factor = 1, int itemFactor = 1, int vpFactor = -1)
    {
        // Walks forward from the first shown item. itemBorder is the chosen corner of the item in
        // viewport space on the scroll axis, and itemBorderRelative shifts it by the pivot
        // fraction of the item size. Each step adds factor times the item's size with padding, and
        // curDist = itemFactor * itemBorderRelative + vpFactor * factor * inVpValue. The walk
        // continues while curDist stays positive and smaller than the best so far, so curIndex
        // ends on the last item still on the positive side.
        float curDist = 0;
        float minDist = float.MaxValue;
        UIDynamicScrollViewItem item = mItemList[0];
        item.CachedRectTransform.GetWorldCorners(mItemWorldCorners);
        var pos = mViewPortRectTransform.InverseTransformPoint(mItemWorldCorners[cornerIndex]);
        float itemBorder = vertical ? pos.y : pos.x;
        // Example, TopToBottom with a positive drag (factor -1, itemFactor 1, vpFactor -1, pivot
        // 0, view height 800): vpValue is -800 and curDist = border + 800. With item 0's top at
        // 300 and 820 per item, curDist is 1100 for item 0, 280 for item 1 and -540 for item 2, so
        // curIndex becomes 1.
        float itemBorderNext = itemBorder + factor * item.ItemSizeWithPadding;

        float itemPivot = vertical ? mItemSnapConditionPivot.y : mItemSnapConditionPivot.x;
        itemPivot *= factor;
        float itemBorderRelative = itemBorder + itemPivot * item.ItemSize;
        float vpValue = (factor) * inVpValue;
        for (var i = 0; i < count; i++)
        {
            curDist = itemFactor * itemBorderRelative + vpFactor * vpValue;
            AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:viewport=" + vpValue + " item=" + itemBorderRelative
                       + " curDist=" + curDist + " i=" + i + " scroll toTop");

            if (curDist > 0 && curDist < minDist)
            {
                minDist = curDist;
                curIndex = i;
                // At the last item the border is not advanced, so the next pass repeats the same
                // distance, which is not smaller than minDist, and the loop ends.
                if ((i + 1) < count)
                {
                    itemBorder = itemBorderNext;
                    itemBorderNext += factor * mItemList[i + 1].ItemSizeWithPadding;
                    itemBorderRelative = itemBorder + itemPivot * mItemList[i + 1].ItemSize;
                }
            }
            else
                break;
        }
    }

    //cornerIndex 0:BottomLeft  1:TopLeft  2:TopRight 3:BottomRight
    private void CheckCurIndexReverse(ref int curIndex, int count, int cornerIndex, bool vertical, int factor = 1, int itemFactor = -1)
    {
        // Same walk as CheckCurIndex but backward from the last shown item, with the viewport term
        // fixed at 0. curDist is itemFactor times the item's shifted border, and the search stops
        // once that value crosses zero or stops shrinking.
        float curDist = 0;
        float minDist = float.MaxValue;
        // count must be at least 1; both callers return early when the list is empty.
        UIDynamicScrollViewItem item = mItemList[count - 1];
        item.CachedRectTransform.GetWorldCorners(mItemWorldCorners);
        var pos = mViewPortRectTransform.InverseTransformPoint(mItemWorldCorners[cornerIndex]);
        float itemBorder = vertical ? pos.y : pos.x;
        float itemBorderNext = itemBorder + factor * item.ItemSizeWithPadding;

        float itemPivot = vertical ? mItemSnapConditionPivot.y : mItemSnapConditionPivot.x;
        itemPivot *= factor;
        float itemBorderRelative = itemBorder + itemPivot * item.ItemSize;

        float vpValue = 0;
        for (var i = count - 1; i >= 0; i--)
        {
            curDist = vpValue + itemFactor * itemBorderRelative;
            AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:viewport=" + vpValue + " item=" + itemBorderRelative
                    + " curDist=" + curDist + " i=" + i);
            if (curDist > 0 && curDist < minDist)
            {
                minDist = curDist;
                curIndex = i;
                if ((i - 1) >= 0)
                {
                    itemBorder = itemBorderNext;
                    itemBorderNext += factor * mItemList[i - 1].ItemSizeWithPadding;
                    itemBorderRelative = itemBorder + itemPivot * mItemList[i - 1].ItemSize;
                }
            }
            else
                break;
        }
    }
    #endregion

    #region 获取尺寸
    public float RealWidth()
    {
        // The cast requires this component to sit on a RectTransform; CheckItem uses these sizes
        // as the page size.
        return ((RectTransform)transform).rect.width;
    }
    public float RealHeight()
    {
        return ((RectTransform)transform).rect.height;
    }
    #endregion

}

/*
 * Extends the dynamic scroll view so that the snap's nearest item is chosen according to the
 * direction of the last drag. The drag handlers keep the most recent non-zero delta on each axis
 * in mDragDir. The per-axis snap updates use its sign to scan from the first or the last shown
 * item, update the nearest index and raise the nearest-changed callback. They then ease the
 * container toward the snap target with SmoothDamp and clamp it to an allowed range. Finishing a
 * snap zeroes mDragDir, so no item is chosen again until the next drag.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class UIDynamicScrollViewWithSnapCondition : UIDynamicScrollView
{
    /// <summary>
    /// Runs the base drag start first, then records each axis's delta only when it is non-zero, so
    /// a still axis keeps its last sign.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        if(eventData.delta.x != 0) { mDragDir.x = eventData.delta.x; }
        if(eventData.delta.y != 0) { mDragDir.y = eventData.delta.y; }
    }

    /// <summary>
    /// Same recording as OnBeginDrag on every drag frame; the latest non-zero delta on each axis
    /// wins.
    /// </summary>
    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        if(eventData.delta.x != 0) { mDragDir.x = eventData.delta.x; }
        if(eventData.delta.y != 0) { mDragDir.y = eventData.delta.y; }
    }

    /// <summary>
    /// When immediate is true the container goes straight to the target and the snap finishes
    /// within this call.
    /// </summary>
    protected override void UpdateSnapVertical(bool immediate = false)
    {
        if(!mItemSnapEnable)
        {
            return;
        }
        int count = mItemList.Count;
        if(count == 0)
        {
            return;
        }
        Vector3 curLocalPos = mContainerTrans.localPosition;
        // The nearest item is recomputed only when the container moved on y since the last check,
        // or while forced checks remain; each forced check uses up one of
        // mLeftSnapUpdateExtraCount.
        bool checkCurItem = (curLocalPos.y != mLastSnapCheckPos.y);
        mLastSnapCheckPos = curLocalPos;
        if(!checkCurItem && mLeftSnapUpdateExtraCount > 0)
        {
            --mLeftSnapUpdateExtraCount;
            checkCurItem = true;
        }
        if(checkCurItem)
        {
            mItemList[0].CachedRectTransform.GetWorldCorners(mItemWorldCorners);

            int curIndex = -1;
            // The start corner follows GetWorldCorners order (0 bottom-left, 1 top-left, 2
            // top-right, 3 bottom-right), and the scan direction and signs follow the arrange type
            // and the drag sign; if mDragDir.y is zero no scan runs and curIndex stays -1.
            if(mArrangeType == ListItemArrangeType.TopToBottom)
            {
                // if drag from top to bottom, find the first item from top which's top line larger than viewport top
                if(mDragDir.y < 0)
                {
                    CheckCurIndexReverse(ref curIndex, count, 0, true, 1, -1);
                }
                // if drag from bottom to top, find the first item from top which's bottom line larget than viewport top
                else if(mDragDir.y > 0)
                {
                    // Scans down from item 0's top-left corner against minus the viewport height:
                    // with height 400, pivot 0.5, item 0's top at local y 50 and 100-unit items,
                    // item 0's point is 0 (val 400) and item 1's is -100 (val 300), continuing
                    // until a point reaches -400.
                    CheckCurIndex(ref curIndex, count, 1, true, mViewPortRectTransform.rect.height, -1, 1, -1);
                }
            }
            else if(mArrangeType == ListItemArrangeType.BottomToTop)
            {
                // if drag from top to bottom, find the first item from bottom which's bottom line larger than viewport bottom
                if(mDragDir.y < 0)
                {
                    CheckCurIndex(ref curIndex, count, 0, true, mViewPortRectTransform.rect.height, 1, -1, 1);
                }
                // if drag from bottom to top, find the first item from top which's top line larger than viewport bottom
                else if(mDragDir.y > 0)
                {
                    CheckCurIndexReverse(ref curIndex, count, 1, true, -1, 1);
                }
            }

            // The callback fires only when the chosen item's data index differs from the one
            // stored before this check.
            if(curIndex >= 0)
            {
                AlteZo.Logger.Log($"UIDynamicScrollViewWithSnapCondition:curIndex={curIndex} isDraggind={mIsDraging}");
                int preSnapNearestItemIndex = mCurSnapNearestItemIndex;
                mCurSnapNearestItemIndex = mItemList[curIndex].ItemIndex;
                if(mItemList[curIndex].ItemIndex != preSnapNearestItemIndex && mOnSnapNearestChanged != null)
                {
                    mOnSnapNearestChanged(this, mItemList[curIndex]);
                }
            }
            else
            {
                // No qualifying item, or no drag direction, clears the nearest index to -1.
                mCurSnapNearestItemIndex = -1;
            }
        }

        // When snapping is not allowed the pending snap state is dropped and the container stays
        // where it is.
        if(!CanSnap())
        {
            ClearSnapData();
            return;
        }

        float absVelY = Mathf.Abs(mScrollRect.velocity.y);

        // UpdateCurSnapData sets the target; the container is moved here only while the status is
        // SnapMoving.
        UpdateCurSnapData();
        if(mCurSnapData.mSnapStatus != SnapStatus.SnapMoving)
        {
            return;
        }
        // Remaining scroll inertia is stopped so the ScrollRect does not move the container
        // against the snap.
        if(absVelY > 0)
        {
            mScrollRect.StopMovement();
        }
        float oldSnapVal = mCurSnapData.mCurSnapVal;
        // mCurSnapVal eases toward mTargetSnapVal, and dt is this frame's step, which is added to
        // the container's y unless the snap finishes.
        mCurSnapData.mCurSnapVal = Mathf.SmoothDamp(mCurSnapData.mCurSnapVal, mCurSnapData.mTargetSnapVal, ref mSmoothDumpVel, mSmoothDumpRate);
        float dt = mCurSnapData.mCurSnapVal - oldSnapVal;
        AlteZo.Logger.Log($"UIDynamicScrollViewWithSnapCondition:Mathf.SmoothDamp  mCurSnapData.mCurSnapVal={mCurSnapData.mCurSnapVal} mCurSnapData.mTargetSnapVal={mCurSnapData.mTargetSnapVal} mCurSnapNearestItemIndex={mCurSnapNearestItemIndex} dt={dt} isDraggind={mIsDraging}");
        if(immediate || Mathf.Abs(mCurSnapData.mTargetSnapVal - mCurSnapData.mCurSnapVal) < mSnapFinishThreshold)
        {
            // On finishing, the container moves by the whole remaining distance from the previous
            // value, so it lands exactly on the target rather than within the threshold of it.
            curLocalPos.y += mCurSnapData.mTargetSnapVal - oldSnapVal;
            mCurSnapData.mSnapStatus = SnapStatus.SnapMoveFinish;
            // With the drag direction cleared, later checks choose no item until the user drags
            // again.
            mDragDir = Vector2.zero;
            AlteZo.Logger.Log($"UIDynamicScrollViewWithSnapCondition:** Set SnapMoveFinish");

            if(null != mOnSnapItemFinished)
            {
                // If no shown item is found for the nearest index, the finished callback is
                // skipped.
                var item = GetShownItemByItemIndex(mCurSnapNearestItemIndex);
                if(null != item)
                {
                    mOnSnapItemFinished(this, item);
                }
            }
        }
        else
        {
            curLocalPos.y += dt;
        }

        if(mArrangeType == ListItemArrangeType.TopToBottom)
        {
            // For TopToBottom, y is kept between 0 and corner 0's y plus the container height: a
            // corner y of -400 and a height of 1000 give 0 to 600, so 650 is clamped to 600 and
            // the snap becomes NoTargetSet.
            float customMaxY = mViewPortRectLocalCorners[0].y + mContainerTrans.rect.height;
            if(curLocalPos.y < 0 || curLocalPos.y > customMaxY)
            {
                AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:pos y outside range, SnapStatus.SnapMoving, Set NoTargetSet, mCurSnapNearestItemIndex=" + mCurSnapNearestItemIndex);
                mCurSnapData.mSnapStatus = SnapStatus.NoTargetSet;
            }
            curLocalPos.y = Mathf.Clamp(curLocalPos.y, 0, customMaxY);
            mContainerTrans.localPosition = curLocalPos;
        }
        else if(mArrangeType == ListItemArrangeType.BottomToTop)
        {
            // BottomToTop mirrors this below zero, from corner 1's y minus the container height up
            // to 0.
            float customMinY = mViewPortRectLocalCorners[1].y - mContainerTrans.rect.height;
            if(curLocalPos.y < customMinY || curLocalPos.y > 0)
            {
                AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:pos y outside range, SnapStatus.SnapMoving, Set NoTargetSet, mCurSnapNearestItemIndex=" + mCurSnapNearestItemIndex);
                mCurSnapData.mSnapStatus = SnapStatus.NoTargetSet;
            }
            curLocalPos.y = Mathf.Clamp(curLocalPos.y, customMinY, 0);
            mContainerTrans.localPosition = curLocalPos;
        }

    }

    /// <summary>
    /// Horizontal twin of UpdateSnapVertical, using x, the horizontal arrange types and mDragDir.x;
    /// the steps and their reasons are the same, with less logging.
    /// </summary>
    protected override void UpdateSnapHorizontal(bool immediate = false)
    {
        if(!mItemSnapEnable)
        {
            return;
        }
        int count = mItemList.Count;
        if(count == 0)
        {
            return;
        }
        Vector3 curLocalPos = mContainerTrans.localPosition;
        bool checkCurItem = (curLocalPos.x != mLastSnapCheckPos.x);
        mLastSnapCheckPos = curLocalPos;
        if(!checkCurItem && mLeftSnapUpdateExtraCount > 0)
        {
            --mLeftSnapUpdateExtraCount;
            checkCurItem = true;
        }
        if(checkCurItem)
        {
            mItemList[0].CachedRectTransform.GetWorldCorners(mItemWorldCorners);

            int curIndex = -1;
            // Corner 1 is top-left and corner 2 is top-right. RightToLeft scans from the last item
            // when dragging left and from item 0 against the viewport width when dragging right;
            // LeftToRight does the opposite.
            if(mArrangeType == ListItemArrangeType.RightToLeft)
            {
                // if drag from right to left, find the first item from left which's right line larger than viewport left
                if(mDragDir.x < 0)
                {
                    CheckCurIndexReverse(ref curIndex, count, 1, false, 1, -1);
                }
                // if drag from left to right, find the first item from left which's left line larget than viewport left
                else if(mDragDir.x > 0)
                {
                    CheckCurIndex(ref curIndex, count, 2, false, mViewPortRectTransform.rect.width, -1, 1, -1);
                }
            }
            else if(mArrangeType == ListItemArrangeType.LeftToRight)
            {
                // if drag from right to left, find the first item from right which's left line larger than viewport right
                if(mDragDir.x < 0)
                {
                    CheckCurIndex(ref curIndex, count, 1, false, mViewPortRectTransform.rect.width, 1, -1, 1);
                }
                // if drag from left to right, find the first item from left which's right line larget than viewport right
                else if(mDragDir.x > 0)
                {
                    CheckCurIndexReverse(ref curIndex, count, 2, false, -1, 1);
                }
            }

            if(curIndex >= 0)
            {
                int preSnapNearestItemIndex = mCurSnapNearestItemIndex;
                mCurSnapNearestItemIndex = mItemList[curIndex].ItemIndex;
                if(mItemList[curIndex].ItemIndex != preSnapNearestItemIndex && mOnSnapNearestChanged != null)
                {
                    mOnSnapNearestChanged(this, mItemList[curIndex]);
                }
            }
            else
            {
                mCurSnapNearestItemIndex = -1;
            }
        }

        if(!CanSnap())
        {
            ClearSnapData();
            return;
        }

        float absVelX = Mathf.Abs(mScrollRect.velocity.x);

        UpdateCurSnapData();
        if(mCurSnapData.mSnapStatus != SnapStatus.SnapMoving)
        {
            return;
        }
        if(absVelX > 0)
        {
            mScrollRect.StopMovement();
        }
        float oldSnapVal = mCurSnapData.mCurSnapVal;
        mCurSnapData.mCurSnapVal = Mathf.SmoothDamp(mCurSnapData.mCurSnapVal, mCurSnapData.mTargetSnapVal, ref mSmoothDumpVel, mSmoothDumpRate);
        float dt = mCurSnapData.mCurSnapVal - oldSnapVal;
        if(immediate || Mathf.Abs(mCurSnapData.mTargetSnapVal - mCurSnapData.mCurSnapVal) < mSnapFinishThreshold)
        {
            curLocalPos.x += mCurSnapData.mTargetSnapVal - oldSnapVal;
            mCurSnapData.mSnapStatus = SnapStatus.SnapMoveFinish;
            mDragDir = Vector2.zero;

            if(null != mOnSnapItemFinished)
            {
                var item = GetShownItemByItemIndex(mCurSnapNearestItemIndex);
                if(null != item)
                {
                    mOnSnapItemFinished(this, item);
                }
            }
        }
        else
        {
            curLocalPos.x += dt;
        }

        if(mArrangeType == ListItemArrangeType.LeftToRight)
        {
            // LeftToRight keeps x between corner 2's x minus the container width and 0, while
            // RightToLeft keeps it between 0 and corner 1's x plus the width; leaving either range
            // ends the snap as NoTargetSet.
            float customMinX = mViewPortRectLocalCorners[2].x - mContainerTrans.rect.width;
            if(curLocalPos.x < customMinX || curLocalPos.x > 0)
            {
                AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:pos x outside range, SnapStatus.SnapMoving, Set NoTargetSet, mCurSnapNearestItemIndex=" + mCurSnapNearestItemIndex);
                mCurSnapData.mSnapStatus = SnapStatus.NoTargetSet;
            }
            curLocalPos.x = Mathf.Clamp(curLocalPos.x, customMinX, 0);
            mContainerTrans.localPosition = curLocalPos;
        }
        else if(mArrangeType == ListItemArrangeType.RightToLeft)
        {
            float customMaxX = mViewPortRectLocalCorners[1].x + mContainerTrans.rect.width;
            if(curLocalPos.x < 0 || curLocalPos.x > customMaxX)
            {
                AlteZo.Logger.Log("UIDynamicScrollViewWithSnapCondition:pos x outside range, SnapStatus.SnapMoving, Set NoTargetSet, mCurSnapNearestItemIndex=" + mCurSnapNearestItemIndex);
                mCurSnapData.mSnapStatus = SnapStatus.NoTargetSet;
            }
            curLocalPos.x = Mathf.Clamp(curLocalPos.x, 0, customMaxX);
            mContainerTrans.localPosition = curLocalPos;
        }
    }

    /// <summary>
    /// Walks the shown items from index 0, placing each along the axis from item 0's chosen corner
    /// in viewport local space. Factor sets which way positions advance, itemPtEnd is the next
    /// item's start, and the compared point lies mItemSnapConditionPivot of ItemSize from the
    /// start. The value val is itemFactor times that point plus vpFactor times factor times
    /// inVpValue. curIndex ends as the last item whose val stays positive and keeps falling, and is
    /// left unchanged if item 0 does not qualify.
    /// </summary>
    void CheckCurIndex(ref int curIndex, int count, int cornerIndex, bool vertical, float inVpValue, 
        int factor = 1, int itemFactor = 1, int vpFactor = -1)
    {
        float val = 0;
        float minDis = float.MaxValue;
        var item = mItemList[0];
        item.CachedRectTransform.GetWorldCorners(mItemWorldCorners);
        Vector3 localPt = mViewPortRectTransform.InverseTransformPoint(mItemWorldCorners[cornerIndex]);
        float itemPtStart = vertical ? localPt.y : localPt.x;
        float itemPtEnd = itemPtStart + factor * item.ItemSizeWithPadding;
        float itemPivot = vertical ? mItemSnapConditionPivot.y : mItemSnapConditionPivot.x;
        itemPivot *= factor;
        float itemPtCenter = itemPtStart + itemPivot * item.ItemSize;

        float vpPtCenter = factor * inVpValue;

        // The loop stops at the first val that is zero, negative or not smaller than the best so
        // far; after the last item the positions are not advanced and the loop ends.
        for(int i = 0; i < count; i++)
        {
            val = itemFactor * itemPtCenter + vpFactor * vpPtCenter;
            if(val > 0 && val < minDis)
            {
                minDis = val;
                curIndex = i;
                if(i + 1 < count)
                {
                    itemPtStart = itemPtEnd;
                    itemPtEnd += factor * mItemList[i + 1].ItemSizeWithPadding;
                    itemPtCenter = itemPtStart + itemPivot * mItemList[i + 1].ItemSize;
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same walk from the last shown item toward index 0, with no viewport term: val is itemFactor
    /// times the point, so with itemFactor -1 an item qualifies while its point lies below or left
    /// of the viewport's local origin, and with 1 while it lies above or right of it.
    /// </summary>
    void CheckCurIndexReverse(ref int curIndex, int count, int cornerIndex, bool vertical, 
        int factor = 1, int itemFactor = -1)
    {
        float val = 0;
        float minDis = float.MaxValue;
        var item = mItemList[count-1];
        item.CachedRectTransform.GetWorldCorners(mItemWorldCorners);
        Vector3 localPt = mViewPortRectTransform.InverseTransformPoint(mItemWorldCorners[cornerIndex]);
        float itemPtStart = vertical ? localPt.y : localPt.x;
        float itemPtEnd = itemPtStart + factor * item.ItemSizeWithPadding;
        float itemPivot = vertical ? mItemSnapConditionPivot.y : mItemSnapConditionPivot.x;
        itemPivot *= factor;
        float itemPtCenter = itemPtStart + itemPivot * item.ItemSize;

        for(int i = count - 1; i >= 0; i--)
        {
            val = itemFactor * itemPtCenter;
            if(val > 0 && val < minDis)
            {
                minDis = val;
                curIndex = i;
                if(i - 1 >= 0)
                {
                    itemPtStart = itemPtEnd;
                    itemPtEnd += factor * mItemList[i - 1].ItemSizeWithPadding;
                    itemPtCenter = itemPtStart + itemPivot * mItemList[i - 1].ItemSize;
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Per-axis fraction of an item's size from its start corner to the point the scans compare,
    /// where zero compares the corner itself; it is multiplied by factor, so it counts along the
    /// scan direction.
    /// </summary>
    [SerializeField] Vector2 mItemSnapConditionPivot = Vector2.zero;
    /// <summary>
    /// Signed last non-zero drag delta per axis; the snap updates read only its sign, and it is
    /// zeroed when a snap finishes.
    /// </summary>
    Vector2 mDragDir = Vector2.zero; 
}

/*
 * Shows a long list through a ScrollRect while only creating enough item instances for roughly one
 * screen plus margins. Init waits for the item prefab to load asynchronously, then turns off the
 * content's GridLayoutGroup, sizes the content and fills a pool of parked items. After that, each
 * scroll value change maps the normalized position to a current group, and InitShowItem moves
 * pooled items into the index window around that group, firing the show and hide callbacks. When a
 * drag ends, Update either moves the content's world position until an item lines up with
 * _tranSnap, or eases the normalized position toward a page boundary. ZALROVIAScrollViewPosCalc
 * holds the grid geometry and converts between item index, group, pixel offset and rate. Items are
 * indexed from 0, and an item's group is its index / constraintCount.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using DG.Tweening;
using AlteZo;
using Logger = AlteZo.Logger;

[RequireComponent(typeof(ScrollRect))]
[DisallowMultipleComponent]
public class ZALROVIAScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Groups per page. At 0 or below, InitCanMoveCount leaves totalPageCount at 0, and Update then
    /// returns immediately.
    /// </summary>
    public int moveCountOnce;
    /// <summary>
    /// Scaled by OneGroupRate in CalTargetRate, so 0.1 shifts the drag-end rate back by a tenth of
    /// a group before the page is chosen.
    /// </summary>
    public float NextPageOffset = 0.1f;             // 跨页滚动的距离
    public string m_item_prefab_name = "";
    #region Property

    /// <summary>
    /// The normalized position that Update eases toward when IsSnap is off.
    /// </summary>
    private float TargetRate { get; set; }

    #endregion

    #region PublicMethod
    /// <summary>
    /// 初始化的接口
    /// </summary>
    /// <param name="count">ItemCount</param>
    public void Init(int count, int openindex, int width, int height)
    {
        if (this.m_ResReq == null)
        {
            // Item预设加载完成后再初始化
            UIHelper.AsyncLoadAsset(m_item_prefab_name + ".prefab", (resHandle) =>
            {
                m_ResReq = resHandle;
                Init(count, openindex, width, height);
            });
            return;
        }
        // When both width and height are 0, the grid's own cellSize is used.
        if (width != 0 || height != 0)
        {
            this.itemSize = new Vector2(width, height);
        }
        m_scrollRect = this.gameObject.GetComponent<ScrollRect>();

        GridLayoutGroup layoutGroup = m_scrollRect.content.GetComponent<GridLayoutGroup>();
        m_posCalc.Init(layoutGroup, itemSize);
        // Turned off so the grid layout does not override the positions that InitShowItem sets
        // from CalcPos.
        layoutGroup.enabled = false;
        m_scrollRate = new ZALROVIAScrollViewRate(m_scrollRect, m_posCalc);
        m_scrollRect.onValueChanged.AddListener(ScrollRectValueChange);
        // 起始值为非0时
        m_curGroup = (openindex-1) / m_posCalc.constraintCount;

        m_itemCount = count;
        m_scrollRectRectTrans = m_scrollRect.transform as RectTransform;

        Vector2 rectSize = m_scrollRectRectTrans.rect.size;
        // With both anchors at the same point, sizeDelta equals the rect's real size, and later
        // code reads it as the viewport size.
        m_scrollRectRectTrans.anchorMin = _vHalf;
        m_scrollRectRectTrans.anchorMax = _vHalf;
        m_scrollRectRectTrans.sizeDelta = rectSize;
        m_scrollRect.content.sizeDelta = m_posCalc.CalcContentSize(count, m_scrollRectRectTrans.sizeDelta);

        // Example for horizontal scrolling with a viewport 500 wide, cells 100 wide and a
        // constraintCount of 2: 2 + 5*2 = 12 items are shown, and the pool holds 12 + 4 = 16.
        m_countonepage = m_posCalc.GetShowCountOnePage(m_scrollRectRectTrans.sizeDelta);
        SHOW_ITEM_RANGE = m_countonepage;
        INIT_ITEM_COUNT = SHOW_ITEM_RANGE + 2 * m_posCalc.constraintCount;

        TargetRate = m_scrollRate.GetBeginRate();
        InitCanMoveCount();
        InitItemPool();

        if (m_curGroup > 0)
        {
            JumpToPage();
        }
        // Runs after the pool exists and after any jump, so the first window matches the starting
        // group.
        InitShowItem();

        // 展示
        if (IsSnap)
        {
            snapping = true;
            _closestIdx = openindex-1;
            CalSnapTargetPos();
        }
        else
        {
            GameObject item = null;
            m_used_item.TryGetValue(m_curGroup * m_posCalc.constraintCount, out item);
            mOnGroupChanged?.Invoke(m_curGroup, item);
        }
    }

    
    /// <summary>
    /// Jumps straight to the start of the page holding m_curGroup, with no easing. RateFromGroup
    /// takes an item index. For example, with a moveCountOnce of 2, a constraintCount of 3 and
    /// group 5: page 2, then index 2*2*3 = 12, which is group 4's leading edge.
    /// </summary>
    private void JumpToPage()
    {
        int target_page = GetPageFromGroup(m_curGroup);
        TargetRate = m_posCalc.RateFromGroup(target_page * Math.Max(moveCountOnce, 1) * m_posCalc.constraintCount);
        TargetRate = m_scrollRate.TransRate(TargetRate);
        if (m_posCalc.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            m_scrollRect.horizontalNormalizedPosition = TargetRate;
        }
        else
        {
            m_scrollRect.verticalNormalizedPosition = TargetRate;
        }
    }

    /// <summary>
    /// Two ceiling divisions. For example, 10 items with a constraintCount of 3 give 4 groups; with
    /// a moveCountOnce of 3 that is 2 pages.
    /// </summary>
    private void InitCanMoveCount()
    {
        if (moveCountOnce <= 0)
        {
            // 非分页展示
            return;
        }

        int groupCount = m_itemCount / this.m_posCalc.constraintCount;
        if (m_itemCount > groupCount * m_posCalc.constraintCount)
        {
            ++groupCount;
        }
        // 有余数+1
        if (groupCount % moveCountOnce > 0)
        {
            totalPageCount = groupCount / moveCountOnce + 1;
        }
        else
        {
            totalPageCount = groupCount / this.moveCountOnce;
        }
    }

    /// <summary>
    /// Creates min(INIT_ITEM_COUNT, m_itemCount) instances. They stay active but are parked
    /// off-screen, and InitShowItem only ever takes items from this list.
    /// </summary>
    private void InitItemPool()
    {
        int initItemCount = this.INIT_ITEM_COUNT;
        if (INIT_ITEM_COUNT > m_itemCount)
        {
            initItemCount = m_itemCount;
        }
        for (int i = 0; i < initItemCount; ++i)
        {
            GameObject item = LoadGameObject();
            item.transform.parent = m_scrollRect.content.transform;
            // 将子物件角度归一
            item.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            MoveUnShowPos(item);

            item.transform.localScale = new Vector3(1, 1, 1);
            item.SetActive(true);
            item.name = "unused";
            
            m_free_item.Add(item);
        }
    }

    /// <summary>
    /// Destroys pooled and in-use items and releases the prefab handle; with m_ResReq null again, a
    /// later Init loads the prefab anew.
    /// </summary>
    public void Dispose()
    {
        foreach (GameObject free_item in m_free_item)
        {
            if (free_item != null)
            {
                GameObject.Destroy(free_item);
            }
        }
        foreach (var used_kv in m_used_item)
        {
            if (used_kv.Value != null)
            {
                GameObject.Destroy(used_kv.Value);
            }
        }
        m_free_item.Clear();
        m_used_item.Clear();
        if (m_ResReq != null)
        {
            m_ResReq.Dispose();
            m_ResReq = null;
        }
    }
    #endregion

    #region InitShowItem
    /// <summary>
    /// now_show_row is the first item index of the current group. The window runs from one group
    /// before it to SHOW_ITEM_RANGE after it. For example, with a constraintCount of 2, group 3 and
    /// a range of 12, indices 4 to 18 are shown. Items outside the window are recycled first, so
    /// the free list has instances to hand out.
    /// </summary>
    private void InitShowItem()
    {
        List<int> tobeRemoved = new List<int>();

        int now_show_row = m_curGroup * m_posCalc.constraintCount;
        // 先将范围外的item回收
        foreach (var used_kv in m_used_item)
        {
            // 每页展示调用ScrollView上方OneGroup + SHOW_ITEM_RANGE个Item
            if (used_kv.Key > now_show_row + SHOW_ITEM_RANGE ||
                used_kv.Key < now_show_row - m_posCalc.constraintCount)
            {
                tobeRemoved.Add(used_kv.Key);
                MoveUnShowPos(used_kv.Value);
                m_free_item.Add(used_kv.Value);
                used_kv.Value.name = "unused";
                OnHideItem(used_kv.Key, used_kv.Value);
            }
        }
        // Removal is deferred because a Dictionary cannot be changed while it is being enumerated.
        foreach (var tobe in tobeRemoved)
        {
            m_used_item.Remove(tobe);
        }
        for (int index = now_show_row - m_posCalc.constraintCount; index <= now_show_row + SHOW_ITEM_RANGE; ++index)
        {
            if (index < 0 || index >= m_itemCount)
            {
                continue;
            }
            GameObject item;
            if (!m_used_item.TryGetValue(index, out item))
            {
                GameObject go = m_free_item[m_free_item.Count - 1];
                Vector3 pos = m_posCalc.CalcPos(index);
                m_used_item[index] = go;
                m_free_item.RemoveAt(m_free_item.Count - 1);
                go.transform.localPosition = pos;
                // Names are 1-based, matching the index that MovePanelToIndex expects.
                go.name = (index + 1).ToString();
                OnShowItem(index, go);
                item = go;
            }
            // Scale and snap-pass checks run for every index in the window on every call, not only
            // for newly placed items.
            CalcScale(index, item);
            OnItemPassSnapPos(index, item);
        }
    }
    #endregion

    public float maxScale = 2.5f;
    // 同一时刻 可能 会有多个item经过snap sub item
    void OnItemPassSnapPos(int idx, GameObject go)
    {
        if (onItemPassSnapPos == null)
        {
            return;
        }

        if (go == null)
        {
            return;
        }

        if (_dictItemPassSnapPosInvoked == null)
        {
            _dictItemPassSnapPosInvoked = new Dictionary<int, bool>();
        }
        if (!_dictItemPassSnapPosInvoked.ContainsKey(idx))
        {
            _dictItemPassSnapPosInvoked[idx] = false;
        }

        if (System.Math.Abs(_tranSnap.position.x - go.transform.position.x) < this.CellSize().x * 0.5f)
        {
            if (!_dictItemPassSnapPosInvoked[idx])
            {
                _dictItemPassSnapPosInvoked[idx] = true;
                onItemPassSnapPos?.Invoke(idx, go);
            }
        }
        else
        {
            _dictItemPassSnapPosInvoked[idx] = false;
        }
    }

    bool m_bCalcScale = false;
    public void SetCalcScale(bool calcScale)
    {
        m_bCalcScale = calcScale;
    }
    #region ScaleSnap
    // 计算item的Scale, 1f可调整变成动态的
    private void CalcScale(int index, GameObject go)
    {
        if (m_bCalcScale)
        {
            float distance = System.Math.Abs(_tranSnap.position.x - go.transform.position.x);
            float ratio = 0f;
            float scale = 0f;

            if (distance > this.CellSize().x * 0.5f)
            {
                scale = 1f;
            }
            else
            {
                if (this.mOnCenterItem != null)
                {
                    mOnCenterItem?.Invoke(index, go);
                    scale = 1f;
                }
                else
                {
                    ratio = 1f - distance / 1f;
                    scale = Mathf.Lerp(1f, maxScale, ratio);
                }
            }
            go.transform.localScale = Vector3.one * scale;
        }
    }

    private void OnHideItem(int index, GameObject go)
    {
        mOnHideItem?.Invoke(index, go);
    }
    private void OnShowItem(int index, GameObject go)
    {
        mOnShowItem?.Invoke(index, go);
    }
    #endregion

    // Global
    private Vector2 _vHalf = Vector2.one * 0.5f;
    #region SnapToit
    /// <summary>
    /// Item callbacks receive the 0-based item index. mOnGroupChanged receives the group and the
    /// group's first item, or null if that item is not in use.
    /// </summary>
    public System.Action<int, GameObject> mOnShowItem;
    public System.Action<int, GameObject> mOnHideItem;
    public System.Action<int, GameObject> mOnCenterItem;
    public System.Action<int, GameObject> mOnEndSnapping;
    public System.Action<int, GameObject> mOnGroupChanged;
    /// <summary>
    /// Arguments: current group, the half-group-shifted rate, content width and itemSize.x.
    /// </summary>
    public System.Action<int, float, float, float> mOnValueChangedEvent;
    public System.Action onMovePanelToIndex;
    public System.Action mOnBeginDragAction;
    public System.Action mOnDragingAction;
    public System.Action mOnEndDragAction;

    public System.Action<int, GameObject> onItemPassSnapPos;

    private int m_itemCount;
    private int m_curGroup = 0; // 默认起始值不会大于0
    private int m_countonepage;
    
    public bool IsSnap = false;
    /// <summary>
    /// Set by Init in snap mode, by MovePanelToIndex and by OnEndDrag; Update clears it only in
    /// snap mode, once the target is reached.
    /// </summary>
    private bool snapping = false;
    public Transform _tranSnap;
    /// <summary>
    /// World-space x or y that the content's position should reach.
    /// </summary>
    float _targetPos;
    private Bounds _bContent;
    private Bounds _bView;
    private int _closestIdx;
    Dictionary<int, bool> _dictItemPassSnapPosInvoked;

    #endregion
    #region MovePanelToTargetPos
    /// <summary>
    /// index is 1-based. In snap mode, Update does the move. Otherwise a 0.5 s tween goes to
    /// (index-1)/(m_itemCount-1); for example, 11 items with index 6 gives rate 0.5. m_curGroup is
    /// restored at once, and scroll callbacks update it while the tween runs. The completion
    /// handler then sets TargetRate from the group reached, so Update does not pull the view back.
    /// </summary>
    public void MovePanelToIndex(int index)
    {
        if (IsSnap)
        {
            _closestIdx = index - 1; // index为item+1后的值
            snapping = true;
            CalSnapTargetPos();
        }
        else
        {
            int savedGroup = m_curGroup;
            m_curGroup = (index - 1); // index为item+1后的值
            if (tweener != null)
            {
                tweener.Kill(false);
            }

            // The direction comes from mArrangeType here, while the rest of the class uses the
            // grid constraint; only the vertical tween goes through TransRate.
            if (mArrangeType == ListItemArrangeType.BottomToTop || mArrangeType == ListItemArrangeType.TopToBottom)
            {
                float rate = (float)m_curGroup / (m_itemCount - 1);
                tweener = m_scrollRect.DOVerticalNormalizedPos(m_scrollRate.TransRate(rate), 0.5f, false);
            }
            else
            {
                float rate = (float)m_curGroup / (m_itemCount - 1);
                tweener = m_scrollRect.DOHorizontalNormalizedPos(rate, 0.5f, false);
            }

            m_curGroup = savedGroup;

            tweener.onComplete = () => {
                int target_page = GetPageFromGroup(m_curGroup);

                TargetRate = m_posCalc.RateFromGroup(target_page * moveCountOnce * m_posCalc.constraintCount);
                TargetRate = m_scrollRate.TransRate(TargetRate);

                onMovePanelToIndex?.Invoke(); // 回调（当页码设置show）
                tweener = null;
            };
        }
    }
    #endregion

    /// <summary>
    /// Does nothing when not paged, while dragging or when not snapping. Each Lerp closes
    /// deltaTime*10 of the remaining gap; at 60 fps that is about a sixth per frame. Snapping stops
    /// once the gap is under 0.0001, and then mOnEndSnapping fires.
    /// </summary>
    void Update()
    {
        if (totalPageCount <= 0) { return; }

        #region Snapit
        if (isDrag)
        {
            return;
        }
        
        if (!snapping)
        {
            return;
        }

        float normalUpdateSpeed = 10f;
        if (IsSnap)
        {
            if (m_posCalc.constraint == GridLayoutGroup.Constraint.FixedRowCount)
            {
                float newPosX = Mathf.Lerp(m_scrollRect.content.transform.position.x, _targetPos, Time.deltaTime * normalUpdateSpeed);
                m_scrollRect.content.transform.position = new Vector3(newPosX, m_scrollRect.content.transform.position.y, 0);
            }
            else
            {
                float newPosY = Mathf.Lerp(m_scrollRect.content.transform.position.y, _targetPos, Time.deltaTime * normalUpdateSpeed);
                m_scrollRect.content.transform.position = new Vector3(m_scrollRect.content.transform.position.x, newPosY, 0);
            }

            if (Mathf.Abs((m_posCalc.constraint == GridLayoutGroup.Constraint.FixedRowCount ? m_scrollRect.content.transform.position.x : m_scrollRect.content.transform.position.y) - _targetPos) < 0.0001f)
            {
                snapping = false;
                GameObject item = null;
                if (m_used_item.TryGetValue(_closestIdx, out item))
                {
                    mOnEndSnapping?.Invoke(_closestIdx, item);
                }
                else
                {
                    Debug.LogError($"### [ZALROVIAScrollView] _closestIdx [{_closestIdx}] invalid.");
                }
            }
        }
        else
        {
            // 直接滑动
            if (tweener != null) { return; }

            if (m_posCalc.constraint == GridLayoutGroup.Constraint.FixedRowCount)
            {
                m_scrollRect.horizontalNormalizedPosition = Mathf.Lerp(m_scrollRect.horizontalNormalizedPosition, TargetRate, Time.deltaTime * normalUpdateSpeed);
            }
            else
            {
                m_scrollRect.verticalNormalizedPosition = Mathf.Lerp(m_scrollRect.verticalNormalizedPosition, TargetRate, Time.deltaTime * normalUpdateSpeed);
            }
        }
        #endregion
    }
    /// <summary>
    /// Zero keeps the prefab's size and the grid's cellSize.
    /// </summary>
    Vector2 itemSize = new Vector2(0f, 0f);
    #region InitItem
    /// <summary>
    /// Instantiates from the handle loaded in Init; a nonzero itemSize overrides each instance's
    /// sizeDelta.
    /// </summary>
    private GameObject LoadGameObject()
    {
        if (this.m_ResReq == null)
        {
            UIHelper.AsyncLoadAsset(m_item_prefab_name + ".prefab", (resHandle) =>
            {
                m_ResReq = resHandle;
            });
        }
        if (this.m_ResReq == null)
        {
            Logger.Log("SyncLoadAsset error ", m_item_prefab_name);
        }
        GameObject item = (GameObject)GameObject.Instantiate((UnityEngine.Object)m_ResReq.obj);
        if (itemSize != new Vector2(0f, 0f))
        {
            (item.transform as RectTransform).sizeDelta = itemSize;
        }
        return item;
    }

    void MoveUnShowPos(GameObject go)
    {
        // Items are parked far off-screen rather than deactivated.
        go.transform.localPosition = new Vector3(-10000, -10000, 0);
    }
    #endregion

    #region Event
    /// <summary>
    /// Adding half a group's rate makes the current group change when the view is halfway through a
    /// cell, not at its leading edge. InitShowItem runs on every change, and mOnGroupChanged fires
    /// only when the group differs.
    /// </summary>
    void ScrollRectValueChange(Vector2 value)
    {
        float rate = m_posCalc.RateFromValueChange(value);
        int prevGroup = this.m_curGroup;

        // GroupBoundary的处理
        float calcRate = rate + m_posCalc.OneGroupRate() / 2;

        m_curGroup = m_posCalc.GroupFromRate(calcRate);

        InitShowItem();

        mOnValueChangedEvent?.Invoke(m_curGroup, calcRate, this.m_scrollRect.content.sizeDelta.x, this.itemSize.x);

        if (prevGroup != m_curGroup)
        {
            GameObject item = null;
            m_used_item.TryGetValue(m_curGroup * m_posCalc.constraintCount, out item);
            mOnGroupChanged?.Invoke(m_curGroup, item);
        }
    }
    private bool isDrag;
    private float beginDragRate;     // 开始拖动的Rate
    private float endDragRate;       // 停止拖动的Rate
    #endregion
    #region Drag
    public void OnBeginDrag(PointerEventData eventData)
    {
        // isDrag keeps Update from easing the content while the user holds it.
        isDrag = true;
        beginDragRate = m_scrollRate.GetCurRate();

        mOnBeginDragAction?.Invoke();
    }

    public void OnDrag(PointerEventData eventData)
    {
        mOnDragingAction?.Invoke();
    }

    /// <summary>
    /// snapping is set before the moveCountOnce check, and mOnEndDragAction is skipped when
    /// moveCountOnce is 0.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
        snapping = true;
        endDragRate = m_scrollRate.GetCurRate();

        if (moveCountOnce == 0) { return; }
        if (IsSnap)
        {
            CalClosestIdx();
            CalSnapTargetPos();
        }
        else
        {
            CalTargetRate();
        }

        mOnEndDragAction?.Invoke();
    }
    /// <summary>
    /// The Max guard prevents division by zero; for example, group 5 with a moveCountOnce of 2
    /// gives page 2.
    /// </summary>
    private int GetPageFromGroup(int group) { return group / Math.Max(moveCountOnce, 1); }
    /// <summary>
    /// Picks the in-use item nearest to _tranSnap along the scroll axis in world space. On a tie
    /// the first one found is kept, and with no items in use _closestIdx is unchanged.
    /// </summary>
    public void CalClosestIdx()
    {
        float minDistance = float.PositiveInfinity;

        foreach (KeyValuePair<int, GameObject> kv in m_used_item)
        {
            Vector2 nowpos = kv.Value.transform.position;
            float curDistance = 0f;
            if (m_posCalc.constraint == GridLayoutGroup.Constraint.FixedRowCount)
            {
                curDistance = Mathf.Abs(nowpos.x - _tranSnap.position.x);
            }
            else
            {
                curDistance = Mathf.Abs(nowpos.y - _tranSnap.position.y);
            }
            
            if (curDistance < minDistance)
            {
                minDistance = curDistance;
                _closestIdx = kv.Key;
            }
        }
    }

    void CalSnapTargetPos()
    {
        CalContentBounds();
        CalViewBounds();
        CalSnapPos();
    }

    void CalContentBounds()
    {
        _bContent = GetBounds(m_scrollRect.content);
    }

    private void CalViewBounds()
    {
        _bView = GetBounds(m_scrollRect.viewport);
    }

    /// <summary>
    /// World-space axis-aligned bounds enclosing the four corners and the transform's position.
    /// </summary>
    Bounds GetBounds(RectTransform tran)
    {
        Vector3[] wCorner = new Vector3[4];
        tran.GetWorldCorners(wCorner);
        Vector3 wCenter = tran.position;
        Bounds bounds = new Bounds(wCenter, Vector3.zero);
        for (int i = 0; i < wCorner.Length; i++)
        {
            bounds.Encapsulate(wCorner[i]);
        }
        return bounds;
    }

    /// <summary>
    /// Treats item i's centre as lying (i + 0.5) cells from the content's position along the axis.
    /// Example for horizontal scrolling: snap x 0, cell 100 and index 3 give a target of -350. The
    /// cell is negated for vertical scrolling, where items run downward.
    /// </summary>
    void CalSnapPos()
    {
        if (!IsSnap)
        {
            return;
        }

        float cellSize = 0f;
        float targetPos = 0f;
        if (m_posCalc.constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            cellSize = CellSize().x;
            targetPos = _tranSnap.position.x;
        }
        else
        {
            cellSize = -CellSize().y; // 纵向时item自上而下排列
            targetPos = _tranSnap.position.y;
        }
        // 吸附到最近的位置
        _targetPos = targetPos - (_closestIdx + 0.5f) * cellSize; // （ + 0.5是为了中止值）
    }

    // 获取操作半径
    // 这里会受item缩放影响
    Vector2 CellSize()
    {
        CalContentBounds();
        return _bContent.size / m_itemCount;
    }

    /// <summary>
    /// A forward drag goes to the page after the one holding (endRate - offset); a backward drag
    /// goes to the page holding (endRate + offset). Example with one item per group and per page,
    /// cells 100, no padding and a scroll length of 1000: from 0.2 to 0.25, dragRate 0.24 gives
    /// group 2, and the target is group 3, rate 0.3. The first and last pages go to the begin and
    /// end rates; the result is clamped.
    /// </summary>
    private void CalTargetRate()
    {
        float dragRate = endDragRate;
        // 简单判断拖动方向
        if (endDragRate - beginDragRate > 0)
        {
            dragRate -= NextPageOffset * m_posCalc.OneGroupRate();
        }
        else
        {
            dragRate += NextPageOffset * m_posCalc.OneGroupRate();
        }
        // 拖动结束的位置对应第几组的第几个
        int targetGroup = m_posCalc.GroupFromRate(dragRate);
        int target_page = GetPageFromGroup(targetGroup);
        if (endDragRate - beginDragRate > 0)
        {
            if (target_page >= totalPageCount - 1)
            {
                TargetRate = m_scrollRate.GetEndRate();
            }
            else
            {
                TargetRate = m_posCalc.RateFromGroup((target_page + 1) * moveCountOnce * m_posCalc.constraintCount);
                TargetRate = m_scrollRate.TransRate(TargetRate);
            }
        }
        else
        {
            if (target_page <= 0)
            {
                TargetRate = m_scrollRate.GetBeginRate();
            }
            else
            {
                TargetRate = m_posCalc.RateFromGroup(target_page * moveCountOnce * m_posCalc.constraintCount);
                TargetRate = m_scrollRate.TransRate(TargetRate);
            }
        }
        TargetRate = m_posCalc.AdjustRate(TargetRate);
    }
    #endregion

    #region Member
    /// <summary>
    /// Null until the async load callback stores it.
    /// </summary>
    private ResHandle m_ResReq;

    private ZALROVIAScrollViewPosCalc m_posCalc = new ZALROVIAScrollViewPosCalc();

    private ScrollRect m_scrollRect;
    private RectTransform m_scrollRectRectTrans;
    /// <summary>
    /// Both are overwritten by Init from the viewport size.
    /// </summary>
    private int INIT_ITEM_COUNT = 20;
    private int SHOW_ITEM_RANGE = 5;
    private List<GameObject> m_free_item = new List<GameObject>();
    /// <summary>
    /// Keyed by 0-based item index; every value is an instance taken from m_free_item.
    /// </summary>
    private Dictionary<int, GameObject> m_used_item = new Dictionary<int, GameObject>();

    // 滚动跨页相关
    private int totalPageCount;
    private ZALROVIAScrollViewRate m_scrollRate;
    #endregion

    [SerializeField]
    protected ListItemArrangeType mArrangeType;

    DG.Tweening.Tweener tweener;
}



/// <summary>
/// Grid geometry copied from a GridLayoutGroup. A group is one column when FixedRowCount is set
/// (horizontal scrolling) and one row otherwise.
/// </summary>
public class ZALROVIAScrollViewPosCalc
{
    // 横向滚动时，每组的上边界是按添加item的顺序数
    // 纵向滚动时，每组的左边界是按添加item的顺序数
    // 假设横向滚动，每个item是正方行的，纵向滚动， 则是按纵向数


    public void Init(GridLayoutGroup gridLayoutGroup, Vector2 customCellSize)
    {
        this.spacing = gridLayoutGroup.spacing;

        if (customCellSize == Vector2.zero)
        {
            this.cellSize = gridLayoutGroup.cellSize;
        }
        else
        {
            this.cellSize = customCellSize;
        }

        this.constraint = gridLayoutGroup.constraint;
        this.constraintCount = gridLayoutGroup.constraintCount;
        this.padding = gridLayoutGroup.padding;
        if (this.constraintCount <= 0)
        {
            constraintCount = 1;
        }
    }
    public RectOffset padding;
    // 获取content的尺寸
    public Vector2 CalcContentSize(int itemCount, Vector2 rectsizeDelta)
    {
        Vector2 contentSize = new Vector2();
        if (constraint == GridLayoutGroup.Constraint.FixedRowCount)// 横向滚动
        {
            int groupCount = (itemCount + constraintCount - 1) / constraintCount;
            m_totalContentWidth = cellSize.x * groupCount + spacing.x * (groupCount - 1) + padding.left + padding.right;
            contentSize = new Vector2(m_totalContentWidth, rectsizeDelta.y);
            m_totalMoveLength = m_totalMoveContentWidth = m_totalContentWidth - (int)rectsizeDelta.x;
        }
        else if (constraint == GridLayoutGroup.Constraint.FixedColumnCount)// 纵向滚动
        {
            int groupCount = (itemCount + constraintCount - 1) / constraintCount;
            m_totalContentHeight = cellSize.y * groupCount + spacing.y * (groupCount - 1) + padding.top + padding.bottom;
            contentSize = new Vector2(rectsizeDelta.x, m_totalContentHeight);
            m_totalMoveLength = m_totalMoveContentHeight = m_totalContentHeight - (int)rectsizeDelta.y;
        }
        return contentSize;
    }
    /// <summary>
    /// One extra group plus as many whole cells as fit; spacing is ignored.
    /// </summary>
    public int GetShowCountOnePage(Vector2 rectsizeDelta)
    {
        if (constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            return constraintCount + (int)(rectsizeDelta.x / cellSize.x) * constraintCount;
        }
        else
        {
            return constraintCount + (int)(rectsizeDelta.y / cellSize.y) * constraintCount;
        }
    }
    // 根据index计算出位置
    public Vector3 CalcPos(int index)
    {
        int group = index / constraintCount;
        int indexInGroup = index - group * constraintCount;
        if (constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            Vector2 pos = PosFromGroup(group, indexInGroup);
            return new Vector3(pos.x + cellSize.x / 2, -pos.y - cellSize.y / 2, 0);
        }
        else if (constraint == GridLayoutGroup.Constraint.FixedColumnCount)
        {
            Vector2 pos = PosFromGroup(group, indexInGroup);
            return new Vector3(pos.x + cellSize.x / 2, -pos.y - cellSize.y / 2, 0);
        }
        return Vector3.zero;
    }

    // 调整scrollrect的值 在0f~1f间
    public float AdjustRate(float rate)
    {
        if (rate > 1.0f)
        {
            rate = 1.0f;
        }
        else if (rate < 0f)
        {
            rate = 0f;
        }
        return rate;
    }
    // 根据scrollrect的值 计算出底部位置
    public float RateFromValueChange(Vector2 value)
    {
        if (constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            return value.x;
        }
        else
        {
            return 1f - value.y;
        }
    }

    /// <summary>
    /// The share of the scroll length one cell spans, spacing excluded. For example, 100 / 140 is
    /// about 0.714. It returns 0 when the content does not scroll.
    /// </summary>
    public float OneGroupRate()
    {
        if (m_totalMoveLength == 0)
        {
            return 0;
        }
        return (constraint == GridLayoutGroup.Constraint.FixedRowCount ? cellSize.x : cellSize.y) / m_totalMoveLength;
    }

    public int GroupFromRate(float rate)
    {
        float pos = rate * m_totalMoveLength;
        return GroupFromPos(pos);
    }
    /// <summary>
    /// Takes an item index and returns its group's leading edge as a rate. It is not clamped;
    /// CalTargetRate clamps with AdjustRate.
    /// </summary>
    public float RateFromGroup(int index)
    {
        Vector2 pos = PosFromGroup(index / constraintCount, 0);
        if (constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            return pos.x / m_totalMoveLength;
        }
        else
        {
            return pos.y / m_totalMoveLength;
        }
    }
    #region AboutRate
    private Vector2 PosFromGroup(int group, int indexInGroup)
    {
        Vector2 v2pos = new Vector2(0f, 0f);
        if (constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            v2pos.x = group * (cellSize.x + spacing.x) + padding.left;
            v2pos.y = indexInGroup * (cellSize.y + spacing.y) + padding.top;
            return v2pos;
        }
        else
        {
            v2pos.x = indexInGroup * (cellSize.x + spacing.x) + padding.left;
            v2pos.y = group * (cellSize.y + spacing.y) + padding.top;
            return v2pos;
        }
    }

    /// <summary>
    /// Inverse of PosFromGroup along the scroll axis; the int cast truncates toward zero.
    /// </summary>
    private int GroupFromPos(float pos)
    {
        if (constraint == GridLayoutGroup.Constraint.FixedRowCount)
        {
            return (int)((pos - padding.left) / (cellSize.x + spacing.x));
        }
        else
        {
            return (int)((pos - padding.top) / (cellSize.y + spacing.y));
        }
    }
    #endregion
    #region MyPanel attribute
    public Vector2 cellSize = new Vector2(0f, 0f);
    public Vector2 spacing = new Vector2(0f, 0f);
    public GridLayoutGroup.Constraint constraint = GridLayoutGroup.Constraint.FixedRowCount;
    public int constraintCount = 1;
    #endregion

    #region Utils
    private float m_totalContentWidth;
    private float m_totalContentHeight;
    private float m_totalMoveContentWidth;
    private float m_totalMoveContentHeight;
    /// <summary>
    /// Set by CalcContentSize; the only length the rate conversions read.
    /// </summary>
    private float m_totalMoveLength;
    #endregion
}

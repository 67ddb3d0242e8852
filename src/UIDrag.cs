/*
 * Relays drag events arriving on this GameObject to several scroll components, so a child can be
 * dragged while the surrounding list still scrolls. Start subscribes OnBeginDrag, OnDrag,
 * OnEndDrag and OnClick through UIEventTriggerListener. Each drag callback then calls, in a fixed
 * order, the optional handler field, the UIDynamicScrollView, the ZALROVIAScrollView, the
 * ScrollRect and the ScalableScrollRect, skipping whichever is absent. The scroll targets are
 * found lazily from the ancestors and cached in the public fields, which can also be assigned in
 * the Inspector so no lookup is needed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDrag : MonoBehaviour {

    /// <summary>
    /// When false, a drag clears eligibleForClick on the pointer event at its start and sets it
    /// back at its end, so a press that turned into a drag is not treated as a click.
    /// </summary>
    public bool EnableClickWhenDrag;


    /// <summary>
    /// 滚动容器
    /// 上下级关系的结构:监听对象(本脚本所在的GameObject) < ScrollViewRect < UIDynamicScrollView。
    /// 留出ScrollViewRect + UIDynamicScrollView的接口是为了防止OnBeginDrag,OnDrag,OnEndDrag这三个接口被其他同学使用而丢失原来应有的功能。
    /// </summary>
    public ScrollRect mScrollViewRect;
    public UIDynamicScrollView mDynamicScrollView;
    public ZALROVIAScrollView mZALROVIAScrollView;

    private ScalableScrollRect _scalableScrollRect;

    /// <summary>
    /// 处理拖拽事件
    /// </summary>
    public IBeginDragHandler mBeginDrag;
    public IEndDragHandler mEndDrag;
    public IDragHandler mDrag;

    public ScrollRect ScrollViewRect
    {
        get
        {
            // Unity's bool conversion treats a missing or destroyed component as false, so a
            // failed or stale lookup is retried on every access instead of staying cached.
            if (mScrollViewRect) return mScrollViewRect;
            mScrollViewRect = GameTool.FindInParents<ScrollRect>(gameObject);
            return mScrollViewRect;
        }
    }
    public UIDynamicScrollView DynamicScrollView
    {
        get
        {
            if (mDynamicScrollView) return mDynamicScrollView;
            // The dynamic view is taken from the same GameObject as the ScrollRect, not from one
            // of its ancestors; with no ScrollRect the getter returns null and caches nothing.
            if (ScrollViewRect)
            {
                mDynamicScrollView = ScrollViewRect.GetComponent<UIDynamicScrollView>();
                return mDynamicScrollView;
            }

            return null;
        }
    }
    public ZALROVIAScrollView ZalroviaScrollView
    {
        get
        {
            if (mZALROVIAScrollView) return mZALROVIAScrollView;
            if (ScrollViewRect)
            {
                mZALROVIAScrollView = ScrollViewRect.GetComponent<ZALROVIAScrollView>();
                return mZALROVIAScrollView;
            }

            return null;
        }
    }

    public ScalableScrollRect ScalableSR
    {
        get
        {
            if (_scalableScrollRect == null)
            {
                // GetComponentInParent checks this GameObject itself before its ancestors.
                _scalableScrollRect = this.gameObject.GetComponentInParent<ScalableScrollRect>();
            }
            return _scalableScrollRect;
        }
        set
        {
            _scalableScrollRect = value;
        }
    }

    void Start()
    {
        UIEventTriggerListener.Get(gameObject).onBeginDrag += OnBeginDrag;
        UIEventTriggerListener.Get(gameObject).onDrag += OnDrag;
        UIEventTriggerListener.Get(gameObject).onEndDrag += OnEndDrag;
        UIEventTriggerListener.Get(gameObject).onClick += OnClick;
    }

    private void OnClick(GameObject go)
    {
    }

    public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!EnableClickWhenDrag)
        {
            eventData.eligibleForClick = false;
        }

        if (mBeginDrag != null)
        {
            mBeginDrag.OnBeginDrag(eventData);
        }

        // Each target is checked on its own, so when several exist they all receive the same
        // event, with the dynamic views called before the ScrollRect itself.
        if (DynamicScrollView)
        {
            DynamicScrollView.OnBeginDrag(eventData);
        }
        if (ZalroviaScrollView)
        {
            ZalroviaScrollView.OnBeginDrag(eventData);
        }
        if (ScrollViewRect)
        {
            ScrollViewRect.OnBeginDrag(eventData);
        }
        if (ScalableSR)
        {
            ScalableSR.OnBeginDrag(eventData);
        }
    }
    public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (mDrag != null)
        {
            mDrag.OnDrag(eventData);
        }
        if (DynamicScrollView)
        {
            DynamicScrollView.OnDrag(eventData);
        }
        if (ZalroviaScrollView)
        {
            ZalroviaScrollView.OnDrag(eventData);
        }
        if (ScrollViewRect)
        {
            ScrollViewRect.OnDrag(eventData);
        }
        if (ScalableSR)
        {
            ScalableSR.OnDrag(eventData);
        }
    }
    public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!EnableClickWhenDrag)
        {
            eventData.eligibleForClick = true;
        }

        if (mEndDrag != null)
        {
            mEndDrag.OnEndDrag(eventData);
        }

        if (DynamicScrollView)
        {
            DynamicScrollView.OnEndDrag(eventData);
        }
        if (ZalroviaScrollView)
        {
            ZalroviaScrollView.OnEndDrag(eventData);
        }
        if (ScrollViewRect)
        {
            ScrollViewRect.OnEndDrag(eventData);
        }
        if (ScalableSR)
        {
            ScalableSR.OnEndDrag(eventData);
        }
    }

}

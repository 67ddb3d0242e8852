/*
 * Pools the item GameObjects of a dynamic scroll view per prefab, and holds the serializable
 * prefab settings and tuning parameters. ItemPool recycles in two stages: RecycleItem only parks
 * an item, still active, in a temporary list that GetItem reuses first. ClearTmpRecycledItem later
 * deactivates those items and moves them to the long-term pool. GetItem falls back to the
 * long-term pool and finally to CreateItem, and stamps each item with the pool's padding and a new
 * id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class ItemPool
{
    GameObject mPrefabObj;
    string mPrefabName;
    float mPadding;
    float mStartPosOffset;
    int mInitCreateCount = 1;
    /// <summary>
    /// Static, so ids come from one counter shared by every pool and increase with each GetItem
    /// call.
    /// </summary>
    static int mCurItemIdCount = 0;

    RectTransform mItemParent;

    List<UIDynamicScrollViewItem> mTmpPooledItemList = new List<UIDynamicScrollViewItem>();
    List<UIDynamicScrollViewItem> mPooledItemList = new List<UIDynamicScrollViewItem>();

    public ItemPool()
    {
    }
    /// <summary>
    /// Deactivating the template makes each clone start inactive until CreateItem activates it; the
    /// createCount warm-up items are then deactivated again and placed in the long-term pool.
    /// </summary>
    public void Init(GameObject prefabObj, float padding, float startPosOffset, int createCount, RectTransform parent)
    {
        mPrefabObj = prefabObj;
        mPrefabName = mPrefabObj.name;
        mInitCreateCount = createCount;
        mPadding = padding;
        mStartPosOffset = startPosOffset;
        mItemParent = parent;
        mPrefabObj.SetActive(false);
        for (int i = 0; i < mInitCreateCount; i++)
        {
            UIDynamicScrollViewItem item = CreateItem();
            RecycleItemReal(item);
        }
    }

    public UIDynamicScrollViewItem GetItem()
    {
        mCurItemIdCount++;
        UIDynamicScrollViewItem item = null;
        // Temporarily recycled items are taken first, last in first out; they were never
        // deactivated, so they can be reused right away.
        if (mTmpPooledItemList.Count > 0)
        {
            int count = mTmpPooledItemList.Count;
            item = mTmpPooledItemList[count - 1];
            mTmpPooledItemList.RemoveAt(count - 1);
            item.gameObject.SetActive(true);
        }
        else
        {
            int count = mPooledItemList.Count;
            if (count == 0)
            {
                item = CreateItem();
            }
            else
            {
                item = mPooledItemList[count - 1];
                mPooledItemList.RemoveAt(count - 1);
                item.gameObject.SetActive(true);
            }
        }
        item.Padding = mPadding;
        // Padding is reapplied on every fetch, while StartPosOffset is set only when the item is
        // created.
        item.ItemId = mCurItemIdCount;
        return item;
    }

    public void DestroyAllItem()
    {
        // Temporary items are moved into the long-term list first so they are destroyed too; items
        // currently handed out are left alone.
        ClearTmpRecycledItem();
        int count = mPooledItemList.Count;
        for (int i = 0; i < count; i++)
        {
            GameObject.DestroyImmediate(mPooledItemList[i].gameObject);
        }
        mPooledItemList.Clear();
    }

    public UIDynamicScrollViewItem CreateItem()
    {
        GameObject go = GameObject.Instantiate(mPrefabObj, Vector3.zero, Quaternion.identity, mItemParent);
        go.SetActive(true);
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.localScale = Vector3.one;
        rect.localPosition = Vector3.zero;
        rect.localEulerAngles = Vector3.zero;
        // The prefab root must carry UIDynamicScrollViewItem; otherwise item is null and the next
        // line throws.
        var item = go.GetComponent<UIDynamicScrollViewItem>();
        item.ItemPrefabName = mPrefabName;
        item.StartPosOffset = mStartPosOffset;
        return item;
    }
    void RecycleItemReal(UIDynamicScrollViewItem item)
    {
        item.gameObject.SetActive(false);
        mPooledItemList.Add(item);
    }

    public void RecycleItem(UIDynamicScrollViewItem item)
    {
        mTmpPooledItemList.Add(item);
    }

    public void ClearTmpRecycledItem()
    {
        int count = mTmpPooledItemList.Count;
        if (count == 0)
        {
            return;
        }
        for (int i = 0; i < count; i++)
        {
            RecycleItemReal(mTmpPooledItemList[i]);
        }
        mTmpPooledItemList.Clear();
    }
}
[System.Serializable]
public class ItemPrefabConfData
{
    public GameObject mItemPrefab;
    public float mPadding;
    public int mInitCreateCount;//Desprecated
    public float mStartPosOffset;
}
public class UIDynamicScrollViewInitParam
{
    /// <summary>
    /// Returns a new instance on each call, so callers can change its fields without affecting
    /// anyone else.
    /// </summary>
    public static UIDynamicScrollViewInitParam CopyDefaultInitParam()
    {
        return new UIDynamicScrollViewInitParam();
    }
    public float mDistanceForRecycle0 = 300; // when an item's distance to viewport border larger than this value,recycle it
    public float mDistanceForNew0 = 200;     // display new item when and items' distance to viewport border smaller than this value 
    public float mDistanceForRecycle1 = 300; // when an item's distance to viewport border larger than this value,recycle it
    public float mDistanceForNew1 = 200;     // display new item when and items' distance to viewport border smaller than this value 
    public float mSmoothDumpRate = 0.3f; // used for ease effect when dragging and moving
    public float mSnapFinishThreshold = 0.01f; // the moving speed threshold to determine wether the snap moving is finished.
    public float mSnapVecThreshold = 145f; // used to determine the direction when released drag
    public float mItemDefaultWithPaddingSize = 20;
}

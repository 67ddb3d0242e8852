/*
 * Static UI helpers that wrap scene, activation, layout, geometry and asset loading calls.
 * GetGameObject loads a prefab through the resource manager and stores its ResHandle in the uis
 * map under the loaded object. DestroyGameObject later uses that map to dispose the handle before
 * destroying the object, so objects from GetGameObject should be destroyed here and not with
 * Object.Destroy.
 */
using System.Collections.Generic;
using DG.Tweening;
using AlteZo;
using XLua;
using UnityEngine.Events;
using TMPro;
using UnityEngine.Networking;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public static class UIHelper
{
    /// <summary>
    /// Maps each object loaded by GetGameObject to its load handle, so DestroyGameObject can
    /// release the handle; objects from other sources are never added.
    /// </summary>
    static Dictionary<GameObject, ResHandle> uis = new Dictionary<GameObject, ResHandle>(32);

    public static string GetActiveSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }

    public static void SetActive(GameObject go, bool active)
    {
        if (go == null) return;

        // Only calls SetActive when the state really changes, so calls that change nothing do no
        // work.
        if (go.activeSelf != active)
            go.SetActive(active);
    }

    public static void SetActive(Component cmp, bool active)
    {
        if (cmp == null) return;

        if (cmp.gameObject.activeSelf != active)
            cmp.gameObject.SetActive(active);
    }

    public static void SetActiveRecursively(GameObject go, bool active)
    {
        GameTool.SetActive(active, go.transform);
    }

    public static void SetActiveRecursively(bool bActive, params Transform[] tfs)
    {
        GameTool.SetActive(bActive, tfs);
    }

    public static void SetActiveRecursively(bool bActive, params GameObject[] objs)
    {
        GameTool.SetActive(bActive, objs);
    }
    
    /// <summary>
    /// Initialises the UI3D manager the first time a module is requested, so callers need no
    /// separate init step.
    /// </summary>
    public static UI3DModule CreateUI3DModule(string ui_name)
    {
        if (!Singleton<UI3DManager>.Instance.IsInit)
            Singleton<UI3DManager>.Instance.Init();
        return Singleton<UI3DManager>.Instance.CreateUI3DModule(ui_name);
    }

    public static void RemoveAllUI3DModules()
    {
        Singleton<UI3DManager>.Instance.RemoveAllUI3DModules();
    }
    public static void GetGameObject(string name, Action<GameObject> callBack)
	{
        GameObject go;

        AlteZo.Singleton<AlteZo.ResourceManager>.Instance.AsyncLoadAsset(name, (ResHandle resHandle) =>
        {
            go = (GameObject)resHandle.obj;
            SetActive(go, true);
            // Dictionary.Add throws if the same object is already tracked, so each loaded object
            // is registered once, until DestroyGameObject removes it.
            if (go != null) uis.Add(go, resHandle);

            callBack(go);
        });

    }

    public static void AsyncLoadAsset(string name, Action<ResHandle> callBack)
    {
        AlteZo.Singleton<AlteZo.ResourceManager>.Instance.AsyncLoadAsset(name, (ResHandle resHandle) =>
        {
            callBack(resHandle);
        });
    }

    public static bool HasResource(string name)
    {
        // The name is lower-cased before the manifest lookup, so "Icon.prefab" and "icon.prefab"
        // match the same entry.
        return AlteZo.Singleton<AlteZo.ResourceManager>.Instance.manifest.Contains(name.ToLower());
    }

    public static void DestroyGameObject(GameObject o)
    {
        ResHandle handle;

        // Objects without a stored handle skip the release step and are only destroyed.
        if (uis.TryGetValue(o, out handle))
        {
            handle.Dispose();
            uis.Remove(o);
        }
        Object.Destroy(o);
    }

    public static void DestroyGameObject(Component o)
    {
        DestroyGameObject(o.gameObject);
    }

    public static string GetDeviceModel()
    {
        return SystemInfo.deviceModel;
    }

    public static void InvokeBangWidthChangeListeners(int uiBangWidth)
    {
        AnchorAreaPanel.onBangWidthChange.Invoke(uiBangWidth);
        SafeAreaPanel.onBangWidthChange.Invoke(uiBangWidth);
    }

    /// <summary>
    /// Anchors at 0 and 1 with a zero sizeDelta stretch the rect to its parent's full size; scale
    /// and position are reset too, so leftover offsets are removed.
    /// </summary>
    public static void SetRectTransformToFillFullScreen(RectTransform rt)
    {
        if (rt == null) return;
        rt.localScale = Vector3.one;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        rt.anchoredPosition = Vector3.zero;
    }

    public static List<RaycastResult> CreateEventSystemRaycastResultList()
    {
        return new List<RaycastResult>();
    }

    public static void RefreshLayout(RectTransform rectTrans)
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTrans);
    }

    public static Vector3 ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam)
    {
        Vector3 pos = Vector3.zero;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out pos);
        return pos;
    }

    public static Bounds GetBounds(RectTransform rect)
    {
        // The Unity object test is false for both null and destroyed rects; either case returns a
        // default Bounds with zero centre and zero size.
        if (rect)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            // Starts as a zero-size box at the first corner and grows to take in the other three,
            // giving the axis-aligned world box around the rect.
            var bounds = new Bounds(corners[0], Vector3.zero);
            for (var i = 1; i < corners.Length; i++)
            {
                bounds.Encapsulate(corners[i]);
            }
            return bounds;
        }
        return new Bounds();
    }
}

using AlteZo;
using UnityEngine;

/// <summary>
/// Small GameObject helpers shared by the UI components.
/// </summary>
public static class GameTool
{
    /// <summary>
    /// Sets the active state of each transform and all of its descendants.
    /// </summary>
    public static void SetActive(bool bActive, params Transform[] tfs)
    {
        foreach (var tf in tfs)
        {
            if (tf == null)
                continue;
            tf.gameObject.SetActive(bActive);
            for (int i = 0; i < tf.childCount; i++)
                SetActive(bActive, tf.GetChild(i));
        }
    }

    public static void SetActive(bool bActive, params GameObject[] objs)
    {
        foreach (var go in objs)
        {
            if (go != null)
                SetActive(bActive, go.transform);
        }
    }

    /// <summary>
    /// Puts go and all of its descendants on the layer.
    /// </summary>
    public static void SetLayer(GameObject go, int layer)
    {
        if (go == null)
            return;
        go.layer = layer;
        Transform tf = go.transform;
        for (int i = 0; i < tf.childCount; i++)
            SetLayer(tf.GetChild(i).gameObject, layer);
    }

    /// <summary>
    /// Hangs an existing object under parent with an identity local transform and returns it.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject go)
    {
        if (go == null)
            return null;
        Transform tf = go.transform;
        tf.SetParent(parent != null ? parent.transform : null, false);
        tf.ResetLocal();
        return go;
    }

    public static T AddMissingComponent<T>(GameObject go) where T : Component
    {
        return go.SafeGetComponent<T>();
    }

    /// <summary>
    /// The first T on go or on one of its parents, or null.
    /// </summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;
        for (Transform tf = go.transform; tf != null; tf = tf.parent)
        {
            T comp = tf.GetComponent<T>();
            if (comp != null)
                return comp;
        }
        return null;
    }

    /// <summary>
    /// The object's path from its root, e.g. "Root/UI/Panel".
    /// </summary>
    public static string GetHierarchy(GameObject go)
    {
        return go == null ? "" : go.transform.GetPath().TrimEnd('/');
    }
}

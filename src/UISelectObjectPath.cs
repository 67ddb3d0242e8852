/*
 * Spawns one child object under this component, either by loading a named asset through
 * UIHelper.GetGameObject or by instantiating an assigned object. Each spawned object is stretched
 * to fill the screen, given this object's layer and tracked. CallAfterLoad does the same from an
 * already loaded ResHandle and keeps that handle. Clear destroys tracked objects and disposes kept
 * handles, and it runs on destroy. Two helpers split a selection path into a folder and a name.ext
 * pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AlteZo;

//选择加载物体组件
public class UISelectObjectPath : MonoBehaviour
{
    /// <summary>
    /// Only self exists, matching GetSpawnParentGo, which always returns this object.
    /// </summary>
    public enum LoadToType
    {
        self,//加载到自身
    }

    public enum SelectType
    {
        selectByPath,//通过路径加载
        selectByObject,//通过拖拽加载
    }
    public enum SelectFrom
    {
        selectFromAsset,//从资源加载
        selectFromAB,//通过AB加载
    }


    //设置要加载的物体
    [HideInInspector]
    public UnityEngine.Object selectObj;
    //设置是否在该场景加载
    [HideInInspector]
    public bool canLoadForScene = false;
    //设置加载的方式
    [HideInInspector]
    public SelectType selectType = SelectType.selectByPath;
    //设置资源来源
    [HideInInspector]
    public SelectFrom selectFrom = SelectFrom.selectFromAsset;
    //设置要加载到的位置
    [HideInInspector]
    public LoadToType loadToType = LoadToType.self;

    //设置物体名称（用于路径加载）
    [HideInInspector]
    public string m_ObjectName = "";
    //设置物体在工程中的目录（用于路径加载）
    [HideInInspector]
    public string objectCDPath = "";
    //设置物体guid
    [HideInInspector]
    public string objectGUID = "";

    //是否自动加载
    [HideInInspector]
    public bool m_auto_load = false;

    /// <summary>
    /// Keeps the auto load to the first enable.
    /// </summary>
    bool m_has_loaded = false;

    public void SetObjectName(string _name)
    {
        this.m_ObjectName = _name;
    }

    /// <summary>
    /// Objects and handles owned by this component until Clear.
    /// </summary>
    private List<GameObject> spawnGoList = new List<GameObject>();
    private List<ResHandle> luaSpawnHandleList = new List<ResHandle>();
    /// <summary>
    /// For a path load, the result is set only if GetGameObject calls back before returning.
    /// Otherwise null comes back and the object is attached later.
    /// </summary>
    public GameObject SpawnOneObject(string name)
    {
        GameObject go = null;
        GameObject inst = null;
        switch (selectType)
        {
            case SelectType.selectByPath:
                // No name means nothing is loaded.
                if (string.IsNullOrEmpty(m_ObjectName))
                {
                    return null;
                }

                //通过路径加载
                UIHelper.GetGameObject(m_ObjectName, (GameObject returnGO) =>
                {
                    inst = returnGO;
                    if (null == inst)
                    {
                        // The hierarchy path, with quotes removed, points to this component in the
                        // log.
                        AlteZo.Logger.LogError("the m_ObjectName is Error:" + m_ObjectName + " this object can't instance to add!-->" + GameTool.GetHierarchy(gameObject).Replace("\"", ""));
                        return;
                    }
                    go = GameTool.AddChild(GetSpawnParentGo(), inst);
                    OnSpawned(go);
                });
                break;
            case SelectType.selectByObject:
                // A null selectObj spawns nothing and returns null.
                if (null != selectObj)
                {
                    UnityEngine.Object obj = UnityEngine.GameObject.Instantiate(selectObj);
                    go = GameTool.AddChild(GetSpawnParentGo(), obj as GameObject);
                    OnSpawned(go);
                }
                break;
            default:
                break;
        }
        return go;
    }

    // A path load finishes later, so its object is recorded from the load's callback.
    void OnSpawned(GameObject go)
    {
        if (null != go)
        {
            UIHelper.SetRectTransformToFillFullScreen(go.GetComponent<RectTransform>());
            GameTool.SetLayer(go, gameObject.layer);

            // Tracking lets Clear destroy it later.
            spawnGoList.Add(go);
        }
    }

    //调用已有的go进行隐藏加载
    public GameObject CallAfterLoad(string name, ResHandle luaReq = null)
    {
        // Takes an already loaded handle. Its object is parented but not added to spawnGoList, so
        // Clear disposes the handle without destroying the object. A handle whose object is
        // missing is neither kept nor disposed.
        GameObject go = null;
        GameObject inst = null;

        switch (selectType)
        {
            case SelectType.selectByPath:
                //获取加载好的对象
                if (null != luaReq)
                {
                    inst = luaReq.obj as GameObject;
                }
                else
                {
                    AlteZo.Logger.LogError("the ResRequest is Error:" + m_ObjectName + " this object can't add!-->" + GameTool.GetHierarchy(gameObject).Replace("\"", ""));
                }

                if (null == inst)
                {
                    AlteZo.Logger.LogError("the m_ObjectName is Error:" + m_ObjectName + " this object can't add!-->" + GameTool.GetHierarchy(gameObject).Replace("\"", ""));
                    return go;
                }
                go = GameTool.AddChild(GetSpawnParentGo(), inst);

                break;
            case SelectType.selectByObject:
                // selectObj must be set here; Instantiate with null throws.
                UnityEngine.Object obj = UnityEngine.GameObject.Instantiate(selectObj);
                go = GameTool.AddChild(GetSpawnParentGo(), obj as GameObject);
                break;
            default:
                break;
        }

        if (null != go)
        {
            UIHelper.SetRectTransformToFillFullScreen(go.GetComponent<RectTransform>());
            GameTool.SetLayer(go, gameObject.layer);
            if (null != luaReq)
            {
                luaSpawnHandleList.Add(luaReq);
            }
        }
        return go;
    }

    public virtual void Clear()
    {
        // Entries already destroyed compare equal to null in Unity and are skipped.
        int i = spawnGoList.Count - 1;
        for (; i >= 0; i--)
        {
            GameObject spawnGo = spawnGoList[i];
            if (null != spawnGo)
            {
                UIHelper.DestroyGameObject(spawnGo);
            }
        }
        spawnGoList.Clear();

        foreach (ResHandle loadReq in luaSpawnHandleList)
        {
            loadReq.Dispose();
        }
        luaSpawnHandleList.Clear();

    }
    protected virtual void OnDestruct()
    {

    }

    GameObject GetSpawnParentGo()
    {
        return this.gameObject;
    }

    private void OnDestroy()
    {
        Clear();
    }

    /// <summary>
    /// The flag is set even when the load yields nothing, so a failed auto load is not retried on
    /// later enables.
    /// </summary>
    private void OnEnable()
    {
        if (m_auto_load && !m_has_loaded)
        {
            SpawnOneObject("AutoLoad0");
            m_has_loaded = true;
        }
    }

    [HideInInspector]
    public bool autoContact = true;

    /// <summary>
    /// The last underscore marks the extension: ui/icons/bg_main_png gives bg_main_png, then
    /// bg_main.png. With no slash the whole string is used. With no underscore, Substring(0, -1)
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public string GetABNameBySelectPath(string selectPath)
    {
        AlteZo.Logger.Log("GetABNameBySelectPath begin selectPath=", selectPath);
        int pos = selectPath.LastIndexOf("/");
        string nameWithExtension = selectPath.Substring(pos + 1);
        AlteZo.Logger.Log("GetABNameBySelectPath nameWithExtension=", nameWithExtension);
        pos = nameWithExtension.LastIndexOf("_");
        string name = nameWithExtension.Substring(0, pos);
        string extension = nameWithExtension.Substring(pos + 1);

        string rePath = name + "." + extension;
        AlteZo.Logger.Log("GetABNameBySelectPath return rePath=", rePath);

        return rePath;
    }

    /// <summary>
    /// Keeps everything before the last slash, so ui/icons/bg_main_png gives ui/icons. A path
    /// without a slash throws ArgumentOutOfRangeException.
    /// </summary>
    public string GetABCDPathBySelectPath(string selectPath)
    {
        // assetbundle中/rpg_client/item/test/test_jpg
        //分出item/test, 为c d

        int pos = selectPath.LastIndexOf("/");
        string rePath = selectPath.Substring(0, pos);

        return rePath;
    }
}

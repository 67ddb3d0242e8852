/*
 * Keeps the named GameObjects and click registrations set up on a UI prefab, and hands them to
 * Lua. Awake builds a name-to-GameObject table from m_objectList. GetUIComponent then caches
 * components by type string and object name the first time each one is found. SetShow drives the
 * rest. The first time the view is shown, it stores the Lua table and builds one click listener
 * context per registered control, bound to that table. Hiding removes the listeners but keeps the
 * contexts until the next show or OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XLua;
using Logger = AlteZo.Logger;

/// <summary>
/// 为了节省内存,UI上面所有的Component都存储在这里,且不在这里赋值,方便Lua层清除引用。
/// </summary>
public class UIView : MonoBehaviour
{
    [Header("程序需要绑定Click事件的控件")]
    [SerializeField] private RegisterObjectClickOnView[] m_onClickListeners; //程序需要绑定Click事件的控件
    [Header("程序需要Get的控件:")]
    [SerializeField] private List<RegisterObjectOnView> m_objectList = new List<RegisterObjectOnView>();  //程序需要Get的控件:

    private Dictionary<string, GameObject> m_name_2_gameobjects = new Dictionary<string, GameObject>();
    /// <summary>
    /// Outer key is the type string given to GetUIComponent, inner key the object name; filled
    /// lazily and emptied whenever CreateObjectTable runs.
    /// </summary>
    private Dictionary<string, Dictionary<string, Component>> m_type_2_component_table = new Dictionary<string, Dictionary<string, Component>>();
    /// <summary>
    /// Only read by RemoveUIInputListeners, and only when it is non-null.
    /// </summary>
    private Dictionary<UnityEngine.GameObject, IInputEventListenerContext> m_guide_input_click_event_listeners;  //UI Click Listener
    /// <summary>
    /// Keyed like the click registrations; rebuilt on every show and disposed in OnDestroy.
    /// </summary>
    private Dictionary<string, IInputEventListenerContext> m_ui_input_click_event_listeners = new Dictionary<string, IInputEventListenerContext>();

    /// <summary>
    /// Starts false, so a first SetShow(false) returns early and leaves the GameObject's active
    /// state untouched.
    /// </summary>
    private bool m_is_show;  //is show on screen
    /// <summary>
    /// Cached in Awake so GetGameObject can still log a name after the component has been
    /// destroyed.
    /// </summary>
    private string m_object_name = "";
    /// <summary>
    /// Set only the first time the view is shown; tables passed on later shows are ignored.
    /// </summary>
    private LuaTable m_ui_script;

    private void Awake()
    {
        CreateObjectTable();
        m_object_name = gameObject.name;
    }

    /// <summary>
    /// Showing activates the GameObject before listeners are added; hiding removes listeners before
    /// deactivating. Repeating the current state does nothing, so listeners are not rebuilt twice.
    /// </summary>
    public void SetShow(bool b_show, LuaTable ui_table)
    {
        if (m_is_show == b_show)
        {
            return;
        }
        m_is_show = b_show;
        if (b_show)
        {
            SetActive(GetGameObject(), true);
            OnShow(ui_table);
        }
        else
        {
            OnHide();
            SetActive(GetGameObject(), false);
        }
    }
    /// <summary>
    /// Calls GameObject.SetActive only when activeSelf differs from the requested state.
    /// </summary>
    public static void SetActive(GameObject go, bool active)
    {
        if (go == null)
        {
            return;
        }

        if (go.activeSelf != active)
        {
            go.SetActive(active);
        }
    }
    private void OnShow(LuaTable ui_table)
    {
        if (m_ui_script == null)
        {
            m_ui_script = ui_table;
        }
        AddUIInputListeners();
    }

    private void OnHide()
    {
        RemoveUIInputListeners();
    }

    private void OnDestroy()
    {
        foreach (var item in m_ui_input_click_event_listeners)
        {
            item.Value.Dispose();
        }

        if (m_ui_script != null)
        {
            m_ui_script = null;
        }    
    }

    /// <summary>
    /// Both tables are cleared, so components cached earlier are dropped. An entry with an empty
    /// m_name is stored under its GameObject's name; for example, an empty name on an object named
    /// "Btn" is stored as "Btn".
    /// </summary>
    private void CreateObjectTable()
    {
        m_name_2_gameobjects.Clear();
        m_type_2_component_table.Clear();

        if (m_objectList != null)
        {
            for (int i = 0; i < m_objectList.Count; ++i)
            {
                RegisterObjectOnView registerObject = m_objectList[i];
                var go = registerObject.m_gameobject;
                if (go != null)
                {
                    string objName = registerObject.m_name;
                    if (string.IsNullOrEmpty(objName))
                    {
                        objName = go.name;
                    }
                    if (m_name_2_gameobjects.ContainsKey(objName))
                    {
                        Logger.LogError("CreateObjectTable Contains Same Key ->", objName, "<-  , Please Check!");
                        continue;
                    }
                    m_name_2_gameobjects.Add(objName, go);
                }
            }
        }
    }

    //---------------------------MonoEvent 与 事件的关联部分-------------------------
    private void AddUIInputListeners()
    {
        // Old contexts are disposed first, so each show starts from a fresh set bound to the
        // current m_ui_script.
        foreach (var item in m_ui_input_click_event_listeners)
        {
            item.Value.Dispose();
        }
        m_ui_input_click_event_listeners.Clear();
        if (m_onClickListeners != null)
        {
            //这里不判断m_ui_input_click_event_listeners中是否有相同key  
            //因为需要处理制作预设的过程中,如果拷贝了一个已拥有程序绑定Click事件的控件,会导致程序无法正常工作
            for (int i = 0; i < m_onClickListeners.Length; ++i)
            {
                RegisterObjectClickOnView registerObject = m_onClickListeners[i];
                var go = registerObject.m_gameobject;
                if (go != null)
                {
                    string objName = registerObject.m_name;
                    if (string.IsNullOrEmpty(objName))
                    {
                        objName = go.name;
                    }
                    if (m_ui_input_click_event_listeners.ContainsKey(objName))
                    {
                        Logger.LogError("[UI] AddUIInputClickListeners Contains Same Key ->", objName, "<-  , Please Check!");
                        continue;
                    }
                    IInputEventListenerContext listener = new InputClickListenerContext(m_ui_script, objName, go, null, registerObject.m_playaudio, registerObject.m_ani, false);
                    m_ui_input_click_event_listeners.Add(objName, listener);
                }
            }
        }
    }

    /// <summary>
    /// Contexts are only told to remove their listeners, not disposed or cleared; they remain in
    /// the dictionary until AddUIInputListeners or OnDestroy.
    /// </summary>
    private void RemoveUIInputListeners()
    {
        var enumerator = m_ui_input_click_event_listeners.GetEnumerator();
        while (enumerator.MoveNext())
        {
            enumerator.Current.Value.RemoveListener();
        }

        if (m_guide_input_click_event_listeners != null)
        {
            foreach (var item in m_guide_input_click_event_listeners)
            {
                item.Value.RemoveListener();
            }
        }
    }

    /// <summary>
    /// 获取GameObject
    /// </summary>
    /// <param name="name">GameObject Name</param>
    /// <returns></returns>
    public GameObject GetGameObject(string name)
    {
        if (m_name_2_gameobjects.Count == 0)  //当预设Awake/Start异常,物件未被创建到字典中时  
        {
            // With an empty m_objectList this rebuild runs on every call and clears the component
            // cache each time.
            CreateObjectTable();
        }

        if (m_name_2_gameobjects.ContainsKey(name))
        {
            return m_name_2_gameobjects[name];
        }

        return null;
    }

    /// <summary>
    /// 获取UI组件GameObject
    /// </summary>
    /// <param name="type">Component.Type.ToString</param>
    /// <param name="name">GameObject Name</param>
    /// <returns></returns>
    public Component GetUIComponent(string type, string name)
    {
        var go = GetGameObject(name);

        if (go == null)
        {
            return null;
        }
        Dictionary<string, Component> key_2_component_table;
        if (m_type_2_component_table.ContainsKey(type))
        {
            key_2_component_table = m_type_2_component_table[type];
        }
        else
        {
            key_2_component_table = new Dictionary<string, Component>();
            m_type_2_component_table.Add(type, key_2_component_table);
        }

        if (key_2_component_table.ContainsKey(name))
        {
            return key_2_component_table[name];
        }

        var component = go.GetComponent(type);
        if (component != null)
        {
            key_2_component_table.Add(name, component);
            return component;
        }

        return null;
    }

    /// <summary>
    /// 获取mono.gameobject
    /// </summary>
    /// <returns></returns>
    public GameObject GetGameObject()
    {
        // A destroyed Unity object compares equal to null, so this logs using the name cached in
        // Awake.
        if (this == null)
        {
            Logger.LogError(m_object_name, "GetGameObject null");
        }
        return base.gameObject;
    }
}

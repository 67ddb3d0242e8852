/*
 * Boot is the entry component. Awake applies the logging switch, registers the instance, adds a
 * CoroutineManager and enters GamePrecedure. Update and LateUpdate then drive input, Lua, jobs,
 * resources and the camera in a fixed order, skipping everything once GamePrecedure reports
 * BReleased. OnApplicationQuit tears the singletons down in a set order. Logger wraps
 * UnityEngine.Debug behind a flag read once, and copies every Unity log message to FileStreamNI
 * unless IsPublishApk is set. TimeProfiler keeps the first start and end tick per name and dumps
 * the elapsed milliseconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XLua;
using UnityEngine.AI;
using XLua.LuaDLL;

namespace AlteZo
{
    public class Boot : MonoBehaviour
    {
        public Transform Root;
        public GameObject andLibGo;
        /// <summary>
        /// Set in Awake; GetInstance returns null before any Boot has woken, and the last Boot to
        /// wake replaces earlier ones.
        /// </summary>
        public static Boot _instance = null;
        GUIStyle fontStyle = null;
        [SerializeField]
        public Texture2D tex;
        public static Boot GetInstance()
        {
            return _instance;
        }

        void Awake()
        {
            InitDebugInfo();
            // Set before the first Logger call below, so "Game Start" already follows the switch.
            UnityEngine.Debug.unityLogger.logEnabled = AppConst.LogEnable;
            // Assigned before GamePrecedure.Enter, so GetInstance already returns this object
            // during Enter.
            _instance = this;
            this.gameObject.AddComponent<CoroutineManager>();

            Logger.Info("Game Start");

            GamePrecedure.Instance.Enter();
        }

        void Update()
        {
            // Once released, none of the managers below are ticked again.
            if (GamePrecedure.Instance.BReleased)
                return;


            EasyTouchController.Instance.Update(Time.deltaTime);
            LuaEngine.Instance.Update();

            JobManager.Instance.Update();
            // The HasInstance check avoids touching a ResourceManager that does not exist yet. The
            // time is passed in milliseconds: 0.016 s becomes 16.
            if (ResourceManager.HasInstance())
                ResourceManager.Instance.Update(Time.deltaTime * 1000);
        }

        void OnRectTransformDimensionsChange()
        {

        }

        //从头开始一次整体重启，临时方案
        public void ReEnter(string sceneKey)
        {
            // The key is stored before restarting, so the new run can read it.
            PlatformManager.Instance.SetUniqSceneKey(sceneKey);
            Singleton<GamePrecedure>.Instance.ReEnter();
        }

        void LateUpdate()
        {
            if (GamePrecedure.Instance.BReleased)
                return;


            EasyTouchController.Instance.DoLateUpdate();
            CCameraManager.Instance.LateUpdate(Time.deltaTime);
            LuaEngine.Instance.LateUpdate();
            // Restart and clear requests run at the end of the frame, after input, Lua and the
            // camera have finished.
            GamePrecedure.Instance.TryRestart();
            GamePrecedure.Instance.TryClear();              //也许可以放到FixedUpdate里，让物理正常运行
            ErrorSystem.CheckShowErrorPop();                //可着情况弹出奔溃框
        }

        void OnApplicationQuit()
        {
            //蛋疼的问题，应用运行时手动关闭程序，OnDestroy会在没有调用的情况下销毁GameObject，导致Singleton里持有的GameObject全部消失。
            //所以如果强行把Singleton放在Destroy里的话，很容易造成空指针，特别是在关闭应用之后，因为这时候程序正常的逻辑已经结束了，又不会崩溃，不好调查。
            //把Singleton放在这里销毁的话，就可以保证GameObject存在，不会因为隐式的销毁导致空指针了
            Singleton<JobManager>.DestroyInstance();
            Singleton<ResourceManager>.DestroyInstance();
            // The Lua log hooks are set to zero pointers before the Lua engine is destroyed;
            // GamePrecedure, which drives the others, goes last; the log file is closed after "Game End".
            XLua.LuaDLL.Lua.lua_logalloctab(IntPtr.Zero);
            XLua.LuaDLL.Lua.lua_logrehashtab(IntPtr.Zero);
            XLua.LuaDLL.Lua.lua_logallocstring(IntPtr.Zero);
            XLua.LuaDLL.Lua.lua_logallocclosure(IntPtr.Zero);
            XLua.LuaDLL.Lua.lua_logallocudata(IntPtr.Zero);
            Singleton<LuaEngine>.DestroyInstance();
            Singleton<GamePrecedure>.DestroyInstance();
            Logger.Info("Game End");
            Core.FileStreamNI.Destroy();
        }

        private void InitDebugInfo()
        {
            // Builds a red, 30-pixel, centred style with tex as its background.
            fontStyle = new GUIStyle();
            fontStyle.normal.background = tex;
            fontStyle.normal.textColor = new Color(1, 0, 0);//设置字体颜色
            fontStyle.alignment = TextAnchor.MiddleCenter;
            fontStyle.fontSize = 30;//当前字体大小
        }
    }

    [LuaCallCSharp(GenFlag.No)]
    public static class Logger
    {
        /// <summary>
        /// True means logging is on; it is copied once from AppConst.LogEnable
        /// and never updated.
        /// </summary>
        private static bool s_IsLogEnabled = false;
        /// <summary>
        /// Runs on first use of Logger. The handler is registered once, and
        /// logMessageReceivedThreaded can call it from any thread. Messages of every level are
        /// written; stack traces are written only for exceptions.
        /// </summary>
        static Logger()
        {
            s_IsLogEnabled = AppConst.LogEnable;
            Application.logMessageReceivedThreaded += delegate (string logStr, string stackTrace, LogType logType) {
                if (!AppConst.IsPublishApk)
                    Core.FileStreamNI.fsni_log(logStr,-1);
                if(logType == LogType.Exception)
                {
                    if (!AppConst.IsPublishApk)
                        Core.FileStreamNI.fsni_log(stackTrace, -1);
                }
            };
        }
        /// <summary>
        /// Returns the message unchanged. Log, ColorLog, Info, LogWarning and LogError pass their
        /// message through it; the *Format variants do not.
        /// </summary>
        public static string WrapLog(string msg)
        {
            return msg;
        }

        public static void Log(string msg, params object[] args)
        {
            if (!s_IsLogEnabled)
                return;

            msg = WrapLog(msg);
            // With no arguments the message is logged verbatim, so braces in it need no escaping;
            // with arguments it is treated as a format string.
            if (args.Length == 0)
                UnityEngine.Debug.Log(msg);
            else
                UnityEngine.Debug.LogFormat(msg, args);
        }

        public static void LogFormat(string msg, params object[] args)
        {
            if (!s_IsLogEnabled)
                return;

            msg = WrapLog(msg);
            if (args.Length == 0)
                UnityEngine.Debug.Log(msg);
            else
                UnityEngine.Debug.LogFormat(msg, args);
        }

        /// <summary>
        /// 以指定颜色输出日志到控制台
        /// </summary>
        public static void ColorLog(string color, string msg, params object[] args)
        {
            if (!s_IsLogEnabled)
                return;

            // The colour tag is added before formatting, so ColorLog("red", "hp {0}", 5) logs
            // "<color=red>hp 5</color>".
            msg = string.Format("<color={0}>{1}</color>", color, WrapLog(msg));
            if (args.Length == 0)
                UnityEngine.Debug.Log(msg);
            else
                UnityEngine.Debug.LogFormat(msg, args);
        }

        public static void Info(string msg, params object[] args)
        {
            if (!s_IsLogEnabled)
                return;

            msg = WrapLog(msg);
            if (args.Length == 0)
                UnityEngine.Debug.Log(msg);
            else
                UnityEngine.Debug.LogFormat(msg, args);
        }

        public static void LogWarning(string msg, params object[] args)
        {
            if (!s_IsLogEnabled)
                return;

            msg = WrapLog(msg);
            if (args.Length == 0)
                UnityEngine.Debug.LogWarning(msg);
            else
                UnityEngine.Debug.LogWarningFormat(msg, args);
        }

        public static void LogWarningFormat(string msg, params object[] args)
        {
            if (!s_IsLogEnabled)
                return;

            // Always formats, even with no arguments, so literal braces in msg must be doubled.
            UnityEngine.Debug.LogWarningFormat(msg, args);
        }

        public static void LogError(string msg, params object[] args)
        {
            if (!s_IsLogEnabled)
                return;

            msg = WrapLog(msg);
            if (args.Length == 0)
                UnityEngine.Debug.LogError(msg);
            else
                UnityEngine.Debug.LogErrorFormat(msg, args);
        }

        public static void LogErrorFormat(string msg, params object[] args)
        {
            if (!s_IsLogEnabled)
                return;

            UnityEngine.Debug.LogErrorFormat(msg, args);
        }

        public static void Assert(bool condition, string msg, params object[] args)
        {
            // Unlike the logging methods, this ignores the logging switch and throws whenever the
            // condition is false.
            if (condition)
                return;

            throw new Exception(string.Format(msg, args));
        }

        public static void LogException(Exception exception)
        {
            if (!s_IsLogEnabled)
                return;

            UnityEngine.Debug.LogException(exception);
        }

        public static void ClearConsole()
        {

        }
    }

    /// <summary>
    /// 时间测量工具类
    /// </summary>
    public static class TimeProfiler
    {
        /// <summary>
        /// Only the first Start per name is kept, and End records only the first result. Entries
        /// are never removed, so each name is measured once per run.
        /// </summary>
        static Dictionary<string, long> m_StartTick = new Dictionary<string, long>();
        static Dictionary<string, long> m_TimeCost = new Dictionary<string, long>();

        public static void Start(string name)
        {
            if (!m_StartTick.ContainsKey(name))
                m_StartTick.Add(name, DateTime.Now.Ticks);
        }

        public static void End(string name)
        {
            long startTick = 0;
            if (!m_TimeCost.ContainsKey(name) && m_StartTick.TryGetValue(name, out startTick))
            {
                long ticks = DateTime.Now.Ticks - startTick;
                m_TimeCost.Add(name, ticks);
            }
        }

        /// <summary>
        /// 将所有统计输出
        /// </summary>
        public static void Dump()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("--------------TimeProfiler----------------");
            m_TimeCost.ForEach((name, cost) =>
            {
                // DateTime ticks are 100 ns, so multiplying by 0.0001 gives milliseconds: 25,000
                // ticks becomes 2.5ms.
                sb.AppendFormat("{0}   => {1}ms", name, cost * 0.0001d).AppendLine();
            });
            Logger.Log(sb.ToString());
        }
    }


}

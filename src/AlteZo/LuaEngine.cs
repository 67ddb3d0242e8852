/*
 * Drives the game's Lua side from Unity. Start takes the shared xLua environment, exposes
 * gLoadFileData as a Lua global and runs the 'launch' module; after that, Update and LateUpdate
 * call the Lua globals GameMain_Update and GameMain_LateUpdate every frame. A restart requested
 * through RequestToRestart is carried out at the start of the next Update: it disposes the
 * environment and runs Start again. Dispose calls GameMain_Exit before tearing the environment
 * down. Network events are passed to the Lua function GlobalHandleNetworkEvent, which is looked up
 * on first use and cached.
 */
using System;
using UnityEngine;
using XLua;
using XLua.LuaDLL;

namespace AlteZo
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class LuaEngine : Singleton<LuaEngine>
    {
        private bool m_bStarted = false;
        private bool m_bNeedRestart = false;
        private LuaEnv m_Env = null;

        private LuaFunction mHandleNetworkEvent;

        public void Start()
        {
            if (m_bStarted)
            {
                return;
            }
            
            // AlteZoLuaEnvironment owns the environment; this class only keeps a reference to it.
            m_Env = AlteZoLuaEnvironment.LuaEnv;
            // The loader is registered before 'launch' runs, so Lua code can call it while
            // loading.
            RegisterFuncsManually();
            m_Env.DoString("require 'launch'");
            m_bStarted = true;
        }
        
        public void Update()
        {
            if (!m_bStarted)
            {
                return;
            }

            // The restart runs here and skips this frame's GameMain_Update.
            if (m_bNeedRestart)
            {
                Restart();
                return;
            }
            
            if (Application.isEditor)
            {
                // In the editor, the native network loop is pumped here, and pumped a second time
                // when the first call returns nonzero.
                if (Lua.lua_netloop(m_Env.L) != 0)
                {
                    Lua.lua_netloop(m_Env.L);
                }
            }
            
            m_Env.DoString("GameMain_Update()");
        }

        public void LateUpdate()
        {
            if (!m_bStarted)
            {
                return;
            }

            if (m_Env != null)
            {
                m_Env.ClearNull();
            }

            Tick();
            // Get returns null when Lua has not defined GameMain_LateUpdate, and the call is then
            // skipped.
            m_Env.Global.Get<Action>("GameMain_LateUpdate")?.Invoke();
        }

        public void ClearNullStart(int batchSize)
        {
            if (m_Env != null)
            {
                m_Env.ClearNullStart(batchSize);
            }
        }

        public void Restart()
        {
            if (m_bStarted && m_Env != null)
            {
                AlteZoLuaEnvironment.Dispose();
                // The cached function belongs to the disposed environment, so it is dropped and
                // looked up again in the new one.
                mHandleNetworkEvent = null;
                m_bStarted = false;
                Start();
            }
            else
            {
                Logger.LogWarning("Oooooops, nothing can be restarted");
            }

            m_bNeedRestart = false;
        }

        public void RequestToRestart()
        {
            m_bNeedRestart = true;
        }

        public override void Dispose()
        {
            if (m_bStarted && m_Env != null)
            {
                m_Env.DoString("GameMain_Exit()");
                AlteZoLuaEnvironment.Dispose();

                m_bStarted = false;
                m_Env = null;
            }

            base.Dispose();
        }

        public void Tick()
        {
            if (m_Env != null)
            {
                m_Env.Tick();
            }
        }

        public LuaEnv GetEnv()
        {
            return m_Env;
        }

        public void HandleNetworkEvent(int ev, int opcode, UnmanagedDataView data)
        {
            if (mHandleNetworkEvent == null)
            {
                // If the global is not defined yet, the field stays null and the lookup is retried
                // on the next event.
                mHandleNetworkEvent = m_Env.Global.Get<LuaFunction>("GlobalHandleNetworkEvent");
            }


            mHandleNetworkEvent?.Call(ev, opcode, data);
        }

        private void RegisterFuncsManually()
        {
            Lua.lua_pushstdcallcfunction(m_Env.L, gLoadFileData);
            if (Lua.xlua_setglobal(m_Env.L, "gLoadFileData") != 0)
                throw new Exception("call xlua_setglobal fail!");
        }

        /// <summary>
        /// Because it is registered as a raw C function, it is static and marked
        /// MonoPInvokeCallback for AOT platforms such as IL2CPP. It takes a filename as argument 1
        /// and always returns one value: the file contents, or an empty string when nothing was
        /// loaded. Any C# exception is turned into a Lua error instead of crossing into native
        /// code.
        /// </summary>
        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        private static int gLoadFileData(IntPtr L)
        {
            try
            {
                string filename = Lua.lua_tostring(L, 1);
                LuaStringView luaString = Singleton<ResourceManager>.Instance.LoadLuaStringFromFile(L, filename);
                if (!luaString.IsNull())
                {
                    Lua.lua_pushtstr(L, luaString.pointer);
                    return 1;
                }
                else
                {
                    Lua.lua_pushstring(L, "");
                    return 1;
                }
            }
            catch (Exception e)
            {
                return Lua.luaL_error(L, "c# exception:" + e);
            }
        }
    }
}// namespace AlteZo

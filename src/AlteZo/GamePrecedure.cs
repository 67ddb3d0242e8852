/*
 * Drives the app's startup and restart flow. Enter shows a splash page from a separately loaded
 * asset bundle and waits for ResourceManager to be ready, then shows either a forced-update popup
 * or starts the Lua engine. The splash stays up for at least c_SplashDuration seconds;
 * RemoveSplash and the keepSplashPage coroutine share m_IsShowingSplash and m_IsGameReady, so
 * whichever finishes last removes it. Restart only records an option, and a later TryClear or
 * TryRestart acts on it by calling Release, which destroys the game's singletons and the children
 * of /Root. The splash bundle also supplies the update and error popups, and the mask camera is
 * shown while the game is torn down and hidden again before Lua starts.
 */
using Core;
using UnityEngine;
using XLua;

namespace AlteZo
{
    [LuaCallCSharp]
    public class GamePrecedure : Singleton<GamePrecedure>
    {
        /// <summary>
        /// Minimum number of seconds the splash stays visible. It is also the pause before a
        /// restart re-runs the startup check.
        /// </summary>
        private const float c_SplashDuration = 3f;

        private GameObject m_SplashObj;
        private GameObject m_UpdatePopObj;

        private GameObject m_ErrorPopObj;

        private AssetBundle m_SplashAB;

        /// <summary>
        /// True from splash instantiation until keepSplashPage's wait ends. While it is set,
        /// RemoveSplash only records that the game is ready.
        /// </summary>
        private bool m_IsShowingSplash;
        /// <summary>
        /// Set by RemoveSplash so that keepSplashPage removes the splash itself once its wait ends.
        /// </summary>
        private bool m_IsGameReady;
        public static bool IsDisposing { get; private set; }
        /// <summary>
        /// Set true only at the end of a Release that got past the /Root lookup. ReEnter and
        /// WaitAndRestart clear it again.
        /// </summary>
        private bool bReleased = false;

        public bool BReleased
        {
            get { return bReleased; }
            set { bReleased = value; }
        }

        /// <summary>
        /// Pending action recorded by Restart. TryClear and TryRestart each act only on their own
        /// value.
        /// </summary>
        private RestartOption m_RestartOption;
        /// <summary>
        /// One-shot callback: Release invokes it after a completed teardown and then clears it.
        /// </summary>
        public System.Action OnReleaseEnd = null;

        public GamePrecedure()
        {
            // MaskCamera is looked up once here; if it is absent, ShowMaskCamera does nothing for
            // this instance.
            m_MaskCameraGO = GameObject.Find("MaskCamera");
            ShowMaskCamera(false);
        }

        public void Enter()
        {
            showSplashPage();
            // If resources aren't ready yet, checkUpdateApp is deferred to onReady. It
            // unsubscribes itself when it runs, so it fires once.
            if (Singleton<ResourceManager>.Instance.IsReady())
            {
                checkUpdateApp();
            }
            else
            {
                Singleton<ResourceManager>.Instance.onReady += checkUpdateApp;
            }
        }

        public void Restart(RestartOption option)
        {
            // Only records the option; nothing happens until TryClear or TryRestart is called.
            m_RestartOption = option;
        }

        public void TryClear()
        {
            // Tears down only when the pending option is Clear. The option is not reset, so a
            // later call releases again.
            if (m_RestartOption != RestartOption.Clear)
            {
                return;
            }

            Logger.Info("Restart with option: " + m_RestartOption.ToString());
            GL.Clear (true, true, Color.black);
            Release ();
        }

        public void TryRestart()
        {
            if (m_RestartOption != RestartOption.Update)
            {
                return;
            }

            Logger.Info("Restart with option: " + m_RestartOption.ToString());
            GL.Clear (true, true, Color.black);
            Release();
            // The restart runs as a coroutine after Release, so the startup check happens
            // c_SplashDuration seconds later.
            CoroutineManager.Instance.StartCoroutineRequestInternal(WaitAndRestart(), false);
        }

        private System.Collections.IEnumerator WaitAndRestart()
        {
            yield return new WaitForSeconds (c_SplashDuration);
            // Mirrors ReEnter after the delay: it clears the released flag, re-runs the update
            // check and resets the option to None.
            bReleased = false;
            if (Singleton<ResourceManager>.Instance.IsReady())
            {
                checkUpdateApp();
            }
            else
            {
                Singleton<ResourceManager>.Instance.onReady += checkUpdateApp;
            }

            m_RestartOption = RestartOption.None;
        }

        public void ChangeScene(string sceneKey)
        {
            // Stores the scene key, then requests an Update restart, which takes effect only at
            // the next TryRestart.
            PlatformManager.Instance.SetUniqSceneKey(sceneKey);
            Restart(RestartOption.Update);
        }

        public void ReEnter()
        {
            // Same steps as the end of WaitAndRestart, but without the wait.
            bReleased = false;
            if (Singleton<ResourceManager>.Instance.IsReady())
            {
                checkUpdateApp();
            }
            else
            {
                Singleton<ResourceManager>.Instance.onReady += checkUpdateApp;
            }

            m_RestartOption = RestartOption.None;
        }

        public void Release()
        {
            try
            {
                // The mask camera is turned on first so it stays active while objects are
                // destroyed. The UI, camera, input and Lua singletons go before /Root's children,
                // and jobs, resources, versions and languages go after them.
                ShowMaskCamera(true);
                Singleton<UI3DManager>.DestroyInstance();
                Singleton<CCameraManager>.DestroyInstance();
                Singleton<EasyTouchController>.DestroyInstance();
                Singleton<LuaEngine>.DestroyInstance();

                GameObject rootGO = GameObject.Find("/Root");
                // If /Root is missing, the method returns here. The later singletons stay alive,
                // bReleased stays false and OnReleaseEnd is not called.
                if (rootGO == null)
                {
                    return;
                }

                rootGO.transform.DestroyChildren();

                Singleton<JobManager>.DestroyInstance();
                Singleton<ResourceManager>.DestroyInstance();
                Singleton<VersionManager>.DestroyInstance();
                Singleton<MultiLanguageManager>.DestroyInstance();
                Core.FileStreamNI.Destroy();

                // Forces a full collection and waits for finalizers, so finalizers of the released
                // objects have run before bReleased is set.
                System.GC.Collect ();
                System.GC.WaitForPendingFinalizers ();

                
                bReleased = true;
                if (null != OnReleaseEnd)
                {
                    OnReleaseEnd (); 
                    OnReleaseEnd = null;
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and not rethrown, so the caller gets no signal that
                // teardown stopped partway.
                Logger.LogException(ex);
            }
        }

        public void Clear()
        {
            // A lighter teardown than Release. It clears the screen and destroys the UI, camera
            // and input singletons and /Root's children, but leaves Lua, resources and versions
            // alive and does not touch bReleased.
            UnityEngine.GL.Clear(true, true, Color.black);
            Singleton<UI3DManager>.DestroyInstance();
            Singleton<CCameraManager>.DestroyInstance();
            Singleton<EasyTouchController>.DestroyInstance();

            GameObject rootGO = GameObject.Find("/Root");
            if (rootGO == null)
            {
                return;
            }

            rootGO.transform.DestroyChildren();
        }

        public override void Dispose()
        {
            Release ();
            base.Dispose ();
        }

        private void checkUpdateApp()
        {
            // Unsubscribing first makes each onReady subscription fire at most once. Removing a
            // handler that was never added does nothing, so the direct-call path works too.
            Singleton<ResourceManager>.Instance.onReady -= checkUpdateApp;
            if (Singleton<VersionManager>.Instance.NeedUpdateApp())
            {
                showUpdateAppPage();
            }
            else
            {
                StartLua();
            }
        }

        public void RemoveSplash()
        {
            // Trace: if this is called 1 s after Enter, only m_IsGameReady is set, and
            // keepSplashPage removes the splash at 3 s. If it is called at 5 s, the splash and any
            // update popup are destroyed right away.
            m_IsGameReady = true;
            if (m_IsShowingSplash)
            {
                return;
            }

            GameObject.Destroy(m_SplashObj);

            if (m_UpdatePopObj != null)
            {
                GameObject.Destroy(m_UpdatePopObj);
            }
        }

        protected void StartLua()
        {
            // Hides the mask camera before LuaEngine starts, undoing the mask that Release turned
            // on.
            UnityEngine.GL.Clear(true, true, Color.black);
            ShowMaskCamera(false);
            Singleton<LuaEngine>.Instance.Start();
        }

        private void showSplashPage()
        {
            try
            {
                loadSplashAB();
                // If the bundle isn't found, no splash is shown but keepSplashPage still runs. A
                // missing prefab returns before starting it. In both cases m_IsShowingSplash stays
                // false.
                if (m_SplashAB != null)
                {
                    var prefab = m_SplashAB.LoadAsset("splashpage") as GameObject;
                    if (prefab != null)
                    {
                        m_SplashObj = GameObject.Instantiate(prefab);
                        m_SplashObj.SetParent(GameObject.Find("/Root"));
                        m_SplashObj.SetActive(true);
                        m_IsShowingSplash = true;
                    }
                    else
                    {
                        return;
                    }
                }

                CoroutineManager.Instance.StartCoroutineRequestInternal(keepSplashPage(), false);
            }
            catch (System.Exception ex)
            {
                // Failures are reported through ErrorSystem rather than thrown back to Enter.
                ErrorSystem.Set(ErrorSystemOption.ShowSplashErr, ex.Message);
            }
        }

        private void loadSplashAB()
        {
            // path
            string path = "";
            // With AppConst.UseResources, the bundle comes from a fixed platform folder under
            // NeededPath. Otherwise the local manifest is tried first, then the streaming one.
            if (AppConst.UseResources)
            {
                path = System.IO.Path.Combine(AppConst.NeededPath, "abs",
                    Application.platform.ToString(), AppConst.SplashABName);
            }
            else
            {
                var metaText = ResourceManifest.ReadLocalText();
                if (!string.IsNullOrEmpty(metaText))
                {
                    string[] metaLines = metaText.Split(Const.linesep, System.StringSplitOptions.RemoveEmptyEntries);
                    // Only the second non-empty manifest line is checked for the splash bundle. A
                    // manifest with fewer lines throws here, and showSplashPage catches it.
                    if (metaLines[1].StartsWith(AppConst.SplashABName))
                    {
                        path = System.IO.Path.Combine(AppConst.ABPath, "common"
                            , FileMeta.ParseString(metaLines[1]).GetLongName());
                        // A manifest entry whose file is not on disk is discarded, so the
                        // streaming copy is tried next.
                        if (!System.IO.File.Exists(path))
                        {
                            Logger.LogWarning("abfiles not exists in persistent data path!");
                            path = null;
                        }
                    }
                }

                if (string.IsNullOrEmpty(path))
                {
                    string manifestText = ResourceManager.ReadStreamText();
                    if (!string.IsNullOrEmpty(manifestText))
                    {
                        string[] manifestLines = manifestText.Split(Const.linesep, System.StringSplitOptions.RemoveEmptyEntries);
                        // In the streaming manifest, the splash bundle must be on the first line.
                        if (manifestLines[0].EndsWith(AppConst.SplashABName))
                        {
                            path = System.IO.Path.Combine(AppConst.StreamABPath, manifestLines[0]);
                        }
                    }
                }
            }

            Logger.Log("splash abpath: {0}", path);
            if (string.IsNullOrEmpty(path))
            {
                Logger.LogError("Target asset bundle " + AppConst.SplashABName + " not found!");
                return;
            }
            m_SplashAB = AssetBundle.LoadFromFile(path);
        }

        private System.Collections.IEnumerator keepSplashPage()
        {
            // After the minimum wait the splash is released; if the game has already reported
            // ready, it is removed now.
            yield return new WaitForSeconds(c_SplashDuration);
            m_IsShowingSplash = false;
            if (m_IsGameReady)
            {
                RemoveSplash();
            }
        }

        private void showUpdateAppPage() {
            try
            {
                // Uses m_SplashAB, so any failure to load or build the popup ends in the catch
                // below.
                var prefab = m_SplashAB.LoadAsset("forceupdatepopup") as GameObject;
                m_UpdatePopObj = GameObject.Instantiate(prefab);
                m_UpdatePopObj.SetParent(GameObject.Find("/Root"));
                if (m_SplashObj != null)
                    m_UpdatePopObj.GetComponent<Canvas>().sortingOrder = m_SplashObj.GetComponent<Canvas>().sortingOrder + 1;
                m_UpdatePopObj.SetActive(true);
                var uiLang = m_UpdatePopObj.GetComponent<UpdateLangComponent>();
                m_UpdatePopObj.GetChildByName("m_Text").GetComponent<UnityEngine.UI.Text>().text = uiLang.GetLang("forceUpdate");
                m_UpdatePopObj.GetChildByName("m_BtnText").GetComponent<UnityEngine.UI.Text>().text = uiLang.GetLang("btnConfirm");
                {
                    m_UpdatePopObj.GetChildByName("m_Btn").GetComponent<AlteZoButton>().onClick.AddListener(() => {
                        Singleton<VersionManager>.Instance.UpdateApp();
                    });
                }
                
            }
            catch (System.Exception ex)
            {
                ErrorSystem.Set(ErrorSystemOption.ShowUpdateAppErr, ex.Message);

            }
        }

        public void ShowErrorPop(string errorMsg)
        {
            // Only one error popup exists at a time; later calls are ignored until DestroyErrorPop
            // clears the field.
            if(m_ErrorPopObj != null){
                return;
            }
            ShowMaskCamera(true);

            var prefab = m_SplashAB.LoadAsset("ErrorPop") as GameObject;
            m_ErrorPopObj = GameObject.Instantiate(prefab);
            m_ErrorPopObj.SetParent(GameObject.Find("/Root"));
            // 32767 is the largest 16-bit signed value, keeping this canvas above any with a lower
            // sorting order.
            m_ErrorPopObj.GetComponent<Canvas>().sortingOrder = 32767;
            m_ErrorPopObj.SetActive(true);
            var uiLang = m_ErrorPopObj.GetComponent<UpdateLangComponent>();
            m_ErrorPopObj.GetChildByName("m_Text").GetComponent<UnityEngine.UI.Text>().text = errorMsg;
            {
                // The button's only action is quitting the app.
                m_ErrorPopObj.GetChildByName("m_Btn").GetComponent<AlteZoButton>().onClick.AddListener(() => {
                    PlatformManager.QuitApp();
                });
            }
        }

        public void DestroyErrorPop(){
            if(m_ErrorPopObj != null){
                GameObject.Destroy(m_ErrorPopObj);
                m_ErrorPopObj = null;
            }
        }

        GameObject m_MaskCameraGO;
        public void ShowMaskCamera(bool show)
        {
            if (m_MaskCameraGO != null)
            {
                m_MaskCameraGO.SetActive(show);
            }
        }
    }
}

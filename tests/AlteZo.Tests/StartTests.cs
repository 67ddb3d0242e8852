/*
 * Drives the game's start-up frame by frame in a scene built like the player's, against a local
 * resource server that ResourceFixture fills with a launch script, language settings and the
 * splash bundle. Each test calls Run to build the scene, then Pump or Frames to advance EngineLoop
 * until a condition holds. Relaunch quits and resets the engine but keeps the persistent folder,
 * so a later Run finds what an earlier one downloaded. Log messages from any thread go into the
 * shared log list, which is read under a lock through Logged. Dispose clears the static state that
 * the engine reset leaves behind, so the next test starts from scratch.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AlteZo.Tests
{
    /// <summary>Boot started in the scene the player example builds, against the stand-in resource server, frame by frame.</summary>
    public sealed class StartTests : IDisposable
    {
        /// <summary>
        /// Each GameMain hook logs only while the Lua global trace is set. When trace is 'clear',
        /// LateUpdate asks for a Clear restart, so a release happens inside a single frame. The
        /// final 'launch ran' line is the marker tests wait on to know that Lua ran the script.
        /// </summary>
        const string Launch = @"
function GameMain_Update() if trace then CS.UnityEngine.Debug.Log('update') end end
function GameMain_LateUpdate()
    if trace then CS.UnityEngine.Debug.Log('lateupdate') end
    if trace == 'clear' then CS.AlteZo.GamePrecedure.Instance:Restart(CS.AlteZo.RestartOption.Clear) end
end
function GameMain_Exit() CS.UnityEngine.Debug.Log('GameMain_Exit') end
function TouchProxy_OnCSEvent(kind, gesture) CS.UnityEngine.Debug.Log('touch ' .. kind) end
CS.AlteZo.EasyTouchController.Instance:InitEasyTouch(CS.UnityEngine.GameObject.Find('Root'))
CS.UnityEngine.Debug.Log('launch ran')";

        /// <summary>
        /// Owns the served files and the server; tests swap or dispose its Server and write more
        /// content into it.
        /// </summary>
        readonly ResourceFixture res;
        /// <summary>
        /// Filled from the threaded log callback, so every read or write outside a single frame
        /// step goes through a lock.
        /// </summary>
        readonly List<string> log = new List<string>();
        /// <summary>
        /// Set by Run; Child searches under its Root.
        /// </summary>
        Boot boot;

        public StartTests()
        {
            // The language settings name no current language, so the language comes from
            // PlayerPrefs or the OS.
            res = new ResourceFixture("common/launch.lua", Launch, "common/languageSettings.txt",
                "{\"currentLanguage\":\"\",\"baseDictionary\":{\"languageName\":\"\"},\"multiLanguageSets\":[]}");
            // Copies the repository's splash bundle files into the served content under
            // common/<SplashABName>, so a first start can download them.
            string bundle = Path.Combine(Repo(), "assets", "common", AppConst.SplashABName);
            foreach (var f in Directory.GetFiles(bundle))
                res.Write(Path.Combine("common", AppConst.SplashABName, Path.GetFileName(f)), File.ReadAllText(f));
            // The threaded variant also receives messages logged off the main thread by downloads
            // and jobs.
            Application.logMessageReceivedThreaded += OnLog;
            EngineLoop.FixedStep = 0.02f;
        }

        public void Dispose()
        {
            // Quitting before unhooking the log means exit messages still reach the list. The
            // singleton, the scene key and Boot._instance are static, so they are cleared by hand.
            EngineLoop.Quit();
            Application.logMessageReceivedThreaded -= OnLog;
            Singleton<MultiLanguageManager>.DestroyInstance();
            AppConst.UniqSceneKey = "";
            Boot._instance = null;
            res.Dispose();
        }

        /// <summary>
        /// CallerFilePath gives this source file's path at compile time. Two levels above its
        /// folder is the repository root that holds assets.
        /// </summary>
        static string Repo([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

        void OnLog(string text, string stack, LogType type)
        {
            lock (log)
                log.Add(text);
        }

        bool Logged(string text)
        {
            lock (log)
                return log.Contains(text);
        }

        /// <summary>The scene as player/Program.cs makes it, then Boot's Awake (Root set first, as Unity does).</summary>
        void Run()
        {
            new GameObject("PlatformManager").AddComponent<PlatformManager>();
            new GameObject("MaskCamera").AddComponent<Camera>();
            new GameObject("Hidden");
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            var root = new GameObject("Root");
            // Keeping Root inactive while Boot is added delays Boot's Awake until SetActive(true)
            // below, after boot.Root has been assigned.
            root.SetActive(false);
            root.AddComponent<EasyTouch>();
            boot = root.AddComponent<Boot>();
            boot.Root = root.transform;
            root.SetActive(true);
        }

        /// <summary>Quits as the player does and starts a fresh engine; the persistent folder stays.</summary>
        void Relaunch()
        {
            // Quit runs the game's exit path before Reset drops the engine's objects. FixedStep is
            // then set again for the fresh engine.
            EngineLoop.Quit();
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.02f;
            // Clearing the log makes later Logged checks see only messages from the next start.
            lock (log)
                log.Clear();
        }

        /// <summary>A first start that downloads everything and starts Lua; the manifest is saved as the game does 1 s on.</summary>
        void Install()
        {
            Run();
            var rm = ResourceManager.Instance;
            // Waits until Lua has started and both the splash bundle and the language file are
            // loaded, so the whole first download is finished.
            Pump(() => Logged("launch ran") && rm.IsLoaded(AppConst.SplashABName) && rm.IsLoadedByName("languagesettings.txt"));
            // Saves the manifest at once instead of waiting for the game's delayed save, then
            // waits until it is on disk with both entries.
            rm.manifest.Save(true);
            Pump(() => Saved("ui.ab|") && Saved("languagesettings.txt|"));
            Relaunch();
        }

        /// <summary>
        /// Manifest lines are split on '|'. An entry counts once its line starts with the given
        /// name plus '|' and its fifth field is "1"; for example, "ui.ab|a|b|c|1" passes and
        /// "ui.ab|a|b|c|0" does not.
        /// </summary>
        static bool Saved(string meta) => File.Exists(AppConst.ManifestPath)
            && Array.Exists(File.ReadAllLines(AppConst.ManifestPath), l => l.StartsWith(meta) && l.Split('|')[4] == "1");

        /// <summary>
        /// Runs one engine frame at a time until done holds, and fails after the 10-second
        /// wall-clock limit in TestEnv.Pump.
        /// </summary>
        void Pump(Func<bool> done) => TestEnv.Pump(done, EngineLoop.RunFrame);

        void Frames(float seconds)
        {
            // The wait is measured in engine time, not wall time, but it is still subject to
            // Pump's wall-clock limit.
            float end = Time.time + seconds;
            Pump(() => Time.time >= end);
        }

        Transform Child(string name)
        {
            // Only direct children of Root are searched. Names are compared case-insensitively
            // with "(Clone)" added, so Child("ErrorPop") finds "errorpop(Clone)".
            foreach (Transform t in boot.Root)
                if (string.Equals(t.name, name + "(Clone)", StringComparison.OrdinalIgnoreCase))
                    return t;
            return null;
        }

        static string Text(Transform pop, string child) => pop.gameObject.GetChildByName(child).GetComponent<Text>().text;

        static void Click(Transform pop) => pop.gameObject.GetChildByName("m_Btn").GetComponent<AlteZoButton>().onClick.Invoke();

        [Fact]
        public void StartShowsSplashUntilRemovedAndItsTimeIsOver()
        {
            Run();
            // On a first start nothing has been downloaded yet, so the splash bundle is reported
            // missing and no splash is shown.
            Assert.True(Logged("Game Start"));
            Assert.True(Logged("Target asset bundle ui.ab not found!"));
            Assert.Null(Child("splashpage"));
            Pump(() => Logged("launch ran") && ResourceManager.Instance.IsLoaded(AppConst.SplashABName));
            Relaunch();

            Run();
            // The second start writes its log to log.txt in the persistent folder and shows the
            // downloaded splash at sorting order 10.
            Assert.Contains("Game Start", File.ReadAllText(Path.Combine(Application.persistentDataPath, "log.txt")));
            Assert.Equal(10, Child("splashpage").GetComponent<Canvas>().sortingOrder);
            // Removing early does not end the splash at once: at 2.9 s it is still there and by
            // 3.1 s it is gone, which shows a minimum display time.
            GamePrecedure.Instance.RemoveSplash();
            Frames(2.9f);
            Assert.NotNull(Child("splashpage"));
            Frames(0.2f);
            Assert.Null(Child("splashpage"));
            Pump(() => Logged("launch ran"));
            Relaunch();

            Run();
            // When the splash is not removed it stays past its time. Once the time is over,
            // RemoveSplash takes effect within one frame.
            Frames(3.5f);
            Assert.NotNull(Child("splashpage"));
            GamePrecedure.Instance.RemoveSplash();
            EngineLoop.RunFrame();
            Assert.Null(Child("splashpage"));
        }
    
        [Fact]
        public void FrameTicksInOrderAndNothingWhileReleased()
        {
            Run();
            Pump(() => Logged("launch ran"));
            // With trace set to 'clear', the next frame runs the touch, update and late update
            // hooks, and then the restart triggers the Lua exit hook and OnReleaseEnd.
            LuaEngine.Instance.GetEnv().Global.Set("trace", "clear");
            GamePrecedure.Instance.OnReleaseEnd = () => Debug.Log("released");
            Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(10, 10), phase = TouchPhase.Began });
            lock (log)
                log.Clear();
            EngineLoop.RunFrame();
            var marks = new[] { "touch OnFingerDown", "update", "lateupdate", "GameMain_Exit", "released" };
            // Filters the log down to the five marks, so the assertion checks their order and that
            // each appears exactly once.
            Assert.Equal(marks, log.FindAll(l => Array.IndexOf(marks, l) >= 0));
            Assert.True(GamePrecedure.Instance.BReleased);

            // After the release, an error is raised and the touch ends. One second of frames must
            // add no log lines, because nothing ticks while released.
            ErrorSystem.Set(ErrorSystemOption.JobErr, "late");
            Input.SetTouches(new Touch { fingerId = 1, position = new Vector2(10, 10), phase = TouchPhase.Ended });
            int count = log.Count;
            Frames(1f);
            Assert.Equal(count, log.Count);
            // The raised error is reported as "<option>: <message>" and collected by the fixture.
            Assert.Equal("JobErr: late", ResourceFixture.TakeError());
            Assert.False(EasyTouchController.HasInstance() || LuaEngine.HasInstance() || JobManager.HasInstance()
                || ResourceManager.HasInstance() || CCameraManager.HasInstance());
        }

        [Fact]
        public void NewMajorVersionShowsForcedUpdateWhoseButtonOpensAppUrl()
        {
            Install();
            // The served version has a newer full version than the installed one, and the saved
            // language is Simplified Chinese, so the popup texts come from that language.
            res.Write("version.json", "{\"FullVersion\":\"1.0.0.1.1\",\"AppUrl\":\"https://store.example/altezo\"}");
            PlayerPrefs.SetString(MultiLanguageManager.SETTINT_PLAYERPRFAB_CURRENTLANGUAGE, "ChineseSimplified");
            Run();
            Pump(() => Child("forceupdatepopup") != null);
            var pop = Child("forceupdatepopup");
            Assert.Equal(11, pop.GetComponent<Canvas>().sortingOrder);
            Assert.Equal("有新版本，请更新游戏。", Text(pop, "m_Text"));
            Assert.Equal("更新", Text(pop, "m_BtnText"));
            Frames(0.5f);
            // While the forced-update popup is up, Lua is never started.
            Assert.True(!Logged("launch ran") && LuaEngine.Instance.GetEnv() == null);
            Click(pop);
            Assert.Equal("https://store.example/altezo", Application.LastOpenedURL);
        }

        [Fact]
        public void FailedUpdateShowsErrorPopWhoseButtonQuits()
        {
            Install();
            // With the server gone, the update fails with a network error. The popup has sorting
            // order 32767, the largest 16-bit value, and the mask camera stays in place.
            res.Server.Dispose();
            Run();
            Pump(() => Child("ErrorPop") != null);
            var pop = Child("ErrorPop");
            Assert.StartsWith("NetWorkErr: ", Text(pop, "m_Text"));
            Assert.Equal(32767, pop.GetComponent<Canvas>().sortingOrder);
            Assert.NotNull(GameObject.Find("MaskCamera"));
            Assert.False(Application.QuitRequested);
            Click(pop);
            Assert.True(Application.QuitRequested);
            Relaunch();

            int port = ResourceFixture.FreePort();
            res.Server = ResourceServer.Server.Start(port, res.Content);
            // The second part serves an unreadable abfiles manifest under /bad and points the game
            // there through the environment variable. Start-up then stops at a manifest parse
            // error, before Lua runs.
            res.Write("bad/main/abfiles", "not an LZ4 block");
            Environment.SetEnvironmentVariable("ALTEZO_RESOURCE_SERVER", "http://127.0.0.1:" + port + "/bad");
            Run();
            Pump(() => Child("ErrorPop") != null);
            Assert.StartsWith("ManifestParseErr: ", Text(Child("ErrorPop"), "m_Text"));
            Assert.False(Logged("launch ran"));
        }

        /// <summary>Lua keeps a bundle asset and a loader, as a game does; returns a bundle asset that C# keeps.</summary>
        ResHandle Hold()
        {
            // The Lua global held receives the ErrorPop handle and loader holds a Loader. The C#
            // callback keeps the splash prefab handle. Pump waits for both callbacks.
            LuaEngine.Instance.GetEnv().DoString("CS.UIHelper.AsyncLoadAsset('ErrorPop.prefab', function(h) held = h end) loader = CS.AlteZo.Loader('held')");
            ResHandle kept = null;
            UIHelper.AsyncLoadAsset("splashpage.prefab", h => kept = h);
            Pump(() => kept != null && LuaEngine.Instance.GetEnv().Global.Get<ResHandle>("held") != null);
            return kept;
        }

        [Fact]
        public void RestartAndSceneChangeReleaseAndStartAgain()
        {
            Run();
            Pump(() => Logged("launch ran"));
            var kept = Hold();
            CacheHelper.GetRoot();
            bool ended = false;
            GamePrecedure.Instance.OnReleaseEnd = () => ended = true;
            // ChangeScene records the new key at once. The release happens on the next frame: Root
            // is emptied, the mask camera is shown and the listed singletons are destroyed.
            GamePrecedure.Instance.ChangeScene("scene-2");
            Assert.Equal("scene-2", AppConst.UniqSceneKey);
            log.Clear();
            EngineLoop.RunFrame();
            Assert.True(ended && GamePrecedure.Instance.BReleased && Logged("GameMain_Exit"));
            Assert.Equal(0, boot.Root.childCount);
            Assert.NotNull(GameObject.Find("MaskCamera"));
            Assert.False(LuaEngine.HasInstance() || ResourceManager.HasInstance() || JobManager.HasInstance()
                || VersionManager.HasInstance() || MultiLanguageManager.HasInstance() || EasyTouchController.HasInstance());
            // For 2.9 s the game stays released. After that, Lua starts again and the mask camera
            // is removed.
            Frames(2.9f);
            Assert.True(GamePrecedure.Instance.BReleased);
            Pump(() => Logged("launch ran"));
            Assert.False(GamePrecedure.Instance.BReleased);
            Assert.Null(GameObject.Find("MaskCamera"));
            // a handle of the old manager, disposed late, leaves the new one's bundles alone
            Pump(() => ResourceManager.Instance.IsLoaded(AppConst.SplashABName));
            // The handle came from the manager that was destroyed. Disposing it after the new
            // manager has loaded the splash bundle must not unload that bundle.
            kept.Dispose();
            Assert.True(ResourceManager.Instance.IsLoaded(AppConst.SplashABName));

            // A Clear restart releases the game but does not start it again by itself, even after
            // 4 s. It starts again only when ReEnter is called with a scene key.
            GamePrecedure.Instance.Restart(RestartOption.Clear);
            EngineLoop.RunFrame();
            Assert.True(GamePrecedure.Instance.BReleased);
            log.Clear();
            Frames(4f);
            Assert.True(GamePrecedure.Instance.BReleased);
            Assert.False(LuaEngine.HasInstance() || Logged("launch ran"));

            boot.ReEnter("scene-3");
            Assert.Equal("scene-3", AppConst.UniqSceneKey);
            Pump(() => Logged("launch ran"));
            Assert.False(GamePrecedure.Instance.BReleased);
        }

        [Fact]
        public void QuitDestroysSingletonsDisposesLuaAndLogsGameEnd()
        {
            Run();
            Pump(() => Logged("launch ran"));
            Hold();
            int requests = res.Server.Requests;
            EngineLoop.Quit();
            // Forcing collection and finalizers runs the finalizers of handles that are no longer
            // referenced. After quit, the server's request count must not change.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(JobManager.HasInstance() || ResourceManager.HasInstance() || LuaEngine.HasInstance()
                || GamePrecedure.HasInstance());
            Assert.Equal(requests, res.Server.Requests);
            // The Lua exit hook must be logged before "Game End".
            Assert.True(log.IndexOf("GameMain_Exit") >= 0 && log.IndexOf("GameMain_Exit") < log.IndexOf("Game End"));
        }

        [Fact]
        public void PlatformManagerChannelCacheRootAndOsLanguage()
        {
            Run();
            EngineLoop.RunFrame();
            Assert.Equal(PlatformType.XFL, PlatformManager.Instance.GetPlatformType());
            // The channel is read through reflection from the private static field m_PlatformCall.
            var channel = typeof(PlatformManager).GetField("m_PlatformCall", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.IsType<AndroidXFLChannel>(channel);
            var cache = CacheHelper.GetRoot();
            Assert.Equal("Cache", cache.name);
            Assert.Same(boot.Root, cache.parent);

            // CurrentUICulture is changed to test the language mapping and restored in finally, so
            // later tests keep the original culture.
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
                Assert.Equal("ChineseSimplified", DeviceUtils.GetOSLanguage());
                CultureInfo.CurrentUICulture = new CultureInfo("ko-KR");
                Assert.Equal("Korean", DeviceUtils.GetOSLanguage());
                CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
                // A culture with no mapping gives "Unknown" and logs that the system language is
                // unknown.
                Assert.Equal("Unknown", DeviceUtils.GetOSLanguage());
                Assert.True(Logged("System Language Unknown"));
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
            ((AndroidXFLChannel)channel).QuitApp();
            Assert.True(Application.QuitRequested);
        }
    }
}

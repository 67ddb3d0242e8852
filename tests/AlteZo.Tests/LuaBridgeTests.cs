/*
 * Drives the Lua bridge end to end. Each test serves Lua scripts through a ResourceFixture and
 * starts LuaEngine, then calls the engine directly (Update, LateUpdate, HandleNetworkEvent) or
 * runs it through the engine loop. Afterwards it reads Lua globals back and checks the Unity log.
 * Log messages from any thread go into one locked list, so a test can wait for a logged line or
 * assert on it. Start has to run before any test reads globals, because it builds the fixture and
 * waits for the download to finish. Dispose resets process-wide state in a finally, so one failing
 * teardown still clears the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.AzureSky;
using XLua;
using Xunit;

namespace AlteZo.Tests
{
    /// <summary>The Lua bridge: LuaEngine's start, frame calls and quit, the wraps under CS, network events, LuaTable/LuaFunction.</summary>
    public sealed class LuaBridgeTests : IDisposable
    {
        /// <summary>
        /// Holds "Type: message" lines. The list is locked because the threaded log callback can
        /// fire off the test thread.
        /// </summary>
        readonly List<string> log = new List<string>();
        /// <summary>
        /// Set by Start or by a test itself. It stays null in a test that serves no files, which is
        /// why Dispose uses ?. on it.
        /// </summary>
        ResourceFixture fx;

        /// <summary>
        /// Subscribing here catches messages from the very first engine call, such as the warning
        /// logged before any Start.
        /// </summary>
        public LuaBridgeTests()
        {
            Application.logMessageReceivedThreaded += OnLog;
        }

        void OnLog(string text, string stack, LogType type)
        {
            lock (log)
                log.Add(type + ": " + text);
        }

        /// <summary>
        /// A plain substring test over every line, so a part such as "Exception" matches it
        /// anywhere in a message.
        /// </summary>
        bool Logged(string part)
        {
            lock (log)
                return log.Any(l => l.Contains(part));
        }

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= OnLog;
            // Clears the editor flag that one test sets, so later tests take the normal Update
            // path.
            Environment.SetEnvironmentVariable("UNITY_IS_EDITOR", null);
            try
            {
                // Destroying the engine runs the script's exit function. The finally still tears
                // down the Lua environment, the other singletons and the fixture if that step
                // throws.
                Singleton<LuaEngine>.DestroyInstance();
            }
            finally
            {
                AlteZoLuaEnvironment.Dispose();
                Singleton<GamePrecedure>.DestroyInstance();
                Singleton<EasyTouchController>.DestroyInstance();
                Singleton<CCameraManager>.DestroyInstance();
                fx?.Dispose();
            }
        }

        /// <summary>Serves launch.lua and more (path, text) files, gets ResourceManager ready, starts LuaEngine and returns its globals.</summary>
        LuaTable Start(string launch, params string[] more)
        {
            // Every launch script gets an empty GameMain_Exit first, so teardown always has one to
            // call. A script that defines its own replaces it, because the later Lua definition
            // wins. The extra line also shifts the script's own line numbers by one.
            fx = new ResourceFixture(new[] { "common/launch.lua", "function GameMain_Exit() end\n" + launch }.Concat(more).ToArray());
            var rm = fx.Start();
            // Waits until every counted byte is local, so require and gLoadFileData find their
            // files.
            fx.Pump(() => rm.manifest.GetFinishedSize() == rm.manifest.GetTotalSize());
            LuaEngine.Instance.Start();
            return LuaEngine.Instance.GetEnv().Global;
        }

        /// <summary>The player example's scene, then frames until part is logged.</summary>
        void Boot(string until)
        {
            // Root is inactive while its components are added, so Boot's Root field is set before
            // Unity runs Boot's Awake on activation.
            new GameObject("MaskCamera").AddComponent<Camera>();
            new GameObject("Hidden");
            var root = new GameObject("Root");
            root.SetActive(false);
            root.AddComponent<EasyTouch>();
            root.AddComponent<Boot>().Root = root.transform;
            root.SetActive(true);
            // On timeout, rethrows with the whole collected log as the message, so a failure shows
            // what the script printed.
            try { TestEnv.Pump(() => Logged(until), EngineLoop.RunFrame, 20); } catch (TimeoutException) { throw new Exception(string.Join("\n", log)); }
        }

        /// <summary>
        /// Two folders above this source file's compile-time folder (tests/AlteZo.Tests), which is
        /// the repository root.
        /// </summary>
        static string Repo([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));

        [Fact]
        public void BootRunsTheLaunchScriptEveryFrameUntilQuit()
        {
            // Runs the real launch script from assets rather than a test script.
            fx = new ResourceFixture("common/launch.lua", File.ReadAllText(Path.Combine(Repo(), "assets/common/launch.lua")));
            Boot("launch: Lua is running; CS.AlteZo.LoadType.Sprite is Sprite");
            LuaEngine.Instance.HandleNetworkEvent(7, 8, default);
            // Sends a press and then a release at (100, 50), each in its own frame. The script is
            // expected to log the press with two decimals.
            foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
            {
                Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(100, 50), phase = phase });
                EngineLoop.RunFrame();
            }
            for (int i = 0; i < 3; i++)
                EngineLoop.RunFrame();
            // Quit is expected to reach the script's exit handler and destroy the engine, as the
            // last assertion checks.
            EngineLoop.Quit();
            Assert.True(Logged("Log: launch: network event 7, opcode 8") && Logged("Log: launch: OnFingerDown at (100.00, 50.00)"));
            Assert.True(Logged("Log: launch: exit after 5 frames"));
            // No log line of any type may mention an exception, which covers errors raised inside
            // Lua callbacks.
            Assert.False(Logged("Exception"));
            Assert.False(LuaEngine.HasInstance());
        }

        [Fact]
        public void LaunchRequiresModulesAndReadsFilesThroughTheResourceManagerAndErrorsReachTheLog()
        {
            // The script requires a served module and wraps gLoadFileData in pcall. It also
            // requires a module with a syntax error and one that does not exist, and its update
            // indexes nil to cause a runtime error on the first frame.
            var g = Start(@"local util = require 'util'
answer = util.twice(21)
function read(name) return pcall(gLoadFileData, name) end
okBroken, broken = pcall(require, 'broken')
okNope, nope = pcall(require, 'nope')
function GameMain_Update() local t = nil; return t.x end",
                "common/util.lua", "return { twice = function(n) return n * 2 end }",
                "common/broken.lua", "local x = = 1",
                "common/notes.txt", "some notes");
            Assert.Equal(42, g.Get<int>("answer"));
            var read = g.Get<LuaFunction>("read");
            // pcall's pair: the success flag, then the file's text.
            Assert.Equal(new object[] { true, "some notes" }, read.Call("notes.txt"));
            // After the downloaded copy is deleted, the read still succeeds but gives an empty
            // string.
            File.Delete(Directory.GetFiles(AppConst.ABPath + "/common").Single(f => f.EndsWith("notes.txt")));
            Assert.Equal(new object[] { true, "" }, read.Call("notes.txt"));
            // A name the manifest lacks: the C# exception crosses into Lua as an error string
            // naming the language and the slot lookup.
            var unknown = read.Call("unknown.txt");
            Assert.Equal(false, unknown[0]);
            Assert.Contains("c# exception:System.Exception: language [en] can not find slot by name unknown.txt", (string)unknown[1]);
            Assert.False(g.Get<bool>("okBroken"));
            Assert.Contains("error loading module broken: broken:1: unexpected symbol near '='", g.Get<string>("broken"));
            // The message shows the module loader looks the name up with ".lua" appended.
            Assert.Contains("can not find slot by name nope.lua", g.Get<string>("nope"));
            Boot("Exception: LuaException: launch:7: attempt to index a nil value (local 't')");
        }

        [Fact]
        public void FramesCallLuaRestartRunsLaunchAgainAndDisposeCallsExit()
        {
            // Before Start, the frame calls do nothing and Restart only logs a warning.
            LuaEngine.Instance.Update();
            LuaEngine.Instance.LateUpdate();
            LuaEngine.Instance.Restart();
            Assert.True(Logged("Warning: Oooooops, nothing can be restarted"));
            var g = Start(@"CS.UnityEngine.Debug.Log('launch')
calls = ''
function GameMain_Update() calls = calls .. 'U' end
function GameMain_LateUpdate() calls = calls .. 'L' end
function GameMain_Exit() CS.UnityEngine.Debug.Log('exit ' .. calls) end
function GlobalHandleNetworkEvent(ev) calls = calls .. 'N' .. ev end");
            var engine = LuaEngine.Instance;
            engine.Update();
            engine.LateUpdate();
            engine.Update();
            // Each frame method appends its letter in call order, giving U, L, U.
            Assert.Equal("ULU", g.Get<string>("calls"));

            engine.HandleNetworkEvent(1, 0, default);
            // RequestToRestart only asks. The next Update reruns launch.lua in a fresh
            // environment, so a second "launch" is logged, calls starts empty again, and the
            // globals table has to be fetched anew.
            engine.RequestToRestart();
            engine.Update();
            Assert.Equal(2, log.Count(l => l == "Log: launch"));
            g = engine.GetEnv().Global;
            Assert.Equal("", g.Get<string>("calls"));
            engine.HandleNetworkEvent(2, 0, default);
            engine.LateUpdate();
            // Destroying the instance runs the new script's exit, which logs only what was
            // appended since the restart: N2, then L. After that the engine has no environment.
            Singleton<LuaEngine>.DestroyInstance();
            Assert.True(Logged("Log: exit N2L"));
            Assert.Null(engine.GetEnv());
        }

        [Fact]
        public void WrappedEnumsGiveTheirValuesAndCastFromNumbersAndNames()
        {
            // check walks CS along the dotted path and reads the member. It casts from the number
            // and from the name, then tries a bad string and a table. It returns whether either
            // bad cast succeeded, plus both error messages joined.
            var g = Start(@"function check(path, name, n)
    local cls = CS
    for part in path:gmatch('[^.]+') do cls = cls[part] end
    local okBad, bad = pcall(cls.__CastFrom, 'no such name')
    local okTable, tbl = pcall(cls.__CastFrom, {})
    return cls[name], cls.__CastFrom(n), cls.__CastFrom(name), okBad or okTable, bad .. tbl
end");
            var check = g.Get<LuaFunction>("check");
            foreach (Type t in new[] { typeof(LoadType), typeof(MultiLanguageItem.TYPE), typeof(Cinemachine.CinemachineBrain.BrainUpdateMethod),
                typeof(Cinemachine.CinemachineBrain.UpdateMethod), typeof(DG.Tweening.AxisConstraint), typeof(ShaderLevel.Level),
                typeof(TMPro.TextAlignmentOptions), typeof(UISelectObjectPath.LoadToType), typeof(UISelectObjectPath.SelectFrom),
                typeof(UISelectObjectPath.SelectType), typeof(UnityEngine.Rendering.CompareFunction) })
            {
                // Nested types carry '+' in FullName, while the path in Lua uses dots.
                string path = t.FullName.Replace('+', '.');
                foreach (string name in Enum.GetNames(t))
                {
                    object value = Enum.Parse(t, name);
                    // Convert.ToInt64 gives the numeric value whatever the enum's underlying type.
                    var ret = check.Call(path, name, Convert.ToInt64(value));
                    Assert.Equal(new[] { value, value, value, false }, ret.Take(4));
                    Assert.Contains("invalid string for " + path + "!", (string)ret[4]);
                    Assert.Contains("invalid lua type for " + path + "!", (string)ret[4]);
                }
            }
        }

        [Fact]
        public void WrappedClassesReachMethodsFieldsEventsAndTheInterfaceBridge()
        {
            // Each Lua function tests one group of wraps: gesture fields, methods and Clone;
            // adding and removing an event; a time controller; the logger interface; and a table
            // used through a C# interface.
            var g = Start(@"function gesture()
    local gst = CS.HedgehogTeam.EasyTouch.Gesture()
    gst.swipeVector = CS.UnityEngine.Vector2(0, 2)
    gst.swipeLength = 2.5
    gst.position = CS.UnityEngine.Vector2(960, 270)
    gst.swipe = CS.HedgehogTeam.EasyTouch.EasyTouch.SwipeDirection.Up
    local c = gst:Clone()
    return c:GetSwipeOrDragAngle(), c.swipeLength, c:NormalizedPosition(), c:GetSwipeInt(), c.swipeVector
end
fired = 0
function onEnter(t) fired = fired + 1 end
function watch(trigger, op) trigger:luaOnTriggerEnter(op, onEnter) end
function sky(s)
    s:SetNewDate(28, 2, 2021)
    s:IncreaseDay()
    s.hour = 18
    return s:GetDateString(), s.day, s.month, s.hour
end
function logger()
    local l = CS.UnityEngine.Debug.unityLogger
    l:Log('lua', 'hello')
    l:LogWarning('lua', 'careful')
    return l.logEnabled, l:IsLogTypeAllowed(CS.UnityEngine.LogType.Warning), pcall(CS.UnityEngine.ILogger)
end
calc = { f1 = 1, f2 = 2 }
function calc:add(a, b) return a + b + self.f1 end
ok, noCtor = pcall(CS.Tutorial.DerivedClassExtensions)");
            var ret = g.Get<LuaFunction>("gesture").Call();
            // The vector (0, 2) points straight up, giving an angle of 90. The clone keeps every
            // field that was set, and GetSwipeInt comes back as a long.
            Assert.Equal(new object[] { 90.0, 2.5, new Vector2(0.5f, 0.25f), (long)EasyTouch.SwipeDirection.Up, new Vector2(0, 2) }, ret);

            var trigger = new GameObject("area").AddComponent<TriggerAreaEnter>();
            var watch = g.Get<LuaFunction>("watch");
            // OnTriggerEnter is non-public, so it is invoked through reflection with a null
            // collider.
            Action enter = () => typeof(TriggerAreaEnter).GetMethod("OnTriggerEnter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(trigger, new object[] { null });
            // "+" adds the Lua callback and "-" removes it, so only the first enter counts. Any
            // other operator string raises an invalid-arguments error.
            watch.Call(trigger, "+");
            enter();
            watch.Call(trigger, "-");
            enter();
            Assert.Equal(1, g.Get<int>("fired"));
            Assert.Contains("invalid arguments to TriggerAreaEnter.luaOnTriggerEnter!", Assert.Throws<LuaException>(() => watch.Call(trigger, "*")).Message);

            var sky = new GameObject("sky").AddComponent<AzureTimeController>();
            // 28 February 2021 plus one day is 1 March, since 2021 is not a leap year. The date
            // string is month/day/year, and the numbers come back as long.
            Assert.Equal(new object[] { "03/01/2021", 1L, 3L, 18L }, g.Get<LuaFunction>("sky").Call(sky));
            Assert.Equal(18, sky.hour);

            ret = g.Get<LuaFunction>("logger").Call();
            // Logging is enabled and warnings are allowed. Calling an interface as a constructor
            // fails under pcall, returning false and a message.
            Assert.Equal(new object[] { true, true, false }, ret.Take(3));
            Assert.Contains("UnityEngine.ILogger does not have a constructor!", (string)ret[3]);
            Assert.True(Logged("Log: lua: hello") && Logged("Warning: lua: careful"));

            // Through the interface, add runs the Lua method with the table as self. Writing f1 =
            // 10 goes into the table, so add(2, 3) gives 2 + 3 + 10 = 15.
            var calc = g.Get<Tutorial.CSCallLua.ItfD>("calc");
            Assert.Equal(6, calc.add(2, 3));
            calc.f1 = 10;
            Assert.Equal((15, 2), (calc.add(2, 3), calc.f2));
            Assert.Contains("Tutorial.DerivedClassExtensions does not have a constructor!", g.Get<string>("noCtor"));
        }

        [Fact]
        public void NetworkEventsReachLuaAndTheEditorPumpsTheNetLoop()
        {
            // The handler joins the event, the opcode and the view's length into one string, and
            // keeps the pointer separately.
            var g = Start(@"function GlobalHandleNetworkEvent(ev, opcode, data) got, at = ev .. ',' .. opcode .. ',' .. data.length, data.pointer end
updates = 0
function GameMain_Update() updates = updates + 1 end
");
            // Four unmanaged bytes give the view a real address to compare. They are freed even if
            // the assertion fails.
            IntPtr p = Marshal.AllocHGlobal(4);
            try
            {
                LuaEngine.Instance.HandleNetworkEvent(3, 1001, new UnmanagedDataView(p, 4));
                Assert.Equal(("3,1001,4", p), (g.Get<string>("got"), g.Get<IntPtr>("at")));
            }
            finally
            {
                Marshal.FreeHGlobal(p);
            }
            // With the editor flag set, Update must still call GameMain_Update exactly once.
            Environment.SetEnvironmentVariable("UNITY_IS_EDITOR", "true");
            LuaEngine.Instance.Update();
            Assert.Equal(1, g.Get<int>("updates"));
        }

        [Fact]
        public void CallersGetNestedFunctionsAndCallThemWithArgumentsAndResults()
        {
            // Lua tables and functions that C# code reaches by name, including dotted names
            // reached through nested tables.
            var g = Start(@"LCameraManager = { over = 0 }
function LCameraManager.CurStateOver() LCameraManager.over = LCameraManager.over + 1 end
ResolutionManager = { GeAnchorInfoBySafeArea = function(w) return w * 2, 'safe' end }
function GeAnchorInfo(w) return CS.UnityEngine.Vector4(0.1, 0.2, 0.9, w == -1 and 0.8 or 0.5) end
");
            var cams = new CCameraStateMachine(new GameObject("camRoot").transform, 0);
            cams.ChangeState(CamState.Common, new CameraCommonArgs(1, 1, "none"));
            // Leaving the camera state calls LCameraManager.CurStateOver once. Get with a dotted
            // key reads the nested field.
            cams.ExitCurState(true);
            Assert.Equal(1, g.Get<int>("LCameraManager.over"));

            var panel = new GameObject("panel");
            var rt = panel.AddComponent<RectTransform>();
            // Adding the panel applies the Vector4 from GeAnchorInfo: x and y become anchorMin,
            // and z and w become anchorMax. w is 0.8, so the call passed -1.
            panel.AddComponent<AnchorAreaPanel>();
            Assert.Equal((new Vector2(0.1f, 0.2f), new Vector2(0.9f, 0.8f)), (rt.anchorMin, rt.anchorMax));

            // Both results come back: 100 × 2 = 200 as a long, and the string.
            Assert.Equal(new object[] { 200L, "safe" }, g.Get<LuaFunction>("ResolutionManager.GeAnchorInfoBySafeArea").Call(100));
            // A missing link at any level, or a number in the middle of the path, gives null
            // rather than an error.
            Assert.Null(g.Get<LuaFunction>("ResolutionManager.nope"));
            Assert.Null(g.Get<LuaFunction>("Nope.CurStateOver"));
            Assert.Null(g.Get<LuaFunction>("LCameraManager.over.x"));
        }

        /// <summary>A reference to Lua's held table that nothing keeps alive; returns its registry slot.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string DroppedTable(LuaTable g) => g.Get<LuaTable>("held").ToString().Substring("table :".Length);

        [Fact]
        public void LateUpdateDropsDestroyedObjectsASliceAFrameOnceStartedAndReleasesCollectedReferences()
        {
            // engine exposes the C# instance to Lua. hold keeps its arguments alive in the global
            // held.
            var g = Start(@"engine = CS.AlteZo.LuaEngine.Instance
function hold(...) held = { ... } end
function names() local r = {} for i, o in ipairs(held) do r[i] = tostring(o) end return table.concat(r, ',') end
function GameMain_LateUpdate() end
");
            g.Get<LuaFunction>("hold").Call(new GameObject("a"), new GameObject("b"));
            Func<string> names = () => (string)g.Get<LuaFunction>("names").Call()[0];
            UnityEngine.Object.DestroyImmediate(GameObject.Find("a"));
            var engine = LuaEngine.Instance;
            // Without ClearNullStart, LateUpdate leaves the destroyed object listed by name.
            engine.LateUpdate();
            engine.LateUpdate();
            Assert.StartsWith("a (", names());

            // Once the clearing has started, one LateUpdate is not yet enough. Within ten more,
            // the destroyed entry reads null while b is kept.
            engine.GetEnv().DoString("engine:ClearNullStart(1)");
            engine.LateUpdate();
            Assert.StartsWith("a (", names());
            for (int i = 0; i < 10; i++)
                engine.LateUpdate();
            Assert.Equal("null,b (UnityEngine.GameObject)", names());

            // After the collector finalizes the dropped LuaTable, its registry slot still holds
            // the table until the next LateUpdate releases it.
            string slot = DroppedTable(g);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Func<object> registered = () => engine.GetEnv().DoString("return type(debug.getregistry()[" + slot + "])")[0];
            Assert.Equal("table", registered());
            engine.LateUpdate();
            Assert.NotEqual("table", registered());
        }
    }
}

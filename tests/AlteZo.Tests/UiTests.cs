/*
 * Tests of UI layers, input locking, letterbox bars, views, safe-area panels, object spawning,
 * UIHelper utilities, raycast filters and the ZALROVIA scroll view. N and C write prefabs as node
 * trees, which a ResourceFixture serves as files of a ui.ab bundle, along with a launch.lua that
 * defines the Lua globals the C# side calls back (ResolutionManager, GeAnchorInfo, LoginView). The
 * constructor starts the fixture and waits for the manifest to finish before starting LuaEngine.
 * Tests then start loads from Lua, wait on a "done" global through Lua(), and advance frames
 * through fx so that loads and destroys take effect. Layers, View and ShownView build the common
 * setup in a fixed order: layers, view, depth change, top depth, then show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using XLua;
using Xunit;
using static AlteZo.Tests.UiListTests;

namespace AlteZo.Tests
{
    /// <summary>Layers, input lock, letterbox, views, safe area, spawning and UIHelper: prefabs come from a served ui.ab
    /// bundle, and Lua (the launch script) drives them as the game does.</summary>
    public class UiTests : IDisposable
    {
        /// <summary>
        /// GeAnchorInfoBySafeArea maps a width w to anchors (w/1000, 0, 1 - w/1000, 1), insetting
        /// left and right, and GeAnchorInfo maps it to (0, w/1000, 1, 1), raising the bottom; w =
        /// 50 gives (0.05, 0, 0.95, 1) and (0, 0.05, 1, 1), and 0 gives the zero vector.
        /// StartOnClick appends the clicked button's name to LoginView.clicks, which Clicks()
        /// reads.
        /// </summary>
        const string Launch = @"
ResolutionManager = {}
function ResolutionManager.GeAnchorInfoBySafeArea(w) if w == 0 then return CS.UnityEngine.Vector4.zero end return CS.UnityEngine.Vector4(w / 1000, 0, 1 - w / 1000, 1) end
function GeAnchorInfo(w) if w == 0 then return CS.UnityEngine.Vector4.zero end return CS.UnityEngine.Vector4(0, w / 1000, 1, 1) end
function GameMain_Exit() end
LoginView = { clicks = {} }
function LoginView:StartOnClick(button) self.clicks[#self.clicks + 1] = button.name end";

        /// <summary>A prefab node; components are written with ' for ", and @ for "UnityEngine.".</summary>
        static string N(string name, string comps, params string[] children) =>
            ("{'name':'" + name + "','components':[" + comps + "],'children':[" + string.Join(",", children) + "]}").Replace('\'', '"').Replace("@", "UnityEngine.");
        /// <summary>
        /// members is pasted after the type, so it must begin with a comma.
        /// </summary>
        static string C(string type, string members = "") => "{'type':'" + type + "'" + members + "}";
        /// <summary>
        /// Anchors 0..1 with a zero size fill the parent.
        /// </summary>
        static readonly string Stretch = C("@RectTransform", ",'anchorMin':[0,0],'anchorMax':[1,1],'sizeDelta':[0,0]");
        /// <summary>
        /// renderMode 1 is Unity's ScreenSpaceCamera; camera, when given, is a worldCamera member
        /// written as a path.
        /// </summary>
        static string Cv(string camera = "") => C("@Canvas", ",'renderMode':1" + camera) + "," + C("@UI.GraphicRaycaster");

        /// <summary>UIRoot with the depth cameras that UILayerManagerHelper looks up; each UI camera draws above its mask camera.</summary>
        static string UiRoot()
        {
            // In the numbered depths, depth_i's BG_Camera has depth 2i and its Camera 2i + 1
            // (depth_1: 2 and 3), and each BGMaskCanvas renders with its own BG_Camera. The named
            // depths high, top, notsee, message_box and easytouch get camera depths 10 to 14 in
            // that order, above every numbered depth.
            var depths = Enumerable.Range(0, 3).Select(i => N("depth_" + i, "", N("Camera", C("@Camera", ",'depth':" + (2 * i + 1))), N("BG_Camera", C("@Camera", ",'depth':" + 2 * i)),
                N("BGMaskCanvas", Cv(",'worldCamera':'UICameras/depth_" + i + "/BG_Camera'"), N("black_mask", Stretch + "," + C("@UI.Image"))), N("UI", C("UIFocus"))))
                .Concat(new[] { "high", "top", "notsee", "message_box", "easytouch" }.Select((n, i) => N("depth_" + n, "", N("Camera", C("@Camera", ",'depth':" + (10 + i))), N("UI", ""))));
            // Three numbered and five named depths give eight Camera nodes under UIRoot/UICameras.
            return N("UIRoot", "", N("UICameras", "", depths.ToArray()));
        }

        /// <summary>
        /// Pairs of a served path and its content. LoginView's object list holds a second 'Title'
        /// entry and an unnamed StartBtn entry, which the view test uses for name lookups.
        /// </summary>
        static readonly string[] Files =
        {
            "common/launch.lua", Launch,
            "common/ui.ab/uiroot.prefab", UiRoot(),
            "common/ui.ab/lockpanel.prefab", N("LockPanel", "", N("LockCanvas", Cv(), N("mask", Stretch + "," + C("EmptyImage")))),
            "common/ui.ab/toppanel.prefab", N("TopPanel", C("@Canvas", ",'renderMode':1"), new[] { "imgLeft", "imgRight", "imgTop", "imgBottom" }.Select(n => N(n, C("@UI.Image"))).ToArray()),
            "common/ui.ab/loginview.prefab", N("LoginView", C("UIView", ",'m_onClickListeners':[{'m_name':'Start','m_gameobject':'UICanvas/StartBtn'}],'m_objectList':["
                + "{'m_name':'Title','m_gameobject':'UICanvas/Title'},{'m_gameobject':'UICanvas/StartBtn'},{'m_name':'Title','m_gameobject':'UICanvas'}]"),
                N("UICanvas", Cv(), N("StartBtn", C("@UI.Image") + "," + C("AlteZoButton")), N("Title", C("@UI.Text", ",'text':'Hello','raycastTarget':false")),
                    N("Safe", Stretch + "," + C("SafeAreaPanel")), N("Anchor", Stretch + "," + C("AnchorAreaPanel")))),
            "common/ui.ab/zitem.prefab", N("ZItem", C("@RectTransform", ",'sizeDelta':[100,100]") + "," + C("@UI.Image") + "," + C("UIDrag")),
            "common/ui.ab/spawn.prefab", N("Spawn", C("@RectTransform"), N("Child", "")),
        };

        readonly ResourceFixture fx;
        readonly LuaEnv env;

        public UiTests()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.02f;
            fx = new ResourceFixture(Files);
            var rm = fx.Start();
            // Pumps frames until the finished size reaches the manifest's total, so every served
            // file is present before Lua starts.
            fx.Pump(() => rm.manifest.GetFinishedSize() == rm.manifest.GetTotalSize());
            LuaEngine.Instance.Start();
            env = LuaEngine.Instance.GetEnv();
        }

        public void Dispose()
        {
            // Destroying the singleton lets the next test start a fresh LuaEngine and env.
            Singleton<LuaEngine>.DestroyInstance();
            fx.Dispose();
            EngineLoop.FixedStep = 0.02f;
        }

        /// <summary>Runs Lua code that sets "done" once its load finished, and waits for it.</summary>
        void Lua(string code)
        {
            // Clearing done first stops a true left by an earlier call from ending the wait at
            // once.
            env.DoString("done = nil\n" + code);
            fx.Pump(() => env.Global.Get<bool>("done"));
        }

        string Joined(string list) => UiListTests.Joined(env, list);
        string Clicks() => Joined("LoginView.clicks");

        void Click()
        {
            // Press at the screen centre for one frame, then release on the next.
            Input.SetMouse(new Vector2(960, 540), 1);
            fx.Frame();
            Input.SetMouse(new Vector2(960, 540), 0);
            fx.Frame();
        }

        UILayerManagerHelper Layers()
        {
            // Clicks need an event system, and the layer tests click.
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            // The 3 passed with the root's handle matches the three numbered depths in UiRoot.
            Lua("CS.UIHelper.AsyncLoadAsset('UIRoot.prefab', function(h) layers = CS.UILayerManagerHelper(3, h); done = true end)");
            return env.Global.Get<UILayerManagerHelper>("layers");
        }

        UIView View()
        {
            Lua("CS.UIHelper.GetGameObject('LoginView.prefab', function(go) view = go:GetComponent('UIView'); done = true end)");
            return env.Global.Get<UIView>("view");
        }

        /// <summary>The view at depth 0 (the top one), shown with Lua's LoginView table.</summary>
        UIView ShownView(UILayerManagerHelper layers)
        {
            var view = View();
            // MT_None at depth 0, then top depth 0, then SetShow with the LoginView table as the
            // target of the Start button's StartOnClick.
            layers.ChangeUIDepth(view, "LoginView", MaskType.MT_None, 0);
            layers.SetTopDepth(0);
            env.DoString("view:SetShow(true, LoginView)");
            return view;
        }

        /// <summary>
        /// Paths are relative to UIRoot/UICameras.
        /// </summary>
        static Transform Depth(string path) => UILayerManagerHelper.UIRoot.Find("UICameras/depth_" + path);
        static Camera Cam(string depth) => Depth(depth + "/Camera").GetComponent<Camera>();

        [Fact]
        public void LayersParentViewsAtDepthsAndTurnDepthsOn()
        {
            var layers = Layers();
            Assert.Equal(("UIRoot", null), (UILayerManagerHelper.UIRoot.name, UILayerManagerHelper.UIRoot.parent));
            var view = View();
            var canvas = view.transform.Find("UICanvas").GetComponent<Canvas>();
            // Depth 1 with the default mask parents the view under depth_1/UI and points its
            // canvas at depth 1's camera.
            layers.ChangeUIDepth(view, "LoginView", MaskType.MT_Default, 1);
            Assert.Equal((Depth("1/UI"), Cam("1")), (view.transform.parent, canvas.worldCamera));
            layers.SetTopDepth(1);
            float Alpha(int i) => Depth(i + "/BGMaskCanvas/black_mask").GetComponent<Image>().color.a;
            bool On(int i) => Depth(i + "/UI").GetComponent<UIFocus>().IsFocus && Depth(i + "/BGMaskCanvas").GetComponent<GraphicRaycaster>().enabled && Cam("" + i).gameObject.activeSelf;
            // With top depth 1, only depth 1's black mask is at 0.75, and depths 0 and 1 are on
            // while depth 2, above the top, is off.
            Assert.Equal((0.75f, 0f, true, true, false), (Alpha(1), Alpha(0), On(0), On(1), On(2)));

            // Clicks reach the shown view and call Lua's StartOnClick, but not while its layer is hidden.
            env.DoString("view:SetShow(true, LoginView)");
            // Counted: the layer is shown.
            Click();
            // A hidden layer's camera gets culling mask 0, so the second click is not counted;
            // showing it again restores the UI layer's bit.
            layers.ShowLayer(1, false);
            Assert.Equal((false, 0), (layers.IsLayerShow(1), Cam("1").cullingMask));
            Click();
            layers.ShowLayer(1, true);
            Assert.Equal((true, 1 << LayerMask.NameToLayer("UI")), (layers.IsLayerShow(1), Cam("1").cullingMask));
            Assert.Equal("StartBtn", Clicks());

            // Depth 0 has no mask; the mask of an enabled depth above blocks the clicks below it.
            layers.ChangeUIDepth(view, "LoginView", MaskType.MT_Default, 0);
            // The top stays at 1, so depth 1's mask raycaster takes the click meant for the view
            // now at depth 0.
            layers.SetTopDepth(1);
            Click();
            Assert.Equal((0f, "StartBtn"), (Alpha(0), Clicks()));
            layers.SetTopDepth(0);
            Click();
            Assert.Equal("StartBtn,StartBtn", Clicks());

            // The message box parent moves the view and its canvas camera to depth_message_box.
            layers.SetMessageBoxParent(view, "LoginView");
            Assert.Equal((Depth("message_box/UI"), layers.GetMessageBoxCamera()), (view.transform.parent, canvas.worldCamera));
            layers.SetInVisibleParent(view, "LoginView");
            layers.ChangeUIDepth(view, "LoginView", MaskType.MT_Default, 7);
            // After SetInVisibleParent, a ChangeUIDepth to 7, which is outside 0..2, and one with
            // a null view both leave the view under depth_notsee.
            layers.ChangeUIDepth(null, "LoginView", MaskType.MT_Default, 1);
            Assert.Equal((Depth("notsee/UI"), false), (view.transform.parent, layers.IsLayerShow(9)));
            // Depth -1 returns depth 0's camera, and 3, one past the numbered depths, returns
            // null.
            Assert.Equal((Cam("0"), Cam("2"), null, Cam("easytouch")),
                (layers.GetCameraByDepth(-1), layers.GetCameraByDepth(2), layers.GetCameraByDepth(3), UILayerManagerHelper.GetEasyTouchCamera()));

            // The UI cameras go on the main camera's stack; Dispose clears it and unloads the root.
            var main = new GameObject("Main", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
            // Nine entries: main first, depth 0's camera next and easytouch's last.
            layers.AdditonalCameraStack();
            EngineGameHelper.AdditonalOneCameraStack(main);
            var stack = main.GetUniversalAdditionalCameraData().cameraStack;
            Assert.Equal((9, main, Cam("0"), Cam("easytouch")), (stack.Count, stack[0], stack[1], stack[8]));
            var root = UILayerManagerHelper.UIRoot.gameObject;
            // One frame after Dispose, the stack is empty and the root object is destroyed, so it
            // compares equal to null.
            layers.Dispose();
            fx.Frame();
            Assert.True(stack.Count == 0 && root == null);
        }

        [Fact]
        public void LockPanelBlocksInputAndTopPanelHoldsTheBlackBars()
        {
            var layers = Layers();
            ShownView(layers);
            // Both helpers are built from Lua on the same layer manager; their panels load
            // asynchronously.
            env.DoString("locker = CS.UILockManagerHelper(layers); bars = CS.UIResolutionHelper(layers)");
            var locker = env.Global.Get<UILockManagerHelper>("locker");
            var bars = env.Global.Get<UIResolutionHelper>("bars");
            // Waits until the lock panel sits under depth_high and the bars are found.
            fx.Pump(() => Depth("high/UI").childCount > 0 && bars.GetRTOfLeftBlackImage() != null);
            var lockCanvas = Depth("high/UI").GetChild(0).Find("LockCanvas");
            // The lock canvas renders with the high camera, and its raycaster starts disabled, so
            // input passes until Lock.
            Assert.Equal((Cam("high"), false), (lockCanvas.GetComponent<Canvas>().worldCamera, lockCanvas.GetComponent<GraphicRaycaster>().enabled));
            Click();
            // While locked, the second click is not counted.
            locker.Lock();
            Click();
            Assert.Equal("StartBtn", Clicks());
            // One UnLock after one Lock frees input; after two Locks, UnLockAll frees it, giving
            // three clicks in all.
            locker.UnLock();
            Click();
            locker.Lock();
            locker.UnLockAll();
            Click();
            Assert.Equal("StartBtn,StartBtn,StartBtn", Clicks());

            var top = Depth("top/UI").GetChild(0);
            Assert.Same(Cam("top"), top.GetComponent<Canvas>().worldCamera);
            // The four bar RectTransforms are the top panel's children, in the order left, right,
            // top, bottom.
            Assert.Equal(new[] { "imgLeft", "imgRight", "imgTop", "imgBottom" }, new[] { bars.GetRTOfLeftBlackImage(), bars.GetRTOfRightBlackImage(),
                bars.GetRTOfTopBlackImage(), bars.GetRTOfBottomBlackImage() }.Select(r => r.parent == top ? r.name : "?"));
            // Hiding the black sides deactivates the whole top panel.
            bars.SetBlackSideVisible(false);
            Assert.False(top.gameObject.activeSelf);
            bars.SetBlackSideVisible(true);
            // One frame after both Dispose calls, neither panel remains under its depth.
            locker.Dispose();
            bars.Dispose();
            fx.Frame();
            Assert.Equal(0, Depth("high/UI").childCount + Depth("top/UI").childCount);
        }

        [Fact]
        public void ViewBindsClicksToLuaAndHandsOutItsObjects()
        {
            var view = ShownView(Layers());
            // Registered objects by name (or by the object's own name); a repeated name keeps the first.
            env.DoString(@"title = view:GetGameObject('Title'); text = view:GetUIComponent('Text', 'Title'); btn = view:GetGameObject('StartBtn')
                noImage = view:GetUIComponent('Image', 'Title'); none = view:GetUIComponent('Text', 'nothing')");
            Assert.Same(view.transform.Find("UICanvas/Title").gameObject, env.Global.Get<GameObject>("title"));
            Assert.Same(view.transform.Find("UICanvas/StartBtn").gameObject, env.Global.Get<GameObject>("btn"));
            Assert.Equal("Hello", env.Global.Get<Text>("text").text);
            Assert.Same(env.Global.Get<Text>("text"), view.GetUIComponent("Text", "Title"));
            Assert.Equal((null, null, view.gameObject), (env.Global.Get<Image>("noImage"), env.Global.Get<Text>("none"), view.GetGameObject()));

            // Hidden, the view takes no clicks; shown again, each click calls Lua once, with the first table.
            Click();
            env.DoString("view:SetShow(false, nil)");
            Assert.False(view.gameObject.activeSelf);
            Click();
            env.DoString("view:SetShow(true, { clicks = {} }); view:SetShow(true, nil)");
            Click();
            Assert.Equal("StartBtn,StartBtn", Clicks());

            // Pressed and released, a button gets its scale and place back, click after click.
            var pressed = Rect("Pressed", view.transform, new Vector2(80, 40));
            // A zero pivot puts the rect's corner at its local origin.
            pressed.pivot = Vector2.zero;
            var press = new InputClickListenerContext(null, "Pressed", pressed.gameObject, null, false, true);
            // Three down/up cycles; after them scale and position must be exactly back at 1 and 0,
            // within 0.001.
            for (int i = 0; i < 3; i++)
            {
                press.onDown(pressed.gameObject);
                press.onUp(pressed.gameObject);
            }
            float R(float f) => Mathf.Round(f * 1000) / 1000;
            Assert.Equal((1f, 0f, 0f), (R(pressed.localScale.x), R(pressed.localPosition.x), R(pressed.localPosition.y)));
        }

        [Fact]
        public void SafeAreaAndAnchorPanelsTakeTheirAnchorsFromLua()
        {
            var view = View();
            var safe = (RectTransform)view.transform.Find("UICanvas/Safe");
            var anchor = (RectTransform)view.transform.Find("UICanvas/Anchor");
            // On Awake Lua is asked with no bang width (-1).
            Assert.Equal((new Vector2(-0.001f, 0), new Vector2(1.001f, 1), new Vector2(0, -0.001f)), (safe.anchorMin, safe.anchorMax, anchor.anchorMin));
            // 50 goes through both launch functions: safe insets of 0.05 on each side, anchor
            // bottom raised to 0.05.
            env.DoString("CS.UIHelper.InvokeBangWidthChangeListeners(50)");
            var expected = (new Vector2(0.05f, 0), new Vector2(0.95f, 1), new Vector2(0, 0.05f), Vector2.one);
            Assert.Equal(expected, (safe.anchorMin, safe.anchorMax, anchor.anchorMin, anchor.anchorMax));
            // An all-zero answer keeps the anchors.
            UIHelper.InvokeBangWidthChangeListeners(0);
            Assert.Equal(expected, (safe.anchorMin, safe.anchorMax, anchor.anchorMin, anchor.anchorMax));
        }

        [Fact]
        public void SelectObjectPathSpawnsByPathOrObjectAndClears()
        {
            // A slot set to auto-load spawn.prefab by path; layer 5 is set before its load
            // completes.
            var slot = UnityEngine.Object.Instantiate(PrefabLoader.Load(N("Slot", C("@RectTransform") + "," + C("UISelectObjectPath", ",'m_ObjectName':'spawn.prefab','m_auto_load':true"))));
            slot.layer = 5;
            fx.Pump(() => slot.transform.childCount > 0);
            var spawned = (RectTransform)slot.transform.GetChild(0);
            // The spawned object is named after the prefab without a clone suffix, is active, and
            // takes the slot's layer down to its child.
            Assert.Equal(("spawn", true, 5, 5), (spawned.name, spawned.gameObject.activeInHierarchy, spawned.gameObject.layer, spawned.GetChild(0).gameObject.layer));
            // It is stretched over the slot with a zero size, so its rect equals the slot's.
            Assert.Equal((Vector2.zero, Vector2.one, Vector2.zero, slot.GetComponent<RectTransform>().rect), (spawned.anchorMin, spawned.anchorMax, spawned.sizeDelta, spawned.rect));
            // Enabled again it does not load twice; Clear removes what it spawned.
            slot.SetActive(false);
            slot.SetActive(true);
            fx.Frame();
            Assert.Equal(1, slot.transform.childCount);
            var path = slot.GetComponent<UISelectObjectPath>();
            // Clear's removal shows only after a frame.
            path.Clear();
            fx.Frame();
            Assert.Equal(0, slot.transform.childCount);

            // By object, the spawn comes from selectObj, is parented to the slot and stretched the
            // same way.
            path.selectType = UISelectObjectPath.SelectType.selectByObject;
            path.selectObj = PrefabLoader.Load(N("Card", C("@RectTransform")));
            var card = path.SpawnOneObject("card");
            Assert.Equal((slot.transform, Vector2.one), (card.transform.parent, card.GetComponent<RectTransform>().anchorMax));
            path.selectType = UISelectObjectPath.SelectType.selectByPath;
            // An empty name spawns nothing.
            path.SetObjectName("");
            Assert.Null(path.SpawnOneObject("none"));
            // A name that is not in the manifest spawns nothing.
            path.SetObjectName("nothing.prefab");
            Assert.Null(path.SpawnOneObject("none"));
            // The card is the slot's child, so destroying the slot destroys it after a frame.
            UnityEngine.Object.Destroy(slot);
            fx.Frame();
            Assert.True(card == null);
        }

        [Fact]
        public void UiHelperLoadsFindsAndMeasures()
        {
            // "Spawn.prefab" is found although the served file is spawn.prefab: the lookup ignores
            // case.
            Assert.Equal((true, false), (UIHelper.HasResource("Spawn.prefab"), UIHelper.HasResource("nothing.prefab")));
            // The inner load runs inside GetGameObject's callback; its handle holds a GameObject
            // that is not the instance GetGameObject gave.
            Lua("CS.UIHelper.GetGameObject('spawn.prefab', function(go) spawned = go; CS.UIHelper.AsyncLoadAsset('spawn.prefab', function(h) handle = h; done = true end) end)");
            var go = env.Global.Get<GameObject>("spawned");
            var handle = env.Global.Get<ResHandle>("handle");
            Assert.True(go.activeSelf && handle.obj is GameObject && handle.obj != go);
            // Neither destroying the instance nor disposing the handle shows until the next frame.
            UIHelper.DestroyGameObject(go);
            handle.Dispose();
            fx.Frame();
            Assert.True(go == null && handle.obj == null);

            var grid = Rect("Grid", Canvas(), new Vector2(300, 300), typeof(GridLayoutGroup));
            grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(100, 100);
            var cells = Enumerable.Range(0, 4).Select(i => Rect("c" + i, grid, Vector2.zero)).ToArray();
            // RefreshLayout lays the grid out at once. Three 100 cells fit in the 300 width, so c3
            // starts the second row; with the grid centred, its centre is at x = -150 + 50 = -100,
            // y = 150 - 100 - 50 = 0.
            UIHelper.RefreshLayout(grid);
            Assert.Equal((new Vector2(100, 100), new Vector3(-100, 0, 0)), (cells[3].sizeDelta, cells[3].localPosition));
            // With a null camera on an overlay canvas, the world point equals the screen point.
            Assert.Equal(new Vector3(900, 500, 0), UIHelper.ScreenPointToWorldPointInRectangle(grid, new Vector2(900, 500), null));
            var b = UIHelper.GetBounds(grid);
            // The grid is centred at 960,540 and 300 wide, so its bounds run from 810,390 to
            // 1110,690; null gives default bounds.
            Assert.Equal((new Vector3(810, 390, 0), new Vector3(1110, 690, 0), default(Bounds)), (b.min, b.max, UIHelper.GetBounds(null)));
            Assert.False(string.IsNullOrEmpty(UIHelper.GetDeviceModel()));
            UIHelper.SetActive(cells[0], false);
            // Deactivating recursively from the grid turns off child c1 too.
            UIHelper.SetActiveRecursively(false, grid);
            Assert.False(cells[1].gameObject.activeSelf);

            // UnityExtension helpers, as Lua calls them.
            env.Global.Set("grid", grid);
            // GetHierachyPath starts with a slash; StringReplaceEx fills #v1# and #v2# with its
            // arguments in order; AddChild places the new child at local zero.
            env.DoString(@"local U = CS.AlteZo.UnityExtension
                cell = U.GetChildByName(grid, 'c2'); path = U.GetHierachyPath(cell.gameObject); U.SetAnchorPosition(cell, 5, 6, 0)
                U.AddChild(grid.gameObject, CS.UnityEngine.GameObject('extra')); text = U.StringReplaceEx('#v1# of #v2#', 3, 'four')");
            Assert.Equal(("/Canvas/Grid/c2", new Vector2(5, 6)), (env.Global.Get<string>("path"), cells[2].anchoredPosition));
            Assert.Equal(("3 of four", Vector3.zero), (env.Global.Get<string>("text"), grid.Find("extra").localPosition));
            var kept = new List<Transform>();
            // FilterChildren keeps the children the predicate accepts, in sibling order, including
            // the added 'extra'.
            grid.FilterChildren(ref kept, t => t.name != "c1");
            Assert.Equal(new[] { "c0", "c2", "c3", "extra" }, kept.Select(t => t.name));
            // GetMD5 returns the digest as 32 lowercase hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utility.GetMD5("abc"));
        }

        [Fact]
        public void FocusEmptyImageAndFakeGraphicAreRaycastFilters()
        {
            var canvas = Canvas();
            // The empty image sits inside the focus rect at the centre; the fake graphic sits 300
            // to the right, at screen x 1260.
            var focus = Rect("Focus", canvas, new Vector2(400, 400), typeof(UIFocus));
            var empty = Rect("Empty", focus, new Vector2(100, 100), typeof(EmptyImage)).GetComponent<EmptyImage>();
            var fake = Rect("Fake", canvas, new Vector2(50, 50), typeof(FakeGraphic)).GetComponent<FakeGraphic>();
            fake.transform.localPosition = new Vector3(300, 0, 0);
            string Hit(float x)
            {
                var hits = new System.Collections.Generic.List<RaycastResult>();
                EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = new Vector2(x, 540) }, hits);
                return string.Join(",", hits.Select(h => h.gameObject.name));
            }
            // While its UIFocus is off, nothing under it is hit, not even the empty image.
            Assert.Equal("", Hit(960));
            focus.GetComponent<UIFocus>().IsFocus = true;
            // Once focused, the empty image is hit; the fake graphic is hit with no focus parent.
            Assert.Equal(("Empty", "Fake"), (Hit(960), Hit(1260)));
            // The empty image is clear and draws nothing; the fake graphic never rebuilds.
            empty.Rebuild(CanvasUpdate.PreRender);
            fake.SetVerticesDirty();
            fake.Rebuild(CanvasUpdate.PreRender);
            Assert.Equal((0f, 0), (empty.color.a, empty.canvasRenderer.vertexCount + fake.canvasRenderer.vertexCount));
        }

        // ZALROVIAScrollView.Init lays out its items once UIHelper.AsyncLoadAsset has handed it the item prefab's handle.
        [Fact]
        public void ZalroviaScrollViewShowsPagesSnapsAndCallsLua()
        {
            // 400x200 over a one-row grid of 100x100 cells, on a camera canvas: small world units, as the snap's 0.0001 tolerance needs.
            var canvas = Canvas().GetComponent<Canvas>();
            (canvas.renderMode, canvas.worldCamera) = (RenderMode.ScreenSpaceCamera, new GameObject("Cam", typeof(Camera)).GetComponent<Camera>());
            // A vertical one is 100x400 over a one-column grid (constraint 1), its arrange type TopToBottom (0).
            GameObject Prefab(bool v) => PrefabLoader.Load(N("Z", C("@RectTransform", v ? ",'sizeDelta':[100,400]" : ",'sizeDelta':[400,200]") + "," + C("@UI.ScrollRect", ",'content':'V/C','viewport':'V','"
                + (v ? "horizontal" : "vertical") + "':false") + "," + C("ZALROVIAScrollView", ",'m_item_prefab_name':'zitem','moveCountOnce':4,'_tranSnap':'V/S','mArrangeType':" + (v ? 0 : 2)), N("V", Stretch + "," + C("@UI.Image"),
                N("C", C("@RectTransform", ",'anchorMin':[0,1],'anchorMax':[0,1],'pivot':[0,1]") + "," + C("@UI.GridLayoutGroup", ",'constraint':" + (v ? 1 : 2) + ",'constraintCount':1")), N("S", C("@RectTransform")))));
            // Horizontal: 400x200 with vertical scrolling off, grid constraint 2 (fixed rows) with
            // one row, content anchored top-left, S as the snap point, pages of four cells.
            var prefab = Prefab(false);
            // Init before the item prefab has loaded shows the items once it has.
            env.Global.Set("sv", UnityEngine.Object.Instantiate(prefab, canvas.transform).GetComponent<ZALROVIAScrollView>());
            env.DoString("sv:Init(20, 1, 0, 0)");
            // Item objects are named by index + 1, so "1" is item 0.
            fx.Pump(() => canvas.transform.Find("Z(Clone)/V/C/1") != null);
            Transform Make(string init)
            {
                // DestroyImmediate removes the previous instance at once, so the Find calls below
                // see only the new one.
                UnityEngine.Object.DestroyImmediate(canvas.transform.Find("Z(Clone)")?.gameObject);
                env.Global.Set("sv", UnityEngine.Object.Instantiate(prefab, canvas.transform).GetComponent<ZALROVIAScrollView>());
                // Callbacks record indices and names into Lua tables; the wait is on the zitem
                // load, so Init then lays items out with the prefab already loaded.
                Lua(@"shown, hidden, groups, firsts, ended, moved, drags = {}, {}, {}, {}, {}, false, 0
                    sv.mOnDragingAction = function() drags = drags + 1 end
                    sv.mOnShowItem = function(i, go) shown[#shown + 1] = i end
                    sv.mOnHideItem = function(i, go) hidden[#hidden + 1] = i end
                    sv.mOnGroupChanged = function(g, go) groups[#groups + 1] = g; firsts[#firsts + 1] = go and go.name or '-' end
                    sv.mOnEndSnapping = function(i, go) ended[#ended + 1] = i .. ':' .. go.name end
                    sv.onMovePanelToIndex = function() moved = true end
                    CS.UIHelper.AsyncLoadAsset('zitem.prefab', function(h) done = true end)");
                env.DoString(init);
                return canvas.transform.Find("Z(Clone)/V/C");
            }
            var content = (RectTransform)Make("sv:Init(20, 1, 0, 0)");
            // 20 cells of 100 give a 2000-wide content; indices 0..5 are the four that fit plus
            // two more. Item "4", index 3, has its centre at 3 × 100 + 50 = 350, 50 down from the
            // top.
            Assert.Equal((new Vector2(2000, 200), "0,1,2,3,4,5", "0"), (content.sizeDelta, Joined("shown"), Joined("groups")));
            Assert.Equal(new Vector3(350, -50, 0), content.Find("4").localPosition);
            // A short drag to the left (through the items' UIDrag) turns a page of four cells; items are recycled.
            Drag(new Vector2(1100, 540), new Vector2(950, 540), 5);
            fx.Pump(() => Mathf.Abs(content.anchoredPosition.x + 400) < 0.5f);
            Frames(5);
            // Items 0..2 were hidden, the last group is 4, and the drag action ran five times.
            Assert.Equal((true, "0,1,2", 5), (Joined("groups").EndsWith(",4"), Joined("hidden"), env.Global.Get<int>("drags")));
            Assert.Equal(Enumerable.Range(4, 7).Select(i => i.ToString()), content.Cast<Transform>().Select(t => t.name).Where(n => n != "unused").OrderBy(int.Parse));
            // Recycled objects are renamed "unused" and kept; at most eight item objects exist.
            Assert.True(content.childCount <= 8, "items " + content.childCount);
            // MovePanelToIndex tweens back to the first cell and tells Lua.
            env.DoString("sv:MovePanelToIndex(1)");
            fx.Pump(() => env.Global.Get<bool>("moved"));
            // Index 1 is the first cell: the content returns to 0 and group 0 is reported.
            Assert.Equal((0f, true), (Mathf.Round(content.anchoredPosition.x), Joined("groups").EndsWith(",0")));
            // Without pages (moveCountOnce 0) it opens at the open index's group.
            content = (RectTransform)Make("sv.moveCountOnce = 0; sv:Init(20, 6, 0, 0)");
            // Open index 6 is item 5, so the content opens at -5 × 100 = -500 with group 5.
            Assert.Equal((-500f, "5"), (Mathf.Round(content.anchoredPosition.x), Joined("groups")));
            // Two rows: 11 items take six columns, and a new group hands Lua its first item.
            content = (RectTransform)Make("sv.transform:Find('V/C'):GetComponent('GridLayoutGroup').constraintCount = 2; sv:Init(11, 1, 0, 0)");
            content.GetComponentInParent<ScrollRect>().horizontalNormalizedPosition = 1;
            fx.Frame();
            // Two rows put 11 items into ceil(11 / 2) = 6 columns, 600 wide; scrolled to the end,
            // group 2 begins at item 4, named "5".
            Assert.Equal((600f, "0,2", "1,5"), (content.sizeDelta.x, Joined("groups"), Joined("firsts")));

            // With IsSnap the open index, MovePanelToIndex and a drag's end put the nearest cell's centre on the snap point, scaled up.
            content = (RectTransform)Make("sv.IsSnap = true; sv:SetCalcScale(true); sv:Init(20, 3, 0, 0)");
            // Opening at index 3 snaps item 2 (named "3") and reports "2:3".
            fx.Pump(() => Joined("ended") != "");
            float snap = content.parent.Find("S").position.x;
            Assert.Equal(("2:3", 1f), (Joined("ended"), content.Find("4").localScale.x));
            Assert.Equal(snap, content.Find("3").position.x, 3);
            // The snapped cell is scaled above 2 while its neighbour stays at 1.
            Assert.True(content.Find("3").localScale.x > 2f, "scale " + content.Find("3").localScale.x);
            env.DoString("sv:MovePanelToIndex(6)");
            fx.Pump(() => Joined("ended") != "2:3");
            Assert.Equal(snap, content.Find("6").position.x, 3);
            // A 130-pixel drag right moves back one cell, from "6" to "5".
            Drag(new Vector2(960, 540), new Vector2(1090, 540), 5);
            fx.Pump(() => Joined("ended") != "2:3,5:6");
            Assert.Equal("2:3,5:6,4:5", Joined("ended"));

            // Vertical: MovePanelToIndex tweens down to the last row; with IsSnap a drag's end puts a row's centre on the snap point, every row in view filled.
            prefab = Prefab(true);
            // Vertical: ten 100-high rows in a 400 viewport scroll at most 1000 - 400 = 600.
            content = (RectTransform)Make("sv:Init(10, 1, 0, 0); sv:MovePanelToIndex(10)");
            fx.Pump(() => env.Global.Get<bool>("moved"));
            Assert.Equal(600f, Mathf.Round(content.anchoredPosition.y));
            content = (RectTransform)Make("sv.IsSnap = true; sv:Init(10, 4, 0, 0)");
            fx.Pump(() => Joined("ended") != "");
            // A 130-pixel upward drag moves on from "4" to "5".
            Drag(new Vector2(960, 540), new Vector2(960, 670), 5);
            fx.Pump(() => Joined("ended") != "3:4");
            Assert.Equal("3:4,4:5", Joined("ended"));
            Assert.Equal(content.parent.Find("S").position.y, content.Find("5").position.y, 3);
            // Starting at the first row in view (anchoredPosition / 100), five rows must each have
            // an item object.
            Assert.All(Enumerable.Range((int)content.anchoredPosition.y / 100, 5), r => Assert.NotNull(content.Find((r + 1).ToString())));
        }
    }
}

using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using XLua;
using Xunit;

namespace AlteZo.Tests
{
    /// <summary>The UI root's layers, input lock, letterbox, views and clicks, safe area, spawning and UIHelper, with
    /// the prefabs served from a ui.ab bundle and Lua (the launch script) driving them.</summary>
    public class UiTests : IDisposable
    {
        const string Launch = @"
ResolutionManager = {}
function ResolutionManager.GeAnchorInfoBySafeArea(w) if w == 0 then return CS.UnityEngine.Vector4.zero end return CS.UnityEngine.Vector4(w / 1000, 0, 1 - w / 1000, 1) end
function GeAnchorInfo(w) if w == 0 then return CS.UnityEngine.Vector4.zero end return CS.UnityEngine.Vector4(0, w / 1000, 1, 1) end
function GameMain_Exit() end
LoginView = { clicks = {} }
function LoginView:StartOnClick(button) self.clicks[#self.clicks + 1] = button.name end";

        static string Node(string name, string comps, params string[] children) =>
            "{\"name\":\"" + name + "\",\"components\":[" + comps + "],\"children\":[" + string.Join(",", children) + "]}";
        const string Stretch = "{\"type\":\"UnityEngine.RectTransform\",\"anchorMin\":[0,0],\"anchorMax\":[1,1],\"sizeDelta\":[0,0]}";
        static string Cam(float depth) => "{\"type\":\"UnityEngine.Camera\",\"depth\":" + depth + "}";
        static string Canvas(string camera = null) => "{\"type\":\"UnityEngine.Canvas\",\"renderMode\":1" + (camera == null ? "" : ",\"worldCamera\":\"" + camera + "\"") + "},{\"type\":\"UnityEngine.UI.GraphicRaycaster\"}";

        /// <summary>UIRoot with the depth cameras UILayerManagerHelper looks up: UI cameras above their mask cameras.</summary>
        static string UiRoot()
        {
            var depths = Enumerable.Range(0, 3).Select(i => Node("depth_" + i, "",
                Node("Camera", Cam(2 * i + 1)), Node("BG_Camera", Cam(2 * i)),
                Node("BGMaskCanvas", Canvas("UICameras/depth_" + i + "/BG_Camera"), Node("black_mask", Stretch + ",{\"type\":\"UnityEngine.UI.Image\"}")),
                Node("UI", "{\"type\":\"UIFocus\"}"))).ToList();
            int d = 10;
            foreach (var n in new[] { "depth_high", "depth_top", "depth_notsee", "depth_message_box", "depth_easytouch" })
                depths.Add(Node(n, "", Node("Camera", Cam(d++)), Node("UI", "")));
            return Node("UIRoot", "", Node("UICameras", "", depths.ToArray()));
        }

        static readonly string[] Files =
        {
            "common/launch.lua", Launch,
            "common/ui.ab/uiroot.prefab", UiRoot(),
            "common/ui.ab/lockpanel.prefab", Node("LockPanel", "", Node("LockCanvas", Canvas(), Node("mask", Stretch + ",{\"type\":\"EmptyImage\"}"))),
            "common/ui.ab/toppanel.prefab", Node("TopPanel", "{\"type\":\"UnityEngine.Canvas\",\"renderMode\":1}", Node("imgLeft", "{\"type\":\"UnityEngine.UI.Image\"}"), Node("imgRight", "{\"type\":\"UnityEngine.UI.Image\"}"),
                Node("imgTop", "{\"type\":\"UnityEngine.UI.Image\"}"), Node("imgBottom", "{\"type\":\"UnityEngine.UI.Image\"}")),
            "common/ui.ab/loginview.prefab", Node("LoginView",
                "{\"type\":\"UIView\",\"m_onClickListeners\":[{\"m_name\":\"Start\",\"m_gameobject\":\"UICanvas/StartBtn\"}],"
                + "\"m_objectList\":[{\"m_name\":\"Title\",\"m_gameobject\":\"UICanvas/Title\"},{\"m_gameobject\":\"UICanvas/StartBtn\"},{\"m_name\":\"Title\",\"m_gameobject\":\"UICanvas\"}]}",
                Node("UICanvas", Canvas(), Node("StartBtn", "{\"type\":\"UnityEngine.UI.Image\"},{\"type\":\"AlteZoButton\"}"),
                    Node("Title", "{\"type\":\"UnityEngine.UI.Text\",\"text\":\"Hello\",\"raycastTarget\":false}"),
                    Node("Safe", Stretch + ",{\"type\":\"SafeAreaPanel\"}"), Node("Anchor", Stretch + ",{\"type\":\"AnchorAreaPanel\"}"))),
            "common/ui.ab/spawn.prefab", Node("Spawn", "{\"type\":\"UnityEngine.RectTransform\",\"sizeDelta\":[50,50]}", Node("Child", "")),
        };

        readonly ResourceFixture fx;
        readonly ResourceManager rm;
        readonly LuaEnv env;

        public UiTests()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.02f;
            fx = new ResourceFixture(Files);
            rm = fx.Start();
            fx.Pump(() => rm.manifest.GetFinishedSize() == rm.manifest.GetTotalSize());
            LuaEngine.Instance.Start();
            env = LuaEngine.Instance.GetEnv();
        }

        public void Dispose()
        {
            Singleton<LuaEngine>.DestroyInstance();
            fx.Dispose();
            EngineLoop.FixedStep = 0.02f;
        }

        /// <summary>Runs Lua code whose last statement sets the global "done" once its load finished.</summary>
        void Lua(string code)
        {
            env.DoString("done = nil\n" + code);
            fx.Pump(() => env.Global.Get<bool>("done"));
        }

        /// <summary>Clicks at a screen point through the event system (press, then release).</summary>
        void Click(Vector2 at)
        {
            Input.SetMouse(at, 1);
            fx.Frame();
            Input.SetMouse(at, 0);
            fx.Frame();
        }

        UILayerManagerHelper Layers()
        {
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            Lua(@"CS.UIHelper.AsyncLoadAsset('UIRoot.prefab', function(h) layers = CS.UILayerManagerHelper(3, h); done = true end)");
            return env.Global.Get<UILayerManagerHelper>("layers");
        }

        UIView View()
        {
            Lua(@"CS.UIHelper.GetGameObject('LoginView.prefab', function(go) view = go:GetComponent('UIView'); done = true end)");
            return env.Global.Get<UIView>("view");
        }

        static Transform Depth(string name) => UILayerManagerHelper.UIRoot.Find("UICameras/" + name);

        [Fact]
        public void LayersParentViewsAtDepthsAndTurnDepthsOn()
        {
            var layers = Layers();
            Assert.Equal("UIRoot", UILayerManagerHelper.UIRoot.name);
            Assert.Null(UILayerManagerHelper.UIRoot.parent);
            var view = View();
            layers.ChangeUIDepth(view, "LoginView", MaskType.MT_Default, 1);
            Assert.Same(Depth("depth_1/UI"), view.transform.parent);
            Assert.Same(Depth("depth_1/Camera").GetComponent<Camera>(), view.transform.Find("UICanvas").GetComponent<Canvas>().worldCamera);
            layers.SetTopDepth(1);
            Image Mask(int i) => Depth("depth_" + i + "/BGMaskCanvas/black_mask").GetComponent<Image>();
            Assert.Equal(0.75f, Mask(1).color.a);
            Assert.Equal(0f, Mask(0).color.a);
            Assert.True(Depth("depth_1/UI").GetComponent<UIFocus>().IsFocus);
            Assert.True(Depth("depth_1/BGMaskCanvas").GetComponent<GraphicRaycaster>().enabled);
            Assert.False(Depth("depth_2/Camera").gameObject.activeSelf);
            Assert.False(Depth("depth_2/UI").GetComponent<UIFocus>().IsFocus);
            Assert.False(Depth("depth_2/BGMaskCanvas").GetComponent<GraphicRaycaster>().enabled);

            // A click reaches the view's button, and calls Lua's StartOnClick with the view's table.
            env.DoString("view:SetShow(true, LoginView)");
            Click(new Vector2(960, 540));
            Assert.Equal("StartBtn", UiListTests.Joined(env, "LoginView.clicks"));
            layers.ShowLayer(1, false);
            Assert.False(layers.IsLayerShow(1));
            Assert.Equal(0, Depth("depth_1/Camera").GetComponent<Camera>().cullingMask);
            Click(new Vector2(960, 540));
            Assert.Equal("StartBtn", UiListTests.Joined(env, "LoginView.clicks"));
            layers.ShowLayer(1, true);
            Assert.True(layers.IsLayerShow(1));
            Assert.Equal(1 << LayerMask.NameToLayer("UI"), Depth("depth_1/Camera").GetComponent<Camera>().cullingMask);

            // Depth 0 has no mask; an enabled depth above a view blocks its clicks with its mask.
            layers.ChangeUIDepth(view, "LoginView", MaskType.MT_Default, 0);
            layers.SetTopDepth(1);
            Assert.Equal(0f, Mask(0).color.a);
            Click(new Vector2(960, 540));
            Assert.Equal("StartBtn", UiListTests.Joined(env, "LoginView.clicks"));
            layers.SetTopDepth(0);
            Click(new Vector2(960, 540));
            Assert.Equal("StartBtn,StartBtn", UiListTests.Joined(env, "LoginView.clicks"));

            layers.SetMessageBoxParent(view, "LoginView");
            Assert.Same(Depth("depth_message_box/UI"), view.transform.parent);
            Assert.Same(layers.GetMessageBoxCamera(), view.transform.Find("UICanvas").GetComponent<Canvas>().worldCamera);
            layers.SetInVisibleParent(view, "LoginView");
            Assert.Same(Depth("depth_notsee/UI"), view.transform.parent);
            Assert.Same(Depth("depth_0/Camera").GetComponent<Camera>(), layers.GetCameraByDepth(-1));
            Assert.Same(Depth("depth_2/Camera").GetComponent<Camera>(), layers.GetCameraByDepth(2));
            Assert.Null(layers.GetCameraByDepth(3));
            Assert.Same(Depth("depth_easytouch/Camera").GetComponent<Camera>(), UILayerManagerHelper.GetEasyTouchCamera());

            // Errors are logged, nothing changes.
            layers.ChangeUIDepth(view, "LoginView", MaskType.MT_Default, 7);
            layers.ChangeUIDepth(null, "LoginView", MaskType.MT_Default, 1);
            Assert.False(layers.IsLayerShow(9));
            Assert.Same(Depth("depth_notsee/UI"), view.transform.parent);

            // The UI cameras go on the main camera's stack; Dispose clears it and unloads the root.
            var main = new GameObject("Main", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
            layers.AdditonalCameraStack();
            EngineGameHelper.AdditonalOneCameraStack(main);
            var stack = main.GetUniversalAdditionalCameraData().cameraStack;
            Assert.Equal(9, stack.Count);
            Assert.Same(main, stack[0]);
            Assert.Same(layers.GetCameraByDepth(0), stack[1]);
            Assert.Same(UILayerManagerHelper.GetEasyTouchCamera(), stack[8]);
            var root = UILayerManagerHelper.UIRoot.gameObject;
            layers.Dispose();
            fx.Frame();
            Assert.Empty(stack);
            Assert.True(root == null);
        }

        /// <summary>The view at depth 0, shown with Lua's LoginView table.</summary>
        UIView ShownView(UILayerManagerHelper layers)
        {
            var view = View();
            layers.ChangeUIDepth(view, "LoginView", MaskType.MT_None, 0);
            layers.SetTopDepth(0);
            env.DoString("view:SetShow(true, LoginView)");
            return view;
        }

        string Clicks() => UiListTests.Joined(env, "LoginView.clicks");

        [Fact]
        public void LockPanelBlocksInputAndTopPanelHoldsTheBlackBars()
        {
            var layers = Layers();
            ShownView(layers);
            env.Global.Set("layers", layers);
            env.DoString("locker = CS.UILockManagerHelper(layers); bars = CS.UIResolutionHelper(layers)");
            var locker = env.Global.Get<UILockManagerHelper>("locker");
            var bars = env.Global.Get<UIResolutionHelper>("bars");
            fx.Pump(() => Depth("depth_high/UI").childCount > 0 && bars.GetRTOfLeftBlackImage() != null);
            var lockCanvas = Depth("depth_high/UI").GetChild(0).Find("LockCanvas");
            Assert.Same(Depth("depth_high/Camera").GetComponent<Camera>(), lockCanvas.GetComponent<Canvas>().worldCamera);
            Assert.False(lockCanvas.GetComponent<GraphicRaycaster>().enabled);
            Click(new Vector2(960, 540));
            locker.Lock();
            Click(new Vector2(960, 540));
            Assert.Equal("StartBtn", Clicks());
            locker.UnLock();
            Click(new Vector2(960, 540));
            locker.Lock();
            locker.UnLockAll();
            Click(new Vector2(960, 540));
            Assert.Equal("StartBtn,StartBtn,StartBtn", Clicks());

            var top = Depth("depth_top/UI").GetChild(0);
            Assert.Same(Depth("depth_top/Camera").GetComponent<Camera>(), top.GetComponent<Canvas>().worldCamera);
            Assert.Equal(new[] { "imgLeft", "imgRight", "imgTop", "imgBottom" },
                new[] { bars.GetRTOfLeftBlackImage(), bars.GetRTOfRightBlackImage(), bars.GetRTOfTopBlackImage(), bars.GetRTOfBottomBlackImage() }.Select(r => r.parent == top ? r.name : "?"));
            bars.SetBlackSideVisible(false);
            Assert.False(top.gameObject.activeSelf);
            bars.SetBlackSideVisible(true);
            Assert.True(top.gameObject.activeSelf);
            locker.Dispose();
            bars.Dispose();
            fx.Frame();
            Assert.Equal(0, Depth("depth_high/UI").childCount + Depth("depth_top/UI").childCount);
        }

        [Fact]
        public void ViewBindsClicksToLuaAndHandsOutItsObjects()
        {
            var layers = Layers();
            var view = ShownView(layers);
            // Registered objects by name (or the object's own name); a repeated name keeps the first.
            env.DoString(@"title = view:GetGameObject('Title'); text = view:GetUIComponent('Text', 'Title')
                btn = view:GetGameObject('StartBtn'); noImage = view:GetUIComponent('Image', 'Title'); none = view:GetUIComponent('Text', 'nothing')");
            Assert.Same(view.transform.Find("UICanvas/Title").gameObject, env.Global.Get<GameObject>("title"));
            Assert.Equal("Hello", env.Global.Get<Text>("text").text);
            Assert.Same(env.Global.Get<Text>("text"), view.GetUIComponent("Text", "Title"));
            Assert.Same(view.transform.Find("UICanvas/StartBtn").gameObject, env.Global.Get<GameObject>("btn"));
            Assert.Null(env.Global.Get<Image>("noImage"));
            Assert.Null(env.Global.Get<Text>("none"));
            Assert.Same(view.gameObject, view.GetGameObject());

            Click(new Vector2(960, 540));
            Assert.Equal("StartBtn", Clicks());
            // Hidden, the view takes no clicks; shown again, each click calls Lua once, with the first table.
            env.DoString("view:SetShow(false, nil)");
            Assert.False(view.gameObject.activeSelf);
            Click(new Vector2(960, 540));
            env.DoString("view:SetShow(true, { clicks = {} }); view:SetShow(true, nil)");
            Click(new Vector2(960, 540));
            Assert.Equal("StartBtn,StartBtn", Clicks());
        }

        [Fact]
        public void SafeAreaAndAnchorPanelsTakeTheirAnchorsFromLua()
        {
            var view = View();
            var safe = (RectTransform)view.transform.Find("UICanvas/Safe");
            var anchor = (RectTransform)view.transform.Find("UICanvas/Anchor");
            // On Awake Lua is asked with no bang width (-1).
            Assert.Equal(new Vector2(-0.001f, 0), safe.anchorMin);
            Assert.Equal(new Vector2(1.001f, 1), safe.anchorMax);
            Assert.Equal(new Vector2(0, -0.001f), anchor.anchorMin);
            env.DoString("CS.SafeAreaPanel.onBangWidthChange:Invoke(80); CS.UIHelper.InvokeBangWidthChangeListeners(50)");
            Assert.Equal((new Vector2(0.08f, 0), new Vector2(0.92f, 1)), (safe.anchorMin, safe.anchorMax));
            Assert.Equal((new Vector2(0, 0.05f), new Vector2(1, 1)), (anchor.anchorMin, anchor.anchorMax));
            // An all-zero answer keeps the anchors.
            SafeAreaPanel.onBangWidthChange.Invoke(0);
            UIHelper.InvokeBangWidthChangeListeners(0);
            Assert.Equal((new Vector2(0.08f, 0), new Vector2(0.92f, 1)), (safe.anchorMin, safe.anchorMax));
            Assert.Equal((new Vector2(0, 0.05f), new Vector2(1, 1)), (anchor.anchorMin, anchor.anchorMax));
            // Destroyed panels stop listening.
            UIHelper.DestroyGameObject(view);
            fx.Frame();
            SafeAreaPanel.onBangWidthChange.Invoke(30);
            UIHelper.InvokeBangWidthChangeListeners(30);
        }

        static string Slot(string members) => Node("Slot", "{\"type\":\"UnityEngine.RectTransform\"},{\"type\":\"UISelectObjectPath\"," + members + "}");

        [Fact]
        public void SelectObjectPathSpawnsByPathOrObjectAndClears()
        {
            var slot = (GameObject)UnityEngine.Object.Instantiate(PrefabLoader.Load(Slot("\"m_ObjectName\":\"spawn.prefab\",\"m_auto_load\":true")));
            slot.layer = 5;
            fx.Pump(() => slot.transform.childCount > 0);
            var spawned = (RectTransform)slot.transform.GetChild(0);
            Assert.Equal(("spawn", true, 5, 5), (spawned.name, spawned.gameObject.activeInHierarchy, spawned.gameObject.layer, spawned.GetChild(0).gameObject.layer));
            Assert.Equal((Vector2.zero, Vector2.one, Vector2.zero), (spawned.anchorMin, spawned.anchorMax, spawned.sizeDelta));
            Assert.Equal(slot.GetComponent<RectTransform>().rect, spawned.rect);
            // Enabled again it does not load twice; Clear removes what it spawned.
            slot.SetActive(false);
            slot.SetActive(true);
            fx.Frame();
            Assert.Equal(1, slot.transform.childCount);
            var path = slot.GetComponent<UISelectObjectPath>();
            path.Clear();
            fx.Frame();
            Assert.Equal(0, slot.transform.childCount);

            var template = PrefabLoader.Load(Node("Card", "{\"type\":\"UnityEngine.RectTransform\"}"));
            path.selectType = UISelectObjectPath.SelectType.selectByObject;
            path.selectObj = template;
            var card = path.SpawnOneObject("card");
            Assert.Same(slot.transform, card.transform.parent);
            Assert.Equal(Vector2.one, card.GetComponent<RectTransform>().anchorMax);
            path.selectType = UISelectObjectPath.SelectType.selectByPath;
            path.SetObjectName("");
            Assert.Null(path.SpawnOneObject("none"));
            UnityEngine.Object.Destroy(slot);
            fx.Frame();
            Assert.True(card == null);
        }

        [Fact]
        public void UiHelperLoadsFindsAndMeasures()
        {
            Assert.True(UIHelper.HasResource("Spawn.prefab"));
            Assert.False(UIHelper.HasResource("nothing.prefab"));
            Lua(@"CS.UIHelper.GetGameObject('spawn.prefab', function(go) spawned = go; CS.UIHelper.AsyncLoadAsset('spawn.prefab', function(h) handle = h; done = true end) end)");
            var go = env.Global.Get<GameObject>("spawned");
            var handle = env.Global.Get<ResHandle>("handle");
            Assert.True(go.activeSelf);
            Assert.NotSame(go, handle.obj);
            UIHelper.DestroyGameObject(go);
            handle.Dispose();
            fx.Frame();
            Assert.True(go == null && handle.obj == null);

            var canvas = UiListTests.Canvas();
            var grid = UiListTests.Rect("Grid", canvas, new Vector2(300, 300), typeof(GridLayoutGroup));
            grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(100, 100);
            var cells = Enumerable.Range(0, 4).Select(i => UiListTests.Rect("c" + i, grid, Vector2.zero)).ToArray();
            UIHelper.RefreshLayout(grid);
            Assert.Equal(new Vector2(100, 100), cells[3].sizeDelta);
            Assert.Equal(new Vector2(-100, 0), (Vector2)cells[3].localPosition);
            Assert.Equal(new Vector3(900, 500, 0), UIHelper.ScreenPointToWorldPointInRectangle(grid, new Vector2(900, 500), null));
            var b = UIHelper.GetBounds(grid);
            Assert.Equal((new Vector3(810, 390, 0), new Vector3(1110, 690, 0)), (b.min, b.max));
            Assert.Equal(default(Bounds), UIHelper.GetBounds(null));
            Assert.False(string.IsNullOrEmpty(UIHelper.GetDeviceModel()));
            UIHelper.SetActive(cells[0], false);
            UIHelper.SetActiveRecursively(false, grid);
            Assert.False(cells[1].gameObject.activeSelf);

            // UnityExtension helpers, as Lua calls them.
            env.Global.Set("grid", grid);
            env.DoString(@"local U = CS.AlteZo.UnityExtension
                cell = U.GetChildByName(grid, 'c2'); path = U.GetHierachyPath(cell.gameObject)
                U.SetAnchorPosition(cell, 5, 6, 0); U.AddChild(grid.gameObject, CS.UnityEngine.GameObject('extra'))
                text = U.StringReplaceEx('#v1# of #v2#', 3, 'four')");
            Assert.Equal("/Canvas/Grid/c2", env.Global.Get<string>("path"));
            Assert.Equal(new Vector2(5, 6), cells[2].anchoredPosition);
            Assert.Equal(("3 of four", Vector3.zero), (env.Global.Get<string>("text"), grid.Find("extra").localPosition));
        }

        [Fact]
        public void FocusEmptyImageAndFakeGraphicAreRaycastFilters()
        {
            var canvas = UiListTests.Canvas();
            var focus = UiListTests.Rect("Focus", canvas, new Vector2(400, 400), typeof(UIFocus));
            var empty = UiListTests.Rect("Empty", focus, new Vector2(100, 100), typeof(EmptyImage)).GetComponent<EmptyImage>();
            var fake = UiListTests.Rect("Fake", canvas, new Vector2(50, 50), typeof(FakeGraphic)).GetComponent<FakeGraphic>();
            fake.transform.localPosition = new Vector3(300, 0, 0);
            string Hit(Vector2 at)
            {
                var hits = new System.Collections.Generic.List<RaycastResult>();
                EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = at }, hits);
                return string.Join(",", hits.Select(h => h.gameObject.name));
            }
            Assert.Equal("", Hit(new Vector2(960, 540)));
            focus.GetComponent<UIFocus>().IsFocus = true;
            Assert.Equal("Empty", Hit(new Vector2(960, 540)));
            Assert.Equal("Fake", Hit(new Vector2(1260, 540)));
            // The empty image is clear and draws nothing; the fake graphic never rebuilds.
            Assert.Equal(0f, empty.color.a);
            empty.Rebuild(CanvasUpdate.PreRender);
            fake.SetVerticesDirty();
            fake.Rebuild(CanvasUpdate.PreRender);
            Assert.Equal(0, empty.canvasRenderer.vertexCount + fake.canvasRenderer.vertexCount);
        }
    }
}

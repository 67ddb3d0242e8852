using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;
using Xunit;

namespace AlteZo.Tests
{
    /// <summary>Scrolling lists on the stand-in's UI: UIDynamicScrollView and its snap lists, ZALROVIAScrollView, UIDrag.</summary>
    public class UiListTests : IDisposable
    {
        public UiListTests()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.02f;
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.02f;
        }

        internal static RectTransform Rect(string name, Transform parent, Vector2 size, params Type[] comps)
        {
            var go = new GameObject(name, typeof(RectTransform));
            var rt = (RectTransform)go.transform;
            rt.SetParent(parent, false);
            rt.sizeDelta = size;
            foreach (var t in comps)
                go.AddComponent(t);
            return rt;
        }

        /// <summary>An overlay canvas with an event system, for pointer input through Input.SetMouse.</summary>
        internal static Transform Canvas()
        {
            var es = new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            return Rect("Canvas", null, Vector2.zero, typeof(Canvas), typeof(GraphicRaycaster));
        }

        /// <summary>Presses at from, moves in steps to to, and releases there, one frame each.</summary>
        internal static void Drag(Vector2 from, Vector2 to, int steps = 5)
        {
            Input.SetMouse(from, 1);
            EngineLoop.RunFrame();
            for (int i = 1; i <= steps; i++)
            {
                Input.SetMouse(Vector2.Lerp(from, to, i / (float)steps), 1);
                EngineLoop.RunFrame();
            }
            Input.SetMouse(to, 0);
            EngineLoop.RunFrame();
        }

        /// <summary>Runs up to n frames, fewer once until holds.</summary>
        internal static void Frames(int n, Func<bool> until = null)
        {
            for (int i = 0; i < n && (until == null || !until()); i++)
                EngineLoop.RunFrame();
        }

        /// <summary>A 400x800 list at the canvas centre (screen 960,540) over an image viewport, items 400 x itemHeight.</summary>
        internal static T List<T>(float itemHeight, out GameObject prefab) where T : UIDynamicScrollView
        {
            var canvas = Canvas();
            var sv = Rect("List", canvas, new Vector2(400, 800));
            var viewport = Rect("Viewport", sv, Vector2.zero, typeof(Image));
            viewport.anchorMin = Vector2.zero;
            viewport.anchorMax = Vector2.one;
            var content = Rect("Content", viewport, new Vector2(400, 0));
            var scroll = sv.gameObject.AddComponent<ScrollRect>();
            scroll.viewport = viewport;
            scroll.content = content;
            prefab = Rect("Item", sv, new Vector2(400, itemHeight), typeof(UIDynamicScrollViewItem)).gameObject;
            var list = sv.gameObject.AddComponent<T>();
            list.mItemPrefabDataList.Add(new ItemPrefabConfData { mItemPrefab = prefab });
            return list;
        }

        /// <summary>A Lua list of values, joined with commas.</summary>
        internal static string Joined(LuaEnv env, string list) => (string)env.DoString("return table.concat(" + list + ", ',')")[0];

        static List<UIDynamicScrollViewItem> Shown(UIDynamicScrollView list) =>
            list.GetComponentsInChildren<UIDynamicScrollViewItem>().Where(x => x.ItemIndex >= 0).OrderBy(x => x.ItemIndex).ToList();

        [Fact]
        public void DynamicListShowsWhatFitsAndRecyclesOnScroll()
        {
            var list = List<UIDynamicScrollView>(100, out _);
            using var env = new LuaEnv();
            env.Global.Set("list", list);
            env.DoString(@"asked = {}
                list:InitListView(50, function(l, i) asked[#asked + 1] = i; return l:NewListViewItem('Item') end, nil)");
            // 800 high viewport, 100 high items, new items up to 200 beyond it: indices 0..9.
            Assert.Equal(Enumerable.Range(0, 10), Shown(list).Select(x => x.ItemIndex));
            Assert.Equal("0,1,2,3,4,5,6,7,8,9", Joined(env, "asked"));
            var content = list.GetComponent<ScrollRect>().content;
            Assert.Equal(5000, content.sizeDelta.y);
            Drag(new Vector2(960, 300), new Vector2(960, 800), 25);
            Frames(100);
            float pos = content.anchoredPosition.y;
            Assert.True(pos > 500, "scrolled " + pos);
            var shown = Shown(list);
            Assert.True(shown[0].ItemIndex > 0 && shown[0].ItemIndex * 100 <= pos - 200 + 100, "first " + shown[0].ItemIndex);
            Assert.True(shown.Last().ItemIndex * 100 >= pos + 800, "last " + shown.Last().ItemIndex);
            foreach (var it in shown)
                Assert.Equal(-100 * it.ItemIndex, it.CachedRectTransform.anchoredPosition.y, 3);
            // Recycled items are reused: no more objects than a screenful plus the margins.
            Assert.True(content.childCount <= 15, "items made " + content.childCount);
            list.SetListItemCount(3, true);
            Assert.Equal(new[] { 0, 1, 2 }, Shown(list).Select(x => x.ItemIndex));
            Assert.Equal(0, content.anchoredPosition.y);
            Assert.Equal(300, content.sizeDelta.y);
        }

        [Fact]
        public void SnapListsSnapToTheNearestItemAndReportIt()
        {
            foreach (bool page in new[] { false, true })
            {
                EngineLoop.Reset();
                EngineLoop.FixedStep = 0.02f;
                GameObject prefab;
                Debug.unityLogger.logEnabled = false;
                UIDynamicScrollView list = page ? List<UIDynamicPageScrollView>(100, out prefab) : List<UIDynamicScrollViewWithSnapCondition>(800, out prefab);
                list.mItemSnapEnable = true;
                list.mViewPortSnapPivot = list.mItemSnapPivot = new Vector2(0, 1);
                using var env = new LuaEnv();
                env.Global.Set("list", list);
                env.DoString(@"near, done = {}, {}
                    list.mOnSnapNearestChanged = function(l, item) near[#near + 1] = item.ItemIndex end
                    list.mOnSnapItemFinished = function(l, item) done[#done + 1] = item.ItemIndex end
                    list:InitListView(5, function(l, i) return l:NewListViewItem('Item') end, nil)");
                // The page list sizes its items to the list's rect.
                Assert.Equal(new Vector2(400, 800), Shown(list)[0].CachedRectTransform.rect.size);
                var content = list.GetComponent<ScrollRect>().content;
                Drag(new Vector2(960, 300), new Vector2(960, 450), 10);
                Frames(150, () => Joined(env, "done") != "");
                Assert.Equal(800, content.anchoredPosition.y, 1);
                Assert.Equal("1", Joined(env, "done"));
                Assert.Contains("1", Joined(env, "near"));
                // Dragging back down less than an item snaps back to the item above.
                Drag(new Vector2(960, 450), new Vector2(960, 350), 10);
                Frames(150, () => Joined(env, "done") != "1");
                Assert.Equal(0, content.anchoredPosition.y, 1);
                Assert.Equal("1,0", Joined(env, "done"));
            }
        }

        [Fact]
        public void UiDragForwardsDragsAndKeepsThemFromClicking()
        {
            var list = List<UIDynamicScrollViewWithSnapCondition>(800, out var prefab);
            list.mItemSnapEnable = true;
            list.mViewPortSnapPivot = list.mItemSnapPivot = new Vector2(0, 1);
            int clicks = 0, handled = 0, finished = 0;
            prefab.AddComponent<Image>();
            prefab.AddComponent<Button>();
            var handler = new GameObject("Handler").AddComponent<UIEventTriggerListener>();
            handler.onBeginDrag += e => handled++;
            handler.onDrag += e => handled++;
            handler.onEndDrag += e => handled++;
            var drag = prefab.AddComponent<UIDrag>();
            drag.mBeginDrag = handler;
            drag.mDrag = handler;
            drag.mEndDrag = handler;
            list.mOnSnapItemFinished = (l, item) => finished++;
            list.InitListView(5, (l, i) => l.NewListViewItem("Item"), null);
            var content = list.GetComponent<ScrollRect>().content;
            void CountClicks()
            {
                foreach (var b in content.GetComponentsInChildren<Button>(true))
                {
                    b.onClick.RemoveAllListeners();
                    b.onClick.AddListener(() => clicks++);
                }
            }
            CountClicks();
            EngineLoop.RunFrame();
            // The drag starts on an item: the scroll rect moves, the list snaps on to the next item, the handler sees it all.
            Drag(new Vector2(960, 300), new Vector2(960, 500), 10);
            Assert.Equal(0, clicks);
            Assert.Equal(12, handled);
            Frames(150, () => finished > 0);
            Assert.Equal(1, finished);
            Assert.Equal(800, content.anchoredPosition.y, 1);
            // A press without a move clicks; with EnableClickWhenDrag a drag that ends on the item clicks too.
            CountClicks();
            Drag(new Vector2(960, 300), new Vector2(960, 300), 0);
            Assert.Equal(1, clicks);
            foreach (var d in content.GetComponentsInChildren<UIDrag>())
                d.EnableClickWhenDrag = true;
            Drag(new Vector2(960, 300), new Vector2(960, 200), 10);
            Assert.Equal(2, clicks);
        }
    }
}

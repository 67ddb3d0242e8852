/*
 * Tests of the dynamic scroll lists and UIDrag, built from UI objects made in code and driven
 * frame by frame with simulated mouse input. The static helpers (Rect, Canvas, Drag, Frames,
 * Joined) are also used by UiTests through a static import. List builds a ScrollRect-based list
 * whose only item prefab is registered under the name "Item". Lua, run through an xLua LuaEnv,
 * calls the list's API and records callback indices in Lua tables, which Joined reads back as
 * comma-separated strings. The constructor and Dispose both reset the engine loop, and the snap
 * test calls Dispose itself between its two passes.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XLua;
using Xunit;

namespace AlteZo.Tests
{
    /// <summary>The UIDynamicScrollView lists and UIDrag, driven by pointer input through the stand-in's event system.</summary>
    public class UiListTests : IDisposable
    {
        /// <summary>
        /// Calling Dispose here means every test starts from a reset loop and a 0.02 fixed step,
        /// whatever an earlier test left behind.
        /// </summary>
        public UiListTests() => Dispose();

        public void Dispose()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.02f;
        }

        internal static RectTransform Rect(string name, Transform parent, Vector2 size, params Type[] comps)
        {
            // The RectTransform is passed to the GameObject constructor, so the cast of transform
            // holds.
            var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
            // Passing false keeps local values rather than world position, so sizeDelta and
            // anchors apply relative to the new parent; a null parent leaves the object at the
            // scene root.
            rt.SetParent(parent, false);
            rt.sizeDelta = size;
            foreach (var t in comps)
                rt.gameObject.AddComponent(t);
            return rt;
        }

        /// <summary>An overlay canvas (its centre at screen 960,540) and an event system.</summary>
        internal static Transform Canvas()
        {
            // The event system with a standalone input module is what turns the mouse state set by
            // Drag and Click into pointer events against each GraphicRaycaster.
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            return Rect("Canvas", null, Vector2.zero, typeof(Canvas), typeof(GraphicRaycaster));
        }

        /// <summary>Presses at from, moves in steps to to and releases there, a frame each.</summary>
        internal static void Drag(Vector2 from, Vector2 to, int steps)
        {
            // The loop runs steps + 2 frames: frames 0..steps hold the button at positions lerped
            // from `from` to `to`, and the last frame releases it at `to`, because Min clamps t to
            // 1. With steps 10 that is t = 0, 0.1 … 1 pressed, then frame 11 released; with steps
            // 0, Max(steps, 1f) avoids a division by zero and gives a press and a release at
            // `from`, which is a click.
            for (int i = 0; i <= steps + 1; i++)
            {
                Input.SetMouse(Vector2.Lerp(from, to, Math.Min(i, steps) / Math.Max(steps, 1f)), i <= steps ? 1 : 0);
                EngineLoop.RunFrame();
            }
        }

        internal static void Frames(int n, Func<bool> until = null)
        {
            // until is checked before each frame, so a condition that is already true runs no
            // frame, and n caps the wait when it never becomes true.
            for (int i = 0; i < n && (until == null || !until()); i++)
                EngineLoop.RunFrame();
        }

        /// <summary>
        /// Evaluates table.concat on any Lua table expression and returns its first result; an
        /// empty table gives "".
        /// </summary>
        internal static string Joined(LuaEnv env, string list) => (string)env.DoString("return table.concat(" + list + ", ',')")[0];

        /// <summary>A 400x800 list at the canvas centre over an image viewport; its item prefab is 400 x itemHeight.</summary>
        static T List<T>(float itemHeight, out GameObject prefab) where T : UIDynamicScrollView
        {
            // The viewport is stretched over the 400x800 list by anchors 0..1 with a zero
            // sizeDelta, and its Image gives the list a raycast target so that drags on it reach
            // the ScrollRect; the content starts 400x0 and the list sets its height.
            var sv = Rect("List", Canvas(), new Vector2(400, 800));
            var viewport = Rect("Viewport", sv, Vector2.zero, typeof(Image));
            (viewport.anchorMin, viewport.anchorMax) = (Vector2.zero, Vector2.one);
            var scroll = sv.gameObject.AddComponent<ScrollRect>();
            (scroll.viewport, scroll.content) = (viewport, Rect("Content", viewport, new Vector2(400, 0)));
            // The prefab is parented under the list, not the content, and only the content's
            // children are counted in the recycle check.
            prefab = Rect("Item", sv, new Vector2(400, itemHeight), typeof(UIDynamicScrollViewItem)).gameObject;
            var list = sv.gameObject.AddComponent<T>();
            list.mItemPrefabDataList.Add(new ItemPrefabConfData { mItemPrefab = prefab });
            // Pivots (0,1) are top-left for both viewport and item, so a snap lines an item's top
            // up with the viewport's top.
            list.mViewPortSnapPivot = list.mItemSnapPivot = new Vector2(0, 1);
            return list;
        }

        /// <summary>
        /// GetComponentsInChildren without includeInactive skips deactivated items; negative
        /// indices are dropped and the rest sorted ascending.
        /// </summary>
        static int[] Shown(UIDynamicScrollView list) =>
            list.GetComponentsInChildren<UIDynamicScrollViewItem>().Select(x => x.ItemIndex).Where(i => i >= 0).OrderBy(i => i).ToArray();

        [Fact]
        public void DynamicListShowsWhatFitsAndRecyclesOnScroll()
        {
            var list = List<UIDynamicScrollView>(100, out _);
            using var env = new LuaEnv();
            env.Global.Set("list", list);
            env.DoString("asked = {}; list:InitListView(50, function(l, i) asked[#asked + 1] = i; return l:NewListViewItem('Item') end, nil)");
            // An 800 high viewport and 100 high items, new ones up to 200 beyond it: indices 0..9.
            var content = list.GetComponent<ScrollRect>().content;
            // 50 items of 100 each give a 5000-high content.
            Assert.Equal(("0,1,2,3,4,5,6,7,8,9", 5000f), (Joined(env, "asked"), content.sizeDelta.y));
            Assert.Equal(Enumerable.Range(0, 10), Shown(list));
            // A 500-pixel upward drag over 25 steps, then 100 frames so the scroll's inertia can
            // settle.
            Drag(new Vector2(960, 300), new Vector2(960, 800), 25);
            Frames(100);
            float pos = content.anchoredPosition.y;
            var shown = Shown(list);
            // The shown range must cover the viewport with margins. For example, at pos 1200 the
            // first shown index must be at most 11 and the last at least 20.
            Assert.True(pos > 500 && shown[0] > 0 && shown[0] * 100 <= pos - 100 && shown.Last() * 100 >= pos + 800, pos + ": " + string.Join(",", shown));
            // Items are laid from the content's top down, 100 apart, whatever order they were
            // recycled in.
            foreach (var it in content.GetComponentsInChildren<UIDynamicScrollViewItem>())
                Assert.Equal(-100 * it.ItemIndex, it.CachedRectTransform.anchoredPosition.y, 3);
            // Recycled items are reused: no more objects than a screenful and the margins.
            Assert.True(content.childCount <= 15, "items made " + content.childCount);
            // Three items (300) are shorter than the 800 viewport, so the content ends back at 0
            // with height 300.
            list.SetListItemCount(3, true);
            Assert.Equal(new[] { 0, 1, 2 }, Shown(list));
            Assert.Equal(new Vector2(0, 300), new Vector2(content.anchoredPosition.y, content.sizeDelta.y));
        }

        [Fact]
        public void SnapListsSnapToTheNearestItemAndReportIt()
        {
            // Both list types run the same checks in one test, and Dispose resets the loop between
            // passes.
            foreach (bool page in new[] { false, true })
            {
                Dispose();
                Debug.unityLogger.logEnabled = false;
                // The snap-condition list gets an 800-high prefab and the page list a 100-high
                // one, which it resizes to 800, so both passes expect the same positions.
                UIDynamicScrollView list = page ? List<UIDynamicPageScrollView>(100, out _) : List<UIDynamicScrollViewWithSnapCondition>(800, out _);
                list.mItemSnapEnable = true;
                using var env = new LuaEnv();
                env.Global.Set("list", list);
                env.DoString(@"near, done = {}, {}
                    list.mOnSnapNearestChanged = function(l, item) near[#near + 1] = item.ItemIndex end
                    list.mOnSnapItemFinished = function(l, item) done[#done + 1] = item.ItemIndex end
                    list:InitListView(5, function(l, i) return l:NewListViewItem('Item') end, nil)");
                // The page list sizes its items to the list's rect.
                Assert.Equal(new Vector2(400, 800), list.GetComponentInChildren<UIDynamicScrollViewItem>().CachedRectTransform.rect.size);
                var content = list.GetComponent<ScrollRect>().content;
                // A 150-pixel upward drag, well under one 800-high item, still ends with item 1
                // snapped to the top at 800.
                Drag(new Vector2(960, 300), new Vector2(960, 450), 10);
                // Waits up to 150 frames for the first snap-finished callback.
                Frames(150, () => Joined(env, "done") != "");
                Assert.Equal(800, content.anchoredPosition.y, 1);
                Assert.Equal(("1", true), (Joined(env, "done"), Joined(env, "near").Contains("1")));
                // Dragging back less than an item snaps back to the item above.
                Drag(new Vector2(960, 450), new Vector2(960, 350), 10);
                // Waits until the done list changes from "1".
                Frames(150, () => Joined(env, "done") != "1");
                Assert.Equal(0, content.anchoredPosition.y, 1);
                Assert.Equal("1,0", Joined(env, "done"));
            }
        }

        [Fact]
        public void UiDragForwardsDragsAndKeepsThemFromClicking()
        {
            // An 800-high prefab fills the viewport, so every press at the canvas centre lands on
            // an item.
            var list = List<UIDynamicScrollViewWithSnapCondition>(800, out var prefab);
            list.mItemSnapEnable = true;
            int clicks = 0, handled = 0, finished = 0;
            // The Image makes the item a raycast target for both its Button and its UIDrag.
            prefab.AddComponent<Image>();
            prefab.AddComponent<Button>();
            var handler = new GameObject("Handler").AddComponent<UIEventTriggerListener>();
            handler.onBeginDrag += e => handled++;
            handler.onDrag += e => handled++;
            handler.onEndDrag += e => handled++;
            var drag = prefab.AddComponent<UIDrag>();
            (drag.mBeginDrag, drag.mDrag, drag.mEndDrag) = (handler, handler, handler);
            list.mOnSnapItemFinished = (l, item) => finished++;
            list.InitListView(5, (l, i) => l.NewListViewItem("Item"), null);
            var content = list.GetComponent<ScrollRect>().content;
            // RemoveAllListeners first keeps repeated calls from stacking listeners, and
            // includeInactive covers items that are not shown at the time.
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
            // A drag on an item moves the scroll rect and snaps the list on to the next item; the handler sees it all; no click.
            Drag(new Vector2(960, 300), new Vector2(960, 500), 10);
            Frames(150, () => finished > 0);
            // No click came from the drag, twelve forwarded events in all, and one snap finished.
            Assert.Equal((0, 12, 1), (clicks, handled, finished));
            Assert.Equal(800, content.anchoredPosition.y, 1);
            // A press without a move clicks; with EnableClickWhenDrag a drag that ends on the item clicks too.
            CountClicks();
            // Steps 0 makes a press and release at one point: the first click.
            Drag(new Vector2(960, 300), new Vector2(960, 300), 0);
            foreach (var d in content.GetComponentsInChildren<UIDrag>())
                d.EnableClickWhenDrag = true;
            // A 100-pixel drag that ends on the same item gives the second click.
            Drag(new Vector2(960, 300), new Vector2(960, 200), 10);
            Assert.Equal(2, clicks);
        }
    }
}

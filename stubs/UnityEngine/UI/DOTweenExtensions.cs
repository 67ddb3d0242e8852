// Stand-in for DG.Tweening extension methods (TweenSettingsExtensions, TweenExtensions, shortcuts; DOTween), written from this project's callers.
using UnityEngine;
using UnityEngine.UI;
namespace DG.Tweening
{
    public static partial class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { return t.SetLoops(loops, t.loopType); }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        /// <summary>
        /// OnStart and OnPlay write the same field here, so setting one replaces the other, and the
        /// callback fires only once, at first start. In DOTween, OnStart fires once and OnPlay
        /// fires each time the tween is played, for example after a Pause.
        /// </summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { s.Add(s.lastStart, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.InsertCallback(s.duration, callback); }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            s.callbacks.Add(new System.Collections.Generic.KeyValuePair<float, TweenCallback>(atPosition, callback));
            if (atPosition > s.duration)
                s.duration = atPosition;
            return s;
        }
    }

    public static partial class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
                return;
            if (complete)
                t.Complete();
            t.DoKill();
        }

        public static void Complete(this Tween t)
        {
            if (t == null || !t.active || t.completed || t.loops < 0)
                return;
            t.Goto(t.FullDuration);
        }

        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static bool IsActive(this Tween t) { return t != null && t.active; }
        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing && !t.completed; }
        public static bool IsComplete(this Tween t) { return t != null && t.completed; }
        public static float Duration(this Tween t, bool includeLoops = true) { return includeLoops ? t.FullDuration : t.duration; }
        public static float Elapsed(this Tween t, bool includeLoops = true) { return includeLoops || t.duration <= 0f ? t.elapsed : t.elapsed % t.duration; }
    }

    /// <summary>The DO* shortcuts: tweens of a component's value, with the component as target.</summary>
    public static partial class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored here and in DOMove and DOAnchorPos. DOTween rounds the
        /// tweened values to whole numbers when snapping is true.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition, x => target.localPosition = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.position, x => target.position = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, x => { Color c = target.color; c.a = x; target.color = c; }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.horizontalNormalizedPosition, x => target.horizontalNormalizedPosition = snapping ? Mathf.Round(x) : x, endValue, duration).SetTarget(target);
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.verticalNormalizedPosition, x => target.verticalNormalizedPosition = snapping ? Mathf.Round(x) : x, endValue, duration).SetTarget(target);
        }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}

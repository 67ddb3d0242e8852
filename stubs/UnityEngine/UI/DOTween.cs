// Stand-in for DG.Tweening (DOTween: DOTween, Tween, Tweener, Sequence, Ease, settings), written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }
    public enum LoopType { Restart = 0, Yoyo = 1, Incremental = 2 }
    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8, W = 16 }
    public enum UpdateType { Normal = 0, Late = 1, Fixed = 2, Manual = 3 }

    /// <summary>
    /// A timed animation: waits its delay, then runs its loops over duration seconds and calls the callbacks.
    /// Ticked by DOTween's hidden component each frame (or by its Sequence).
    /// </summary>
    public abstract partial class Tween
    {
        public TweenCallback onPlay, onUpdate, onStepComplete, onComplete, onKill;
        public float timeScale = 1f;
        public object target { get; internal set; }
        public object id;
        internal float duration, delay, elapsed, delayElapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.Unset;
        internal bool autoKill = true, active = true, playing = true, started, completed, independentUpdate;
        internal Sequence parent;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal abstract void Startup();
        internal abstract void Apply(float loopPosition, int loop);

        internal void Tick(float dt)
        {
            if (!active || !playing || completed)
                return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay)
                    return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            Goto(elapsed + dt * timeScale);
        }

        /// <summary>Moves to a time within the loops (delay excluded), firing start/update/step/complete callbacks.</summary>
        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
                onPlay?.Invoke();
            }
            time = Math.Max(0f, Math.Min(time, FullDuration));
            int prevLoop = duration > 0f ? (int)(elapsed / duration) : 0;
            elapsed = time;
            bool end = time >= FullDuration;
            int loop = duration > 0f ? (int)(time / duration) : 0;
            if (end)
                loop = Math.Max(0, loops - 1);
            Apply(end ? duration : time - loop * duration, loop);
            onUpdate?.Invoke();
            if (!end && loop > prevLoop)
                onStepComplete?.Invoke();
            if (end && !completed)
            {
                completed = true;
                onStepComplete?.Invoke();
                onComplete?.Invoke();
                if (autoKill && parent == null)
                    DoKill();
            }
        }

        internal void DoKill()
        {
            if (!active)
                return;
            active = false;
            DOTween.s_Tweens.Remove(this);
            onKill?.Invoke();
        }

        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset)
                ease = DOTween.defaultEaseType;
            if (ease == Ease.Linear)
                return t;
            int family = ((int)ease - 2) / 3, kind = ((int)ease - 2) % 3;
            if (kind == 0)
                return EaseIn(family, t);
            if (kind == 1)
                return 1f - EaseIn(family, 1f - t);
            return t < 0.5f ? EaseIn(family, 2f * t) * 0.5f : 1f - EaseIn(family, 2f - 2f * t) * 0.5f;
        }

        static float EaseIn(int family, float t)
        {
            switch (family)
            {
                case 0: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case 6: return 1f - Mathf.Sqrt(Math.Max(0f, 1f - t * t));
                case 7: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * (2f * Mathf.PI / 3f));
                case 8: return t * t * (2.70158f * t - 1.70158f);
                default: return 1f - BounceOut(1f - t);
            }
        }

        static float BounceOut(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }

    public abstract partial class Tweener : Tween { }

    /// <summary>Runs child tweens and callbacks at their insert times on one timeline.</summary>
    public sealed partial class Sequence : Tween
    {
        internal readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        internal readonly List<KeyValuePair<float, TweenCallback>> callbacks = new List<KeyValuePair<float, TweenCallback>>();
        internal float lastStart;
        float lastPosition = -1f;

        internal void Add(float at, Tween t)
        {
            DOTween.s_Tweens.Remove(t);
            t.parent = this;
            items.Add(new KeyValuePair<float, Tween>(at, t));
            lastStart = at;
            duration = Math.Max(duration, at + t.delay + (t.loops < 0 ? t.duration : t.FullDuration));
        }

        internal override void Startup() { }

        internal override void Apply(float position, int loop)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                position = duration - position;
            if (position < lastPosition)
            {
                lastPosition = -1f;
                foreach (var kv in items)
                    kv.Value.completed = false;
            }
            foreach (var kv in items)
            {
                float local = position - kv.Key - kv.Value.delay;
                if (local >= 0f || kv.Value.started)
                    kv.Value.Goto(local);
            }
            foreach (var kv in callbacks)
                if (kv.Key <= position && kv.Key > lastPosition)
                    kv.Value();
            lastPosition = position;
        }
    }

    /// <summary>Global tween list and factory; a hidden GameObject ticks the list every frame.</summary>
    public static partial class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;
        internal static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenComponent s_Component;

        internal sealed class DOTweenComponent : MonoBehaviour
        {
            /// <summary>
            /// Tweens advance only in this Update. The Late, Fixed and Manual UpdateType values are
            /// never used. DOTween can also run tweens in LateUpdate, in FixedUpdate or by manual
            /// update.
            /// </summary>
            void Update()
            {
                foreach (var t in s_Tweens.ToArray())
                    t.Tick(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        internal static T Register<T>(T t) where T : Tween
        {
            if (s_Component == null)
            {
                s_Tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Component = go.AddComponent<DOTweenComponent>();
            }
            t.autoKill = defaultAutoKill;
            s_Tweens.Add(t);
            return t;
        }

        public static TweenerCore<float, float, Plugins.Options.FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(new TweenerCore<float, float, Plugins.Options.FloatOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<Vector2, Vector2, Plugins.Options.VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Register(new TweenerCore<Vector2, Vector2, Plugins.Options.VectorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Register(new TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static TweenerCore<Color, Color, Plugins.Options.ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Register(new TweenerCore<Color, Color, Plugins.Options.ColorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Sequence Sequence() { return Register(new Sequence()); }

        static int Each(object targetOrId, Action<Tween> action)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToArray())
                if (targetOrId == null || Equals(t.target, targetOrId) || Equals(t.id, targetOrId))
                {
                    action(t);
                    n++;
                }
            return n;
        }

        public static int Kill(object targetOrId, bool complete = false) { return Each(targetOrId ?? new object(), t => t.Kill(complete)); }
        public static int KillAll(bool complete = false) { return Each(null, t => t.Kill(complete)); }
        /// <summary>
        /// Each counts every matching tween, so the result also includes tweens that Complete
        /// leaves alone: ones already completed and ones with infinite loops. DOTween counts only
        /// the tweens it actually completed.
        /// </summary>
        public static int Complete(object targetOrId) { return Each(targetOrId ?? new object(), t => t.Complete()); }
        public static bool IsTweening(object targetOrId) { return Each(targetOrId ?? new object(), t => { }) > 0; }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Tweens a value from the getter's value at start to endValue, through the setter.</summary>
    public partial class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        public T2 startValue, endValue, changeValue;
        public TPlugOptions plugOptions;
        readonly Func<T2, T2, float, T2> m_Lerp;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T2, T2, float, T2> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
            m_Lerp = lerp;
        }

        internal override void Startup()
        {
            startValue = (T2)(object)getter();
        }

        internal override void Apply(float position, int loop)
        {
            float t = duration > 0f ? position / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                t = 1f - t;
            T2 from = startValue, to = endValue;
            if (loopType == LoopType.Incremental && loop > 0)
            {
                from = m_Lerp(startValue, endValue, loop);
                to = m_Lerp(startValue, endValue, loop + 1);
            }
            setter((T1)(object)m_Lerp(from, to, Evaluate(ease, t)));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public partial struct FloatOptions { public bool snapping; }
    public partial struct VectorOptions { public AxisConstraint axisConstraint; public bool snapping; }
    public partial struct ColorOptions { public bool alphaOnly; }
}

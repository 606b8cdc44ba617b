// Stands in for the DOTween tweening library: a small replacement that really tweens, frame by
// frame, in the stand-in engine's player loop (DOTween.Step is called once per frame).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// Only part of DOTween's Ease set is here; DOTween also has the Sine, Cubic, Quart, Quint,
    /// Circ and other families, plus the Out and InOut forms of Flash.
    /// </summary>
    public enum Ease
    {
        Unset,
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        InBack,
        OutBack,
        OutExpo,
        OutBounce,
        OutElastic,
        InFlash
    }

    /// <summary>
    /// Only Restart and Yoyo exist here; DOTween's LoopType also has Incremental.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo
    }

    /// <summary>
    /// Only Fast and LocalAxisAdd exist here; DOTween's RotateMode also has FastBeyond360 and
    /// WorldAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        Fast,
        LocalAxisAdd
    }

    public abstract class Tween
    {
        private const double Eps = 1e-5;

        internal object target;
        internal Sequence parent;
        internal float insertTime;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool isRelative;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;
        internal bool isActive = true;
        internal bool isPaused;
        internal bool isStarted;
        internal bool isComplete;
        internal double delayElapsed;
        internal double position;

        internal Tween()
        {
            DOTween.tweens.Add(this);
        }

        // Loops actually played: -1 = forever; a nested tween or a zero-length tween plays once.
        internal int LoopCount
        {
            get { return duration <= 0 || (loops < 0 && parent != null) ? 1 : loops; }
        }

        internal float FullDuration
        {
            get { return duration * LoopCount; }
        }

        public void Kill(bool complete = false)
        {
            if (!isActive || parent != null)
            {
                return;
            }
            if (complete)
            {
                if (!isStarted)
                {
                    isStarted = true;
                    Startup();
                }
                if (LoopCount >= 0)
                {
                    MoveTo(double.MaxValue, true);
                    if (!isActive)
                    {
                        return;
                    }
                }
                else
                {
                    Render(duration, LoopOf(position));
                    if (!isActive)
                    {
                        return;
                    }
                    MarkDead();
                    onComplete?.Invoke();
                    return;
                }
            }
            MarkDead();
        }

        public void Goto(float to, bool andPlay = false)
        {
            if (!isActive || parent != null)
            {
                return;
            }
            if (!isStarted)
            {
                isStarted = true;
                delayElapsed = delay;
                Startup();
            }
            MoveTo(to, true);
            if (isActive)
            {
                isPaused = !andPlay;
            }
        }

        /// <summary>
        /// Pause and Play are instance methods here and return Tween, whereas DOTween provides them
        /// as generic extension methods that return the tween's own type.
        /// </summary>
        public Tween Pause()
        {
            isPaused = true;
            return this;
        }

        public Tween Play()
        {
            isPaused = false;
            return this;
        }

        public bool IsPlaying()
        {
            return isActive && !isPaused && !isComplete;
        }

        internal abstract void Startup();

        // Applies the state at loopTime (0..duration) of the given loop.
        internal abstract void Render(float loopTime, int loop);

        // Sequences finish their nested tweens at the end of a loop and rewind them on Restart.
        internal virtual void EndLoop(int loop)
        {
        }

        // Called when the time jumps back to an earlier loop.
        internal virtual void ResetLoop()
        {
        }

        // Puts a nested tween back to its start values, without callbacks.
        internal virtual void Rewind()
        {
            position = 0;
            isComplete = false;
        }

        internal virtual void MarkDead()
        {
            isActive = false;
        }

        internal virtual bool HasDestroyedTarget()
        {
            return target is UnityEngine.Object o && o == null;
        }

        // Top-level advance by one frame.
        internal void Advance(float deltaTime)
        {
            double dt = deltaTime;
            if (!isStarted)
            {
                delayElapsed += dt;
                if (delayElapsed < delay - Eps)
                {
                    return;
                }
                dt = Math.Max(0, delayElapsed - delay);
                isStarted = true;
                Startup();
                if (!isActive)
                {
                    return;
                }
            }
            MoveTo(position + dt, false);
        }

        // Places the tween at time `to` (after its delay, across loops), firing its callbacks.
        internal void MoveTo(double to, bool isGoto)
        {
            int loopCount = LoopCount;
            double full = loopCount < 0 ? double.MaxValue : (double)duration * loopCount;
            to = Math.Max(0, to);
            if (to >= full - Eps)
            {
                to = full;
            }
            int oldLoop = LoopOf(position);
            int newLoop = LoopOf(to);
            position = to;
            for (int l = oldLoop; l < newLoop; l++)
            {
                EndLoop(l);
                if (!isActive)
                {
                    return;
                }
                if (!isGoto && onStepComplete != null)
                {
                    onStepComplete();
                    if (!isActive)
                    {
                        return;
                    }
                }
            }
            if (newLoop < oldLoop)
            {
                ResetLoop();
            }
            bool done = to >= full;
            Render(done ? duration : (float)Math.Max(0, to - (double)newLoop * duration), newLoop);
            if (!isActive)
            {
                return;
            }
            onUpdate?.Invoke();
            if (!isActive)
            {
                return;
            }
            if (!done)
            {
                isComplete = false;
                return;
            }
            if (isComplete)
            {
                return;
            }
            isComplete = true;
            if (parent == null)
            {
                MarkDead();
            }
            onStepComplete?.Invoke();
            if (parent != null && !isActive)
            {
                return;
            }
            onComplete?.Invoke();
        }

        private int LoopOf(double time)
        {
            if (duration <= 0)
            {
                return 0;
            }
            int loop = (int)Math.Floor((time + Eps) / duration);
            int loopCount = LoopCount;
            if (loopCount >= 0 && loop > loopCount - 1)
            {
                loop = loopCount - 1;
            }
            return Math.Max(0, loop);
        }

        // Eased time in loop, 0..1 (may leave 0..1 for Back and Elastic).
        internal float EasedTime(float loopTime, int loop)
        {
            float t = duration > 0 ? Math.Clamp(loopTime / duration, 0f, 1f) : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                t = 1f - t;
            }
            return Evaluate(ease, t);
        }

        private static float Evaluate(Ease ease, float t)
        {
            const float back = 1.70158f;
            switch (ease)
            {
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InBack:
                    return t * t * ((back + 1f) * t - back);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((back + 1f) * t + back) + 1f;
                case Ease.OutExpo:
                    return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
                case Ease.OutBounce:
                    if (t < 1f / 2.75f)
                    {
                        return 7.5625f * t * t;
                    }
                    if (t < 2f / 2.75f)
                    {
                        t -= 1.5f / 2.75f;
                        return 7.5625f * t * t + 0.75f;
                    }
                    if (t < 2.5f / 2.75f)
                    {
                        t -= 2.25f / 2.75f;
                        return 7.5625f * t * t + 0.9375f;
                    }
                    t -= 2.625f / 2.75f;
                    return 7.5625f * t * t + 0.984375f;
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f)
                    {
                        return t <= 0f ? 0f : 1f;
                    }
                    return MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
                case Ease.InFlash:
                    float u = 2f * t - 1f;
                    return 1f - u * u;
                default:
                    return t;
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float> apply;

        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            ease = Ease.OutQuad;
        }

        internal override void Startup()
        {
            startup?.Invoke();
        }

        internal override void Render(float loopTime, int loop)
        {
            apply?.Invoke(EasedTime(loopTime, loop));
        }

        internal override void Rewind()
        {
            base.Rewind();
            Render(0, 0);
        }
    }

    public class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();
        private float lastInsert;
        private float lastTime;

        internal Sequence()
        {
            ease = Ease.Linear;
        }

        /// <summary>
        /// Append and Join are the only ways to fill a sequence here; DOTween's Sequence also
        /// offers Insert, Prepend, AppendInterval, AppendCallback and similar calls.
        /// </summary>
        public Sequence Append(Tween t)
        {
            return Add(t, duration);
        }

        public Sequence Join(Tween t)
        {
            return Add(t, lastInsert);
        }

        private Sequence Add(Tween t, float at)
        {
            if (t == null || t == this || t.parent != null || !t.isActive)
            {
                return this;
            }
            DOTween.tweens.Remove(t);
            t.parent = this;
            t.insertTime = at;
            lastInsert = at;
            items.Add(t);
            duration = Math.Max(duration, at + t.delay + t.FullDuration);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Render(float loopTime, int loop)
        {
            float to = EasedTime(loopTime, loop) * duration;
            bool forward = to >= lastTime;
            lastTime = to;
            for (int k = 0; k < items.Count; k++)
            {
                Tween t = items[forward ? k : items.Count - 1 - k];
                double local = (double)to - t.insertTime - t.delay;
                if (forward)
                {
                    if (local < 0 || t.isComplete)
                    {
                        continue;
                    }
                    if (!t.isStarted)
                    {
                        t.isStarted = true;
                        t.Startup();
                        if (!isActive)
                        {
                            return;
                        }
                    }
                }
                else if (!t.isStarted || t.position <= 0)
                {
                    continue;
                }
                t.MoveTo(local, false);
                if (!isActive)
                {
                    return;
                }
            }
        }

        internal override void EndLoop(int loop)
        {
            Render(duration, loop);
            if (isActive && loopType == LoopType.Restart)
            {
                RewindItems();
            }
        }

        internal override void ResetLoop()
        {
            RewindItems();
        }

        internal override void Rewind()
        {
            base.Rewind();
            RewindItems();
        }

        private void RewindItems()
        {
            for (int k = items.Count - 1; k >= 0; k--)
            {
                if (items[k].isStarted)
                {
                    items[k].Rewind();
                }
            }
            lastTime = 0;
        }

        internal override void MarkDead()
        {
            base.MarkDead();
            foreach (Tween t in items)
            {
                t.MarkDead();
            }
        }

        internal override bool HasDestroyedTarget()
        {
            if (base.HasDestroyedTarget())
            {
                return true;
            }
            foreach (Tween t in items)
            {
                if (t.HasDestroyedTarget())
                {
                    return true;
                }
            }
            return false;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        private static readonly List<Tween> stepping = new List<Tween>();
        private static readonly Predicate<Tween> isGone = t => !t.isActive || t.parent != null;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>
        /// Only float, int, Color, Vector2 and Vector3 overloads of To exist here; DOTween's To
        /// also tweens other types, such as Vector4, Rect and string.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b) => a + b, (a, b, f) => a + (b - a) * f);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b) => a + b, (a, b, f) => (int)Math.Round(a + (b - a) * (double)f));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b) => a + b, Color.LerpUnclamped);
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b) => a + b, Vector2.LerpUnclamped);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(getter, setter, endValue, duration, (a, b) => a + b, Vector3.LerpUnclamped);
        }

        private static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, T> add, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            T end = endValue;
            Tweener tweener = new Tweener(null, duration);
            tweener.startup = () =>
            {
                start = getter();
                end = tweener.isRelative ? add(start, endValue) : endValue;
            };
            tweener.apply = f => setter(lerp(start, end, f));
            return tweener;
        }

        internal static void Step(float deltaTime)
        {
            stepping.Clear();
            stepping.AddRange(tweens);
            for (int i = 0; i < stepping.Count; i++)
            {
                Tween t = stepping[i];
                if (!t.isActive || t.parent != null)
                {
                    continue;
                }
                if (t.HasDestroyedTarget())
                {
                    t.MarkDead();
                    continue;
                }
                if (!t.isPaused)
                {
                    t.Advance(deltaTime);
                }
            }
            stepping.Clear();
            tweens.RemoveAll(isGone);
        }

        /// <summary>
        /// In this stub KillAll is internal and returns nothing, whereas DOTween's KillAll is
        /// public, takes an optional complete flag and returns the number of tweens it killed.
        /// </summary>
        internal static void KillAll()
        {
            foreach (Tween t in tweens)
            {
                t.MarkDead();
            }
            tweens.Clear();
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// DOTween's DelayedCall also takes an ignoreTimeScale argument, which is true by default;
        /// this stub has no such parameter.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            Tweener tweener = new Tweener(null, delay);
            tweener.ease = Ease.Linear;
            tweener.onComplete = callback;
            return tweener;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        // The object whose DOKill kills this tween.
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.isRelative = true;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStepComplete = action;
            return t;
        }
    }
}

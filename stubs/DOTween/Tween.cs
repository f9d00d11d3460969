// Stand-in for DOTween (tweens), written for this build: tweens stepped by EngineLoop.Updating
// with the scaled Time.deltaTime; no sequences, loops or paths.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases here, whereas DOTween's Ease has many more, such as InOutQuad and the sine
    /// and cubic curves.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad }

    public class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, delayLeft, position;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onKill;
        internal bool playing = true, backwards, started, active = true;
        private readonly Action begin;
        private readonly Action<float> apply;

        internal Tween(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.begin = begin;
            this.apply = apply;
            TweenRunner.Add(this);
        }

        internal bool IsComplete => started && !backwards && position >= duration;

        internal void Start()
        {
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
        }

        internal void Goto(float pos)
        {
            Start();
            position = Math.Clamp(pos, 0f, duration);
            apply(Evaluate(ease, duration <= 0f ? 1f : position / duration));
        }

        internal void Advance(float dt)
        {
            if (!backwards && delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f)
                {
                    return;
                }
                dt = -delayLeft;
                delayLeft = 0f;
            }
            Goto(position + (backwards ? -dt : dt));
            if (backwards ? position <= 0f : position >= duration)
            {
                playing = false;
                if (!backwards)
                {
                    Complete();
                }
            }
        }

        internal void Complete()
        {
            onComplete?.Invoke();
            Kill();
        }

        internal void Kill()
        {
            if (!active)
            {
                return;
            }
            active = false;
            playing = false;
            onKill?.Invoke();
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2f - t);
                default: return t;
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
            : base(target, duration, begin, apply)
        {
        }

        internal static Tweener Float(UnityEngine.Object target, Func<float> get, Action<float> set, float end, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = get(), t => set(from + (end - from) * t));
        }

        internal static Tweener Vector(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = get(), t => set(Lerp(from, end, t)));
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    /// <summary>Steps the live tweens once per engine frame.</summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            // Re-subscribing each time keeps the runner hooked after EngineLoop.Reset cleared the handlers.
            EngineLoop.Updating -= Step;
            EngineLoop.Updating += Step;
        }

        private static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                try
                {
                    if (!t.active)
                    {
                        continue;
                    }
                    if (t.target == null)
                    {
                        t.Kill();
                    }
                    else if (t.playing)
                    {
                        t.Advance(dt);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Called when the tween dies: killed, completed (auto-kill) or its target destroyed.</summary>
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        /// <summary>With complete, the tween first jumps to its end and calls OnComplete.</summary>
        public static void Kill(this Tween t, bool complete)
        {
            // Here complete has to be passed, whereas in DOTween it is optional and defaults to
            // false.
            if (t == null || !t.active)
            {
                return;
            }
            if (complete && !t.IsComplete)
            {
                t.Goto(t.duration);
                t.onComplete?.Invoke();
            }
            t.Kill();
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// DOTween's move shortcuts also take an optional snapping flag, which these have not.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Vector(target, () => target.position, p => target.position = p, endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.volume, v => target.volume = v, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOFade(this UnityEngine.UI.Image target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }
    }
}

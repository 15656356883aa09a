// Stand-in for the DOTween tweening library (DG.Tweening, DG.Tweening.Core), which no registry
// serves: the members the client calls. Tweens are advanced by a hidden MonoBehaviour runner on
// the engine stand-in's frame loop with Time.deltaTime, reach their end values and call their
// callbacks.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using System;
    using System.Collections.Generic;
    using DG.Tweening.Core;
    using UnityEngine;
    using UnityEngine.UI;

    public delegate void TweenCallback();

    /// <summary>
    /// This stub defines only Linear and OutQuad, and Evaluate treats any ease other than Linear as
    /// OutQuad, unlike DOTween, whose Ease enum offers many more curves; the OutQuad default set on
    /// each tween matches DOTween's own default ease.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
    }

    /// <summary>A running animation; it is advanced once per frame until it ends or is killed.</summary>
    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onUpdate;
        internal TweenCallback onComplete;
        internal bool started;
        internal bool active = true;
        internal object target;

        public bool IsPlaying()
        {
            return active;
        }

        public void Kill(bool complete = false)
        {
            if (!active)
            {
                return;
            }
            if (complete)
            {
                Finish();
            }
            active = false;
        }

        /// <summary>Advances by dt seconds; false once the tween is over.</summary>
        internal bool Advance(float dt)
        {
            if (!active)
            {
                return false;
            }
            elapsed += dt;
            if (elapsed >= duration)
            {
                Finish();
                return false;
            }
            if (!Set(Evaluate(elapsed / duration)))
            {
                return false;
            }
            if (onUpdate != null)
            {
                onUpdate();
            }
            return true;
        }

        private void Finish()
        {
            active = false;
            if (!Set(1f))
            {
                return;
            }
            if (onUpdate != null)
            {
                onUpdate();
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }

        /// <summary>Reads the start value on first use, then sets the value at progress t.</summary>
        private bool Set(float t)
        {
            try
            {
                if (!started)
                {
                    started = true;
                    Startup();
                }
                Apply(t);
                return true;
            }
            catch (Exception e)
            {
                // As DOTween's safe mode: a tween whose target is gone is killed, with a warning.
                Debug.LogWarning("DOTween: tween killed, its target could not be reached: " + e.Message);
                active = false;
                return false;
            }
        }

        private float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                default:
                    return -t * (t - 2f);
            }
        }

        /// <summary>Reads the start value from the target.</summary>
        internal abstract void Startup();

        /// <summary>Sets the target to the value at eased progress t (0..1).</summary>
        internal abstract void Apply(float t);
    }

    public abstract class Tweener : Tween
    {
    }

    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> m_getter;
        private readonly DOSetter<T> m_setter;
        private readonly T m_endValue;
        private readonly Func<T, T, float, T> m_lerp;
        private T m_startValue;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            m_getter = getter;
            m_setter = setter;
            m_endValue = endValue;
            m_lerp = lerp;
            this.duration = duration;
        }

        internal override void Startup()
        {
            m_startValue = m_getter();
        }

        internal override void Apply(float t)
        {
            m_setter(t >= 1f ? m_endValue : m_lerp(m_startValue, m_endValue, t));
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> s_tweens = new List<Tween>();
        private static DOTweenRunner s_runner;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new ValueTweener<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        }

        /// <summary>Stops the tweens of one target; complete sets each at its end value first.</summary>
        public static int Kill(object target, bool complete = false)
        {
            int count = 0;
            foreach (var tween in s_tweens.ToArray())
            {
                if (tween.active && tween.target == target)
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        /// <summary>Stops every tween; complete sets each at its end value first and calls its callbacks.</summary>
        public static int KillAll(bool complete = false)
        {
            var tweens = s_tweens.ToArray();
            s_tweens.Clear();
            int count = 0;
            foreach (var tween in tweens)
            {
                if (tween.active)
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (s_runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_runner = go.AddComponent<DOTweenRunner>();
            }
            s_tweens.Add(tween);
            return tween;
        }

        internal static void Update(float dt)
        {
            // Tweens added by a callback during this pass start on the next frame.
            foreach (var tween in s_tweens.ToArray())
            {
                tween.Advance(dt);
            }
            s_tweens.RemoveAll(t => !t.active);
        }
    }

    /// <summary>The hidden object whose Update drives all tweens.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Stops the tweens that the shortcuts started on this component.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.x, v => { var s = target.localScale; s.x = v; target.localScale = s; }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(() => target.localScale.y, v => { var s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.localPosition.x, v =>
            {
                var p = target.localPosition;
                p.x = snapping ? Mathf.Round(v) : v;
                target.localPosition = p;
            }, endValue, duration).SetTarget(target);
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            return DOTween.To(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, v => target.alpha = v, endValue, duration).SetTarget(target);
        }

        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => target.value, v => target.value = snapping ? Mathf.Round(v) : v, endValue, duration).SetTarget(target);
        }
    }
}

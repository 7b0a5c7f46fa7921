// Stand-in for DOTween (DG.Tweening): the tweens, settings, callbacks and shortcuts the game uses (plug-in not available).
// Tweens really move their values over the game clock, driven by a hidden runner object created on demand.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Each tween joins one static list when it is created, and a hidden DontDestroyOnLoad runner
    /// object, made for the first tween, steps the tweens every frame by scaled or unscaled delta
    /// time. A step waits out the delay, then reads the start value once (unless one was given),
    /// applies the eased fraction of elapsed over duration through the setter, and at the end
    /// completes and, with autoKill, removes itself. A tween whose Unity target has been destroyed
    /// is killed without completing, and destroying the runner drops every tween.
    /// </summary>
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // The eases the game names; Unset means the default, OutQuad.
    public enum Ease { Unset, Linear, OutSine, OutQuad, InCubic, OutCubic, InOutCubic, OutQuart, OutBack }

    public enum UpdateType { Normal, Late }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal UpdateType updateType;
        internal bool independent, autoKill = true, started, complete, killed;
        internal TweenCallback onUpdate, onComplete, onKill;

        // Reads the start value (at the first step after the delay).
        internal abstract void Startup();
        // Applies the value at eased position t (0..1, may overshoot).
        internal abstract void Apply(float t);

        internal float Eased(float t)
        {
            if (curve != null)
            {
                return curve.Evaluate(t);
            }
            float s = 1.70158f, u = 1f - t;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - u * u * u;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * u * u * u;
                case Ease.OutQuart: return 1f - u * u * u * u;
                case Ease.OutBack: return 1f + (s + 1f) * -u * u * u + s * u * u;
                default: return 1f - u * u;
            }
        }

        // Advances by dt seconds; a finished tween completes (and is killed when autoKill).
        internal void Step(float dt)
        {
            if (killed || complete)
            {
                return;
            }
            if (target is UnityEngine.Object && (UnityEngine.Object)target == null)
            {
                DoKill(false);
                return;
            }
            if (elapsed == 0f && delay > 0f)
            {
                delay -= dt;
                if (delay > 0f)
                {
                    return;
                }
                dt = -delay;
                delay = 0f;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed = Mathf.Min(elapsed + dt, duration);
            Apply(Eased(duration > 0f ? elapsed / duration : 1f));
            Call(onUpdate);
            if (elapsed >= duration)
            {
                Finish();
            }
        }

        void Finish()
        {
            complete = true;
            Call(onComplete);
            if (autoKill)
            {
                DoKill(false);
            }
        }

        static void Call(TweenCallback cb)
        {
            if (cb == null)
            {
                return;
            }
            try { cb(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public bool IsPlaying()
        {
            return !killed && !complete;
        }

        // Jumps to the end (calling OnComplete) unless already there.
        public void Complete()
        {
            if (killed || complete)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            elapsed = duration;
            Apply(Eased(1f));
            Finish();
        }

        internal void DoKill(bool complete)
        {
            if (killed)
            {
                return;
            }
            if (complete)
            {
                Complete();
                if (killed)
                {
                    return;
                }
            }
            killed = true;
            DOTween.s_tweens.Remove(this);
            Call(onKill);
        }

        // Yield it in a coroutine to wait until the tween is complete or killed.
        public CustomYieldInstruction WaitForCompletion()
        {
            return new WaitUntil(() => killed || complete);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public static class TweenExtensions
    {
        // Stops the tween (completing it first if asked); a null tween is ignored.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null)
            {
                t.DoKill(complete);
            }
        }
    }

    sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> m_getter;
        readonly DOSetter<T> m_setter;
        readonly Func<T, T, float, T> m_lerp;
        readonly T m_end;
        T m_start;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float dur, Func<T, T, float, T> lerp)
        {
            m_getter = getter;
            m_setter = setter;
            m_end = end;
            m_lerp = lerp;
            duration = dur;
        }

        internal ValueTweener<T> From(T start)
        {
            m_start = start;
            started = true;
            return this;
        }

        internal override void Startup()
        {
            m_start = m_getter();
        }

        internal override void Apply(float t)
        {
            m_setter(m_lerp(m_start, m_end, t));
        }
    }

    // Random offsets around the start position that shrink to nothing; ends exactly at the start.
    sealed class ShakeTweener : Tweener
    {
        static readonly System.Random s_random = new System.Random(1);
        readonly Transform m_trans;
        readonly Vector3 m_strength;
        readonly int m_vibrato;
        Vector3 m_start, m_offset;
        int m_step = -1;

        internal ShakeTweener(Transform trans, float dur, Vector3 strength, int vibrato)
        {
            m_trans = trans;
            m_strength = strength;
            m_vibrato = Math.Max(1, vibrato);
            duration = dur;
            ease = Ease.Linear;
        }

        internal override void Startup()
        {
            m_start = m_trans.localPosition;
        }

        internal override void Apply(float t)
        {
            int step = Mathf.FloorToInt(t * m_vibrato * Mathf.Max(duration, 0.01f));
            if (step != m_step)
            {
                m_step = step;
                m_offset = new Vector3(m_strength.x * R(), m_strength.y * R(), m_strength.z * R());
            }
            m_trans.localPosition = t >= 1f ? m_start : m_start + m_offset * (1f - t);
        }

        static float R()
        {
            return (float)(s_random.NextDouble() * 2.0 - 1.0);
        }
    }

    // Drives the tweens: Normal ones in Update, Late ones in LateUpdate (game time, or real time when independent).
    sealed class DOTweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.StepAll(UpdateType.Normal);
        }

        void LateUpdate()
        {
            DOTween.StepAll(UpdateType.Late);
        }

        void OnDestroy()
        {
            DOTween.s_tweens.Clear();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_tweens = new List<Tween>();
        static DOTweenRunner s_runner;

        internal static T Add<T>(T t, object target) where T : Tween
        {
            if (s_runner == null)
            {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_runner = go.AddComponent<DOTweenRunner>();
            }
            t.target = target;
            s_tweens.Add(t);
            return t;
        }

        internal static void StepAll(UpdateType type)
        {
            foreach (Tween t in s_tweens.ToArray())
            {
                if (t.updateType == type)
                {
                    t.Step(t.independent ? Time.unscaledDeltaTime : Time.deltaTime);
                }
            }
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in s_tweens.ToArray())
            {
                if (ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }

        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        internal static Color Lerp(Color a, Color b, float t) { return a + (b - a) * t; }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(getter, setter, endValue, duration, Lerp), null);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new ValueTweener<Color>(getter, setter, endValue, duration, Lerp), null);
        }

        // A tween of a plain value from startValue to endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new ValueTweener<float>(null, setter, endValue, duration, Lerp).From(startValue), null);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease == Ease.Unset ? Ease.OutQuad : ease;
            t.curve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            t.curve = curve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.independent = isIndependentUpdate;
            return t;
        }

        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.updateType = updateType;
            t.independent = isIndependentUpdate;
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

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }

        // Tweens play on creation (nothing pauses them here).
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener V3(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration)
        {
            return DOTween.Add(new ValueTweener<Vector3>(getter, setter, end, duration, DOTween.Lerp), target);
        }

        static Tweener Rot(Transform target, Func<Quaternion> end, float duration)
        {
            return DOTween.Add(new ValueTweener<Quaternion>(() => target.rotation, q => target.rotation = q, Quaternion.identity, duration,
                (from, unused, t) => Slerp(from, end(), t)), target);
        }

        // Shortest-path rotation blend (unclamped t allowed).
        static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float d = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (d < 0f)
            {
                d = -d;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            float wa = 1f - t, wb = t;
            if (d < 0.9995f)
            {
                float th = (float)Math.Acos(d), sn = (float)Math.Sin(th);
                wa = (float)Math.Sin(wa * th) / sn;
                wb = (float)Math.Sin(wb * th) / sn;
            }
            Quaternion q = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m > 0f ? new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m) : b;
        }

        /// <summary>
        /// snapping is ignored in this stub, here and in DOMoveY and DOLocalMove, while DOTween
        /// rounds the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(new ValueTweener<float>(() => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = y;
                target.position = p;
            }, endValue, duration, DOTween.Lerp), target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<float>(() => target.localScale.x, x =>
            {
                Vector3 s = target.localScale;
                s.x = x;
                target.localScale = s;
            }, endValue, duration, DOTween.Lerp), target);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return Rot(target, () => Quaternion.Euler(endValue), duration);
        }

        // Turns the forward axis toward a world point (the end rotation is taken when the tween starts).
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            Quaternion end = Quaternion.identity;
            bool got = false;
            return Rot(target, () =>
            {
                if (!got)
                {
                    got = true;
                    Vector3 dir = towards - target.position;
                    end = dir.sqrMagnitude > 0f ? Quaternion.LookRotation(dir) : target.rotation;
                }
                return end;
            }, duration);
        }

        /// <summary>
        /// randomness and snapping are ignored in this stub, while DOTween uses randomness to vary
        /// the shake direction and snapping to round the positions.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false)
        {
            return DOTween.Add(new ShakeTweener(target, duration, strength, vibrato), target);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false)
        {
            return DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping);
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<Color>(() => target.color, c => target.color = c, endValue, duration, DOTween.Lerp), target);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return DOTween.Add(new ValueTweener<float>(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, DOTween.Lerp), target);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return DOTween.Add(new ValueTweener<float>(() => target.GetFloat(property), f => target.SetFloat(property, f), endValue, duration, DOTween.Lerp), target);
        }

        // Kills the tweens started on this target (completing them first if asked); returns how many.
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }
    }
}

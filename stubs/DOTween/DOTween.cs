// Stand-in for the DOTween asset (namespace DG.Tweening): DOTween.To and the shortcut tweens the
// project calls (fades, colours, moves, rotations, sizes), with SetDelay and OnComplete. A tween
// runs on the engine's frame loop: from the frame after it is made, each frame advances it by
// Time.deltaTime (after its delay), interpolating linearly from the value it found when it began;
// at the end it sets the end value exactly and calls OnComplete. A tween whose target is destroyed
// stops. Unity is not on this machine.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public abstract class Tween
    {
        static readonly List<Tween> s_Live = new List<Tween>();
        static readonly List<Tween> s_New = new List<Tween>();
        static bool s_Hooked;

        internal float delay;
        internal TweenCallback onComplete;
        readonly float m_Duration;
        readonly Object m_Target;
        readonly bool m_HasTarget;
        float m_Elapsed;
        readonly Func<Action<float>> m_Begin;
        Action<float> m_Apply;

        /// <param name="begin">Reads the start value when the tween begins; returns how to set the value at a fraction 0..1.</param>
        private protected Tween(Object target, float duration, Func<Action<float>> begin)
        {
            m_Target = target;
            m_HasTarget = !(target is null);
            m_Duration = duration;
            m_Begin = begin;
            if (!s_Hooked) { s_Hooked = true; EngineLoop.AfterFrame += Step; }
            s_New.Add(this);
        }
        static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in s_Live.ToArray())
                if (t.Advance(dt)) s_Live.Remove(t);
            s_Live.AddRange(s_New);
            s_New.Clear();
        }

        /// <summary>Advances by dt; true when finished (or its target is gone).</summary>
        bool Advance(float dt)
        {
            if (m_HasTarget && m_Target == null) return true;
            m_Elapsed += dt;
            if (m_Elapsed < delay) return false;
            try
            {
                if (m_Apply == null) m_Apply = m_Begin();
                float f = m_Duration <= 0f ? 1f : Mathf.Clamp01((m_Elapsed - delay) / m_Duration);
                m_Apply(f);
                if (f < 1f) return false;
                onComplete?.Invoke();
            }
            catch (Exception e) { Debug.LogException(e); }
            return true;
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener(Object target, float duration, Func<Action<float>> begin) : base(target, duration, begin) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new Tweener(null, duration, () => { float a = getter(); return f => setter(f >= 1f ? endValue : Mathf.LerpUnclamped(a, endValue, f)); });
        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new Tweener(null, duration, () => { Vector3 a = getter(); return f => setter(f >= 1f ? endValue : Vector3.LerpUnclamped(a, endValue, f)); });
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new Tweener(target, duration, () => { float a = target.alpha; return f => target.alpha = f >= 1f ? endValue : Mathf.LerpUnclamped(a, endValue, f); });

        /// <summary>Fades a UI graphic's alpha (an Image, a Text, a TextMeshPro text).</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                float a = target.color.a;
                return f => { Color c = target.color; c.a = f >= 1f ? endValue : Mathf.LerpUnclamped(a, endValue, f); target.color = c; };
            });

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            new Tweener(target, duration, () => { Color a = target.color; return f => target.color = f >= 1f ? endValue : Color.LerpUnclamped(a, endValue, f); });

        /// <summary>Turns the transform (world rotation) to the Euler angles the shortest way.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                Quaternion a = target.rotation, b = Quaternion.Euler(endValue);
                return f => target.rotation = f >= 1f ? b : Quaternion.Slerp(a, b, f);
            });

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () => { Vector3 a = target.localPosition; return f => target.localPosition = f >= 1f ? endValue : Vector3.LerpUnclamped(a, endValue, f); });

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            new Tweener(target, duration, () => { Vector2 a = target.sizeDelta; return f => target.sizeDelta = f >= 1f ? endValue : Vector2.Lerp(a, endValue, f); });
    }
}

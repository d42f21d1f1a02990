// Replacement for HOTween (Holoville.HOTween), the outside tween library the game calls, which no
// registry serves: To/Kill/IsTweening and TweenParms with Prop, Ease and Delay. Tweens advance frame by
// frame in the Update of a hidden runner object, as the library's own does, and land on the target.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// Tweens made by To are kept in one static list and stepped every frame by a hidden runner
    /// object, which To creates on its first call and keeps across scene loads. Each step first
    /// waits out the tween's delay, then reads the start values on its first active frame. It then
    /// writes the eased mix of start and end to the target's property or field, and drops the tween
    /// once it lands or once its Unity object has been destroyed.
    /// </summary>
    public enum EaseType { Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInStrong, EaseOutStrong, EaseInOutStrong, EaseInBack, EaseOutBack, EaseInOutBack, EaseInBounce, EaseOutBounce, EaseInOutBounce, AnimationCurve }

    public class TweenParms
    {
        internal readonly List<(string name, object value)> props = new List<(string, object)>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float delay;
        public TweenParms Prop(string propertyName, object endValue) { props.Add((propertyName, endValue)); return this; }
        public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
        public TweenParms Delay(float seconds) { delay = seconds; return this; }
    }

    public class Tweener
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal EaseType ease;
        internal List<(string name, object end)> props;
        internal readonly Dictionary<string, object> starts = new Dictionary<string, object>();
        internal bool started;
        public bool isComplete { get; internal set; }
    }

    public static class HOTween
    {
        static readonly List<Tweener> tweens = new List<Tweener>();
        static Runner runner;

        class Runner : MonoBehaviour
        {
            void Update() => Advance(Time.deltaTime);
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            if (runner == null)
            {
                tweens.Clear();
                var go = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
            var t = new Tweener { target = target, duration = duration, delay = parms.delay, ease = parms.ease, props = parms.props.ToList() };
            tweens.Add(t);
            return t;
        }
        public static int Kill() { int n = tweens.Count; tweens.Clear(); return n; }
        public static int Kill(object target) => tweens.RemoveAll(t => t.target == target);
        public static bool IsTweening(object target) => tweens.Any(t => t.target == target && !t.isComplete);

        static void Advance(float dt)
        {
            foreach (var t in tweens.ToList())
            {
                if (t.target is UnityEngine.Object o && o == null) { tweens.Remove(t); continue; }
                t.elapsed += dt;
                if (t.elapsed < t.delay) continue;
                if (!t.started) { t.started = true; foreach (var p in t.props) t.starts[p.name] = Get(t.target, p.name); }
                float f = t.duration <= 0 ? 1f : Mathf.Clamp01((t.elapsed - t.delay) / t.duration);
                float e = f >= 1f ? 1f : Ease(t.ease, f);
                foreach (var p in t.props) Set(t.target, p.name, Interpolate(t.starts[p.name], p.end, e));
                if (f >= 1f) { t.isComplete = true; tweens.Remove(t); }
            }
        }

        static object Get(object target, string name)
        {
            if (target is Transform tr && name == "rotation") return tr.eulerAngles;
            if (target is Transform tl && name == "localRotation") return tl.localEulerAngles;
            var pi = target.GetType().GetProperty(name);
            if (pi != null) return pi.GetValue(target);
            return target.GetType().GetField(name)?.GetValue(target);
        }
        static void Set(object target, string name, object value)
        {
            if (target is Transform tr && name == "rotation") { tr.eulerAngles = (Vector3)value; return; }
            if (target is Transform tl && name == "localRotation") { tl.localEulerAngles = (Vector3)value; return; }
            var pi = target.GetType().GetProperty(name);
            if (pi != null) { pi.SetValue(target, value); return; }
            target.GetType().GetField(name)?.SetValue(target, value);
        }
        static object Interpolate(object a, object b, float e)
        {
            switch (b)
            {
                case Vector3 vb: return Vector3.LerpUnclamped((Vector3)a, vb, e);
                case Vector2 v2: var va = (Vector2)a; return va + (v2 - va) * e;
                case float fb: return (float)a + (fb - (float)a) * e;
                case Color cb: var ca = (Color)a; return new Color(ca.r + (cb.r - ca.r) * e, ca.g + (cb.g - ca.g) * e, ca.b + (cb.b - ca.b) * e, ca.a + (cb.a - ca.a) * e);
                case Quaternion qb: return Quaternion.Slerp((Quaternion)a, qb, e);
                default: return e >= 1f ? b : a;
            }
        }

        static float Ease(EaseType type, float t)
        {
            const float s = 1.70158f;
            switch (type)
            {
                // EaseType.AnimationCurve moves linearly in this stub, because TweenParms here has
                // no way to take a curve; the library itself eases such a tween by the curve
                // passed to TweenParms.Ease.
                case EaseType.Linear: case EaseType.AnimationCurve: return t;
                case EaseType.EaseInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
                case EaseType.EaseOutSine: return Mathf.Sin(t * Mathf.PI / 2);
                case EaseType.EaseInOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1) / 2;
                case EaseType.EaseInQuad: return t * t;
                case EaseType.EaseOutQuad: return t * (2 - t);
                case EaseType.EaseInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case EaseType.EaseInStrong: return t * t * t * t * t;
                case EaseType.EaseOutStrong: { float u = t - 1; return u * u * u * u * u + 1; }
                case EaseType.EaseInOutStrong: return t < 0.5f ? 16 * t * t * t * t * t : 1 + 16 * (float)Math.Pow(t - 1, 5);
                case EaseType.EaseInBack: return t * t * ((s + 1) * t - s);
                case EaseType.EaseOutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
                case EaseType.EaseInOutBack: return t < 0.5f ? Ease(EaseType.EaseInBack, t * 2) / 2 : 0.5f + Ease(EaseType.EaseOutBack, t * 2 - 1) / 2;
                case EaseType.EaseOutBounce: return Bounce(t);
                case EaseType.EaseInBounce: return 1 - Bounce(1 - t);
                case EaseType.EaseInOutBounce: return t < 0.5f ? (1 - Bounce(1 - 2 * t)) / 2 : (1 + Bounce(2 * t - 1)) / 2;
                default: return t;
            }
        }
        static float Bounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }
}

namespace Holoville.HOTween.Core
{
    /// <summary>The library's core namespace, imported by the game; nothing in it is called.</summary>
    internal static class CoreNamespace { }
}

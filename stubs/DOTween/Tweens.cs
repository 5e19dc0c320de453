// Small replacement for the DOTween plug-in (DG.Tweening): how each kind of value is tweened (interpolation, relative end, distance for speed-based tweens).
using System;
using System.Text;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    internal static class Tweens
    {
        private static readonly System.Random scrambleRandom = new System.Random();

        internal static TweenerCore<float> FloatTween(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var t = new TweenerCore<float>(target, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
            t.add = (a, b) => a + b;
            t.distance = (a, b) => Math.Abs(b - a);
            return t;
        }

        internal static TweenerCore<Vector3> VectorTween(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            var t = new TweenerCore<Vector3>(target, getter, setter, endValue, duration, (a, b, f) => a + (b - a) * f);
            t.add = (a, b) => a + b;
            t.distance = (a, b) => (b - a).magnitude;
            return t;
        }

        /// <summary>A rotation tweened through its Euler angles. Fast mode takes each angle's short way as DOTween does: an end above 360
        /// is taken modulo 360, then a turn beyond 180 degrees goes the other way round; a negative end is not wrapped (-2295 from 0 turns -1935).
        /// FastBeyond360 turns straight to the end angles, full turns included (-2295 from 0 turns -2295).</summary>
        internal static TweenerCore<Vector3> RotationTween(object target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            TweenerCore<Vector3> t = null;
            t = VectorTween(target, () => getter().eulerAngles, v => setter(Quaternion.Euler(v)), endValue, duration);
            t.endFrom = start => t.isRelative
                ? start + endValue
                : mode == RotateMode.FastBeyond360 ? endValue
                : start + new Vector3(FastTurn(start.x, endValue.x), FastTurn(start.y, endValue.y), FastTurn(start.z, endValue.z));
            return t;
        }

        private static float FastTurn(float start, float end)
        {
            if (end > 360f) end %= 360f;
            float degrees = end - start;
            float size = Math.Abs(degrees);
            if (size > 180f) degrees = degrees > 0 ? -(360f - size) : 360f - size;
            return degrees;
        }

        internal static TweenerCore<Quaternion> QuaternionTween(object target, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Quaternion endValue, float duration)
        {
            return new TweenerCore<Quaternion>(target, getter, setter, endValue, duration, Quaternion.Slerp);
        }

        internal static TweenerCore<Color> ColorTween(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(target, getter, setter, endValue, duration,
                (a, b, f) => new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f));
        }

        /// <summary>Text that turns into the end text from the left; the rest keeps the start text's characters, or random ones when scrambled.</summary>
        internal static TweenerCore<string> TextTween(object target, DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration, ScrambleMode scrambleMode)
        {
            return new TweenerCore<string>(target, getter, setter, endValue ?? "", duration, (a, b, f) =>
            {
                int shown = Math.Min(b.Length, (int)Math.Round(b.Length * f));
                var sb = new StringBuilder(b, 0, shown, b.Length);
                if (scrambleMode == ScrambleMode.Numerals)
                {
                    for (int i = shown; i < b.Length; i++) sb.Append((char)('0' + scrambleRandom.Next(10)));
                }
                else if (a.Length > shown)
                {
                    sb.Append(a, shown, a.Length - shown);
                }
                return sb.ToString();
            });
        }
    }
}

// Small replacement for the DOTween plug-in (DG.Tweening.ShortcutExtensions): the DO… shortcuts on transforms, and DOKill.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.VectorTween(target, () => target.position, v => target.position = v, endValue, duration);
        }

        /// <summary>Moves only the local Y.</summary>
        public static TweenerCore<float> DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Tweens.FloatTween(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweens.VectorTween(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static TweenerCore<Vector3> DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static TweenerCore<Vector3> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            return Tweens.RotationTween(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);
        }

        public static TweenerCore<Vector3> DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            // No mode argument, so this always uses Fast mode; DOTween's DOLocalRotate also
            // accepts a mode, with Fast as its default.
            return Tweens.RotationTween(target, () => target.localRotation, q => target.localRotation = q, endValue, duration);
        }

        public static TweenerCore<Quaternion> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            return Tweens.QuaternionTween(target, () => target.rotation, q => target.rotation = q, endValue, duration);
        }

        /// <summary>Kills the running tweens made on this component; returns how many.</summary>
        public static int DOKill(this Component target)
        {
            // No complete argument, so killed tweens stop where they are and skip OnComplete,
            // which is what DOTween's DOKill does by default.
            return DOTween.KillByTarget(target);
        }
    }
}

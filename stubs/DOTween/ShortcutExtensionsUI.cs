// Small replacement for the DOTween plug-in (DG.Tweening, UI module): the DO… shortcuts on UI graphics, images and texts.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        /// <summary>Tweens the alpha of the graphic's colour (Image, Text).</summary>
        public static TweenerCore<float> DOFade(this Graphic target, float endValue, float duration)
        {
            return Tweens.FloatTween(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration);
        }

        public static TweenerCore<Color> DOColor(this Graphic target, Color endValue, float duration)
        {
            return Tweens.ColorTween(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static TweenerCore<float> DOFillAmount(this Image target, float endValue, float duration)
        {
            return Tweens.FloatTween(target, () => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration);
        }

        /// <summary>Types the end text in over the duration. Rich-text tags are not treated apart (the game's texts have none).</summary>
        public static TweenerCore<string> DOText(this Text target, string endValue, float duration, bool richTextEnabled, ScrambleMode scrambleMode)
        {
            return Tweens.TextTween(target, () => target.text, s => target.text = s, endValue, duration, scrambleMode);
        }
    }
}

using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Fades the scroll hint arrows in or out from a scroll view's normalized position.
/// </summary>
public class ArrowVisibility : MonoBehaviour
{
    public Image ArrowLeft;
    public Image ArrowRight;

    public void OnScroll(Vector2 scrollingPosition)
    {
        // An arrow shows only while there is more to scroll its way, so at the start (0) or the
        // end (1), and past them, the arrow pointing over the edge fades out.
        SwitchArrowVisibility(ArrowLeft, scrollingPosition.x > 0);
        SwitchArrowVisibility(ArrowRight, scrollingPosition.x < 1);
    }

    private void SwitchArrowVisibility(Image arrow, Boolean isVisible)
    {
        // Kills any running fade first so rapid scroll events do not stack opposing tweens.
        arrow.DOKill();
        if (arrow.color.a > 0 && !isVisible)
        {
            // Speed based: 6 alpha units per second, so a full fade takes about 0.17 s.
            arrow.DOFade(0, 6).SetSpeedBased();
        } else if (arrow.color.a < 1 && isVisible)
        {
            arrow.DOFade(1, 6).SetSpeedBased();
        }
    }
}

/*
 * Replaces the DOTweenAnimation's target text with the localized loading message when the object
 * wakes.
 */
using DG.Tweening;
using UnityEngine;

public class LoadingLocalizationHelper : MonoBehaviour
{
    void Awake()
    {
        this.GetComponent<DOTweenAnimation>().endValueString = I2.Loc.LocalizationManager.GetTranslation("loading_please_wait");
    }
}

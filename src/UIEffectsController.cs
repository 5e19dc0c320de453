using System;
using UnityEngine;

/// <summary>
/// Sits on an avatar image and shows the UI effect the avatar definition names (Avatar.Effect),
/// e.g. fire around the portrait. An empty or unknown name shows no effect.
/// </summary>
public class UIEffectsController : MonoBehaviour
{
    /// <summary>
    /// Effect object shown for UIEffectType.eFire, a child of the avatar image.
    /// </summary>
    public GameObject FireEffect;

    public void SetUIEffectByString(string effect)
    {
        UIEffectType? effectType = null;
        if (!string.IsNullOrEmpty(effect))
        {
            // The server may name the effect with or without the enum's "e" prefix ("fire" or
            // "eFire").
            foreach (UIEffectType type in Enum.GetValues(typeof(UIEffectType)))
            {
                string name = type.ToString();
                if (string.Equals(effect, name, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(effect, name.Substring(1), StringComparison.OrdinalIgnoreCase))
                {
                    effectType = type;
                }
            }
        }

        if (FireEffect != null)
            FireEffect.SetActive(effectType == UIEffectType.eFire);
    }
}

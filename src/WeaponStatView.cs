using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One comparison stat bar of the armoury detail view. All bars are measured against
/// StatMaximumValue: the pale bar shows how far the shown item can be upgraded, the main bar the
/// shown item's value, and the coloured part the gain (green) or loss (red) against the item that
/// is equipped now.
/// </summary>
public class WeaponStatView : MonoBehaviour
{
    public Image BarUpgradeMax;
    public Image BarValue;
    public Image BarIncrease;
    public Image BarDecrease;
    public Text TextValue;

    /// <summary>
    /// Full length of the bar, set per stat by DetailedArmouryItemView.InitMaxStats.
    /// </summary>
    [HideInInspector]
    public int StatMaximumValue;

    public void DisplayStatValue(int equippedValue, int displayedValue, int itemMaxValue)
    {
        BarUpgradeMax.fillAmount = GetFraction(itemMaxValue);

        // The main bar ends at the smaller of the two values; the coloured bar lies under it and
        // reaches the larger one, so only the difference shows in colour.
        BarValue.fillAmount = GetFraction(Mathf.Min(equippedValue, displayedValue));
        BarIncrease.fillAmount = displayedValue > equippedValue ? GetFraction(displayedValue) : 0f;
        BarDecrease.fillAmount = displayedValue < equippedValue ? GetFraction(equippedValue) : 0f;

        string difference = "";
        if (displayedValue > equippedValue)
            difference = " <color=\"green\">+" + (displayedValue - equippedValue) + "</color>";
        else if (displayedValue < equippedValue)
            difference = " <color=\"red\">-" + (equippedValue - displayedValue) + "</color>";
        TextValue.text = displayedValue + difference;
    }

    private float GetFraction(int value)
    {
        if (StatMaximumValue <= 0)
            return 0f;
        return Mathf.Clamp01((float)value / StatMaximumValue);
    }
}

/*
 * Renders one weapon row in a profile weapon list and forwards clicks on it to whatever handler
 * was assigned to OnSelect.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UserProfileWeaponEntry : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Defaults to an empty action, so a click before a handler is assigned does nothing.
    /// </summary>
    public Action OnSelect = () => { };

    public Text Description;

    public void DisplayWeaponDescription(UserWeapon weapon)
    {
        var weaponData = SmartFoxConnection.ServerData.Weapons[weapon.WeaponId];
        Description.text =
            LocalizationManager.GetTranslation("Items/Weapons/" + weaponData.Name) +
            " <size=9><color=\"#888888ff\">" +
            LocalizationManager.GetTranslation("Profile/stat_kills") + ": " +
            weapon.Kills +
            (weapon.Active ? " " + LocalizationManager.GetTranslation("Equipment/active") : "") +
            "</color></size>";
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnSelect();
    }
}

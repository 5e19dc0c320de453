/*
 * Shows the weapons and helmet of the player in Owner. It has an equipped-weapon view with a 3D
 * preview and stats, plus a list of all weapons whose rows open that view for the chosen weapon.
 * Everything is drawn in OnEnable, so Owner must be assigned before the object is enabled. Weapon
 * and helmet details come from the server item tables, keyed by ids stored on the owner. Preview
 * models are loaded from Resources by prefab name.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UserProfileWeaponsController : MonoBehaviour
{

    public GameObject PreviewContainer;
    public GameObject EquippedWeaponGroup;
    public GameObject WeaponsListGroup;
    public Button ButtonWeaponsList;
    public Text WeaponsCountDisplay;

    public Text Name;
    public Text Active;
    public Text Stats;

    public UserProfileWeaponStatsDisplay WeaponStats;
    public UserProfileHelmetStatsDisplay HelmetStats;

    public ScrollRect WeaponsScrollView;
    public GameObject UserWeaponEntryPrefab;

    /// <summary>
    /// Assigned by the profile panel when server data arrives.
    /// </summary>
    public UserData Owner;

    void OnEnable()
    {
        // The button label and the count text use the same template, with %1 replaced by the
        // owner's weapon count.
        ButtonWeaponsList.GetComponentInChildren<Text>().text = LocalizationManager.GetTranslation("Profile/rifles_count").Replace("%1", Owner.Weapons.Count.ToString());
        WeaponsCountDisplay.text = LocalizationManager.GetTranslation("Profile/rifles_count").Replace("%1", Owner.Weapons.Count.ToString());

        DisplayWeaponsList();
        DisplayEquippedWeaponInfo();
        DisplayEquippedHelmetInfo();
    }

    public void DisplayEquippedWeaponInfo()
    {
        DisplayWeaponInfo(Owner.ActiveWeapon);
    }

    public void DisplayEquippedHelmetInfo()
    {
        HelmetStats.Display(Owner.EquippedHelmetId, Owner.EquippedHelmetHitsTaken, Owner.EquippedHelmetLevel);
    }

    private void DisplayWeaponsList()
    {
        // Destroy takes effect only at the end of the frame, so childCount does not shrink during
        // this loop and every old row is removed.
        for (int i = 0; i < WeaponsScrollView.content.childCount; i++)
        {
            Destroy(WeaponsScrollView.content.GetChild(i).gameObject);
        }

        for (int i = 0; i < Owner.Weapons.Count; ++i)
        {
            var weapon = Owner.Weapons[i];
            var newWeaponEntry = Instantiate(UserWeaponEntryPrefab, WeaponsScrollView.content);
            // weapon is declared inside the loop body, so each row's handler keeps its own weapon.
            // Selecting a row shows that weapon and swaps from the list to the detail view.
            newWeaponEntry.GetComponent<UserProfileWeaponEntry>().OnSelect = () =>
            {
                DisplayWeaponInfo(weapon);
                WeaponsListGroup.SetActive(false);
                EquippedWeaponGroup.SetActive(true);
            };
            newWeaponEntry.GetComponent<UserProfileWeaponEntry>().DisplayWeaponDescription(weapon);
        }
    }

    public void DisplayWeaponInfo(UserWeapon weapon)
    {
        var weaponData = SmartFoxConnection.ServerData.Weapons[weapon.WeaponId];
        // The previous preview is cleared first, so models do not accumulate in the container.
        Utils.RemoveChildrenFromTransform(PreviewContainer.transform);
        var model = Instantiate(
            Resources.Load<GameObject>("Prefabs/Guns/Previews/" + weaponData.PrefabName + "_Preview"),
            PreviewContainer.transform);
        model.GetComponent<GunCharmModel>().DisplayDone = true;
        model.GetComponent<GunCharmModel>().DisplayCharm(null);
        model.GetComponent<GunCamouflageTexture>().DisplayCamouflage(null);

        // Expects the weapon model to be the first child of the preview root, and halves its scale
        // relative to the prefab.
        var weaponModel = model.transform.GetChild(0).gameObject;
        weaponModel.transform.localScale *= 0.5f;

        // The level shown is the weapon's total upgrade level, in smaller grey text after the
        // name.
        Name.text = LocalizationManager.GetTranslation("Items/Weapons/" + weaponData.Name) +
            " <size=10><color=\"#888888ff\"> " +
            LocalizationManager.GetTranslation("Equipment/level") +
            " " +
            weapon.GetTotalUpgradeLevel() +
            "</color></size>";
        WeaponStats.DisplayWeaponStats(weapon);
    }

    /// <summary>
    /// Returns from the list to the equipped weapon and redraws it, since a row selection replaces
    /// the preview and stats.
    /// </summary>
    public void SwitchToEquippedWeapon()
    {
        DisplayEquippedWeaponInfo();
        WeaponsListGroup.SetActive(false);
        EquippedWeaponGroup.SetActive(true);
    }

    [Serializable]
    public class UserProfileWeaponStatsDisplay
    {
        public Text TextShots;
        public Text TextHeadshots;
        public Text TextAccuracy;
        public Text TextKills;
        public Text TextWins;

        public void DisplayWeaponStats(UserWeapon weapon)
        {
            TextShots.text = weapon.Shots.ToString();
            TextHeadshots.text = weapon.Headshots.ToString();
            // AccuracyPercent is shown as stored, with only a percent sign appended.
            TextAccuracy.text = weapon.AccuracyPercent + "%";
            TextKills.text = weapon.Kills.ToString();
            TextWins.text = weapon.Wins.ToString();
        }
    }

    [Serializable]
    public class UserProfileHelmetStatsDisplay
    {
        public GameObject PreviewContainer;

        public Text TextName;
        public Text TextHitsTaken;

        public void Display(int helmetId, int hitsTaken, int level)
        {
            // A helmetId of -1 or lower means no helmet, so the preview is cleared and
            // placeholders are shown. Otherwise the id indexes the head-slot armor table.
            if (helmetId > -1)
            {
                var helmetData = SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][helmetId];
                Utils.RemoveChildrenFromTransform(PreviewContainer.transform);
                Instantiate(
                    Resources.Load<GameObject>("Prefabs/HelmetPreviews/" + helmetData.PrefabName + "_Preview"),
                    PreviewContainer.transform);

                TextName.text = LocalizationManager.GetTranslation("Items/Armor/" + helmetData.Name) +
                    " <size=10><color=\"#888888ff\"> " +
                    LocalizationManager.GetTranslation("Equipment/level") +
                    " " +
                    level +
                    "</color></size>";
                TextHitsTaken.text = hitsTaken.ToString();
            }
            else
            {
                Utils.RemoveChildrenFromTransform(PreviewContainer.transform);
                TextName.text = LocalizationManager.GetTranslation("Profile/no_helmet");
                TextHitsTaken.text = "-";
            }
        }
    }
}

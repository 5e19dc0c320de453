/*
 * Fills one player card from either the logged-in user or a GameRoomPlayer received from the
 * server. The card shows a rank icon, an avatar with its UI effect, the name, weapon and helmet
 * labels with upgrade levels, and three accessory icons. Both fill methods resolve ids against the
 * catalog in SmartFoxConnection.ServerData and share DisplayAccessory for the accessory images.
 * The equipment dropdown collapses each time the object is enabled, leaving only its toggle button
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameRoomUserDisplay : MonoBehaviour
{
    public Image UserRank;

    public Image Avatar;

    public Text Name;

    [Header("Equipment")]
    public Button ButtonDisplayEquipment;
    public GameObject EquipmentDropdown;
    public Text TextRifleName;
    public Text TextHelmetName;
    public Image ImageCharm;
    public Image ImageCamouflage;
    public Image ImageBullets;

    private void OnEnable()
    {
        // Each time the card is shown, the equipment details start collapsed.
        HideEquipmentDropdown();
    }

    private void HideEquipmentDropdown()
    {
        EquipmentDropdown.SetActive(false);
        ButtonDisplayEquipment.gameObject.SetActive(true);
    }

    public void DisplayLocalUserInfo()
    {
        // Ranks are 1-based while the icon list is 0-based. A rank above the icon count falls back
        // to the last icon, so with 10 icons rank 3 uses index 2 and rank 12 uses index 9.
        UserRank.sprite = SmartFoxConnection.LoggedInUser.Rank <= IconRepository.Instance.RankIcons.Count ?
            IconRepository.Instance.RankIcons[SmartFoxConnection.LoggedInUser.Rank - 1] :
            IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];

        Avatar.sprite = IconRepository.Instance.GetAvatarIcon(SmartFoxConnection.LoggedInUser.Avatar);
        // global:: selects the Avatar type rather than the Image field of the same name. The
        // catalog entry supplies the effect name that is applied to the avatar image.
        global::Avatar equippedAvatar = SmartFoxConnection.ServerData.Avatars[SmartFoxConnection.LoggedInUser.Avatar];
        Avatar.GetComponent<UIEffectsController>().SetUIEffectByString(equippedAvatar.Effect);

        Name.text = SmartFoxConnection.LoggedInUser.GetPrintName();

        // The label joins the localized weapon name, the localized short level word and the summed
        // upgrade level, separated by spaces.
        TextRifleName.text = I2.Loc.LocalizationManager.GetTranslation("Items/Weapons/" + SmartFoxConnection.LoggedInUser.ActiveWeapon.BaseWeapon.Name) + " " +
                         I2.Loc.LocalizationManager.GetTranslation("Equipment/level_short") + " " +
                        SmartFoxConnection.LoggedInUser.ActiveWeapon.GetTotalUpgradeLevel();
        // With no active helmet the helmet label is left empty.
        TextHelmetName.text = SmartFoxConnection.LoggedInUser.HasActiveHelmet ?
                        I2.Loc.LocalizationManager.GetTranslation("Items/Armor/" + SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Head].ArmorDefinition.Name) + " " +
                        I2.Loc.LocalizationManager.GetTranslation("Equipment/level_short") + " " +
                        SmartFoxConnection.LoggedInUser.ActiveArmor[Constants.ArmorSlot.Head].GetTotalUpgradeLevel() :
                        "";

        // Accessories are looked up for the currently active weapon, and an id of -1 hides the
        // icon in DisplayAccessory.
        int charmId = SmartFoxConnection.LoggedInUser.GetActiveAccessoryForActiveWeapon(Constants.AccessorySlot.Charm);
        DisplayAccessory(Constants.AccessorySlot.Charm, charmId, ImageCharm);
        int camouflageId = SmartFoxConnection.LoggedInUser.GetActiveAccessoryForActiveWeapon(Constants.AccessorySlot.Camouflage);
        DisplayAccessory(Constants.AccessorySlot.Camouflage, camouflageId, ImageCamouflage);
        int bulletsId = SmartFoxConnection.LoggedInUser.GetActiveAccessoryForActiveWeapon(Constants.AccessorySlot.Bullets);
        DisplayAccessory(Constants.AccessorySlot.Bullets, bulletsId, ImageBullets);
    }

    /// <summary>
    /// Uses the same layout as DisplayLocalUserInfo, but names come from catalog lookups by the
    /// player's item ids. Levels are shown as sent for the player rather than computed.
    /// </summary>
    public void DisplayGameRoomPlayerInfo(GameRoomPlayer player)
    {
        UserRank.sprite = player.UserRank <= IconRepository.Instance.RankIcons.Count ?
            IconRepository.Instance.RankIcons[player.UserRank - 1] :
            IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];

        Avatar.sprite = IconRepository.Instance.GetAvatarIcon(player.Avatar);
        global::Avatar equippedAvatar = SmartFoxConnection.ServerData.Avatars[player.Avatar];
        Avatar.GetComponent<UIEffectsController>().SetUIEffectByString(equippedAvatar.Effect);

        Name.text = player.PrintName;

        TextRifleName.text = I2.Loc.LocalizationManager.GetTranslation("Items/Weapons/" + SmartFoxConnection.ServerData.Weapons[player.Weapon].Name) + " " +
                             I2.Loc.LocalizationManager.GetTranslation("Equipment/level_short") + " " +
                            player.WeaponLevel;
        // A Head id below 0 means no helmet and leaves the label empty.
        TextHelmetName.text = player.Head > -1 ?
                              I2.Loc.LocalizationManager.GetTranslation("Items/Armor/" + SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][player.Head].Name) + " " +
                              I2.Loc.LocalizationManager.GetTranslation("Equipment/level_short") + " " +
                              player.HelmetLevel :
                              "";

        DisplayAccessory(Constants.AccessorySlot.Charm, player.Charm, ImageCharm);
        DisplayAccessory(Constants.AccessorySlot.Camouflage, player.Camouflage, ImageCamouflage);
        DisplayAccessory(Constants.AccessorySlot.Bullets, player.Bullets, ImageBullets);
    }

    /// <summary>
    /// An id of -1 hides the image. Any other id is looked up in the catalog for that slot, and its
    /// icon is loaded from Resources under Images/Accessories/.
    /// </summary>
    private void DisplayAccessory(Constants.AccessorySlot accessorySlot, int accessoryId, Image targetImage)
    {
        if (accessoryId == -1)
        {
            targetImage.gameObject.SetActive(false);
            return;
        }
        targetImage.gameObject.SetActive(true);

        global::Accessory equippedAccessory = SmartFoxConnection.ServerData.Accessories[accessorySlot][accessoryId];
        targetImage.sprite = Resources.Load<Sprite>("Images/Accessories/" + equippedAccessory.IconName);
    }
}

/*
 * Fills one scoreboard row and the killer-info panel from player data. The PlayerData overload
 * sets only the name and stats. The PlayerInGame overload also sets the avatar, rank, revenge and
 * replay icons and, in team modes, moves those icons to one side by team. DisplayKillerInfo names
 * the killer's weapon and helmet with their levels and shows accessory icons through
 * DisplayAccessory.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreboardEntry : MonoBehaviour {
    /// <summary>
    /// Applied to all four texts when the caller passes highlight true; otherwise they reset to
    /// white.
    /// </summary>
    private readonly Color highlightColor = new Color(1, 1, 0);

    public Image ImageRevenge;
    public Image ImageWantsReplay;

    public Image ImageStroke;

    public Image ImageAvatar;

    private Vector3 origRevengePosition;
    private Vector3 origReplayPosition;

    public GameObject LeftSideLocation;
    public GameObject RightSideLocation;

    public Image ImageRank;

    public Text playerName;
    public Text score;
    public Text kills;
    public Text deaths;

    [Header("Killer Info")]
    public Text TextRifleName;
    public Text TextHelmetName;
    public Image ImageCharm;
    public Image ImageCamouflage;
    public Image ImageBullets;

    public void Start() {
        this.origReplayPosition = ImageWantsReplay.transform.localPosition + new Vector3(-15, 0, 0);
        this.origRevengePosition = ImageRevenge.transform.localPosition + new Vector3(-15, 0, 0);
    }

    public void DisplayScoreData(PlayerData data, bool highlight) {
        playerName.text = data.name;
        score.text = data.Score.ToString();
        kills.text = data.Kills.ToString();
        deaths.text = data.Deaths.ToString();

        // Both branches set every color, so a reused row never keeps an earlier highlight.
        if (highlight) {
            playerName.color = highlightColor;
            score.color = highlightColor;
            kills.color = highlightColor;
            deaths.color = highlightColor;
        } else {
            playerName.color = Color.white;
            score.color = Color.white;
            kills.color = Color.white;
            deaths.color = Color.white;
        }
    }

    public void DisplayScoreData(PlayerInGame data, bool highlight) {
        this.ImageAvatar.sprite = IconRepository.Instance.GetAvatarIcon(data.Avatar);
        this.ImageRank.sprite = IconRepository.Instance.GetUserRankIcon(data.Rank);

        // The revenge icon shows only when the game manager marks this player as an avenger target
        // for the local player.
        this.ImageRevenge.gameObject.SetActive(OnlineGameManager.Instance.IsAvengerTargetForLocalPlayer(data.Id));
        this.ImageWantsReplay.gameObject.SetActive(data.WantsReplay);

        playerName.text = data.PrintName;
        score.text = data.Score.ToString();
        kills.text = data.Kills.ToString();
        deaths.text = data.Deaths.ToString();

        if (highlight) { 
            playerName.color = highlightColor;
            score.color = highlightColor;
            kills.color = highlightColor;
            deaths.color = highlightColor;
        } else {
            playerName.color = Color.white;
            score.color = Color.white;
            kills.color = Color.white;
            deaths.color = Color.white;
        }

        if (SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.TeamBattle 
            || SmartFoxConnection.LoggedInUser.CurrentGameType == Constants.GameType.TeamParty) {

            // Blue team icons move to the right anchor's x and all other teams to the left
            // anchor's x. The y value is kept, and assigning a Vector2 sets z to 0. Outside team
            // modes, positions are left unchanged.
            if (data.Team == Constants.PlayerTeam.Blue) {
                var origPos = this.ImageRevenge.transform.localPosition;
                this.ImageRevenge.transform.localPosition = new Vector2(RightSideLocation.transform.localPosition.x, origPos.y);

                origPos = this.ImageWantsReplay.transform.localPosition;
                this.ImageWantsReplay.transform.localPosition = new Vector2(RightSideLocation.transform.localPosition.x, origPos.y);
            } else {
                var origPos = this.ImageRevenge.transform.localPosition;
                this.ImageRevenge.transform.localPosition = new Vector2(LeftSideLocation.transform.localPosition.x, origPos.y);

                origPos = this.ImageWantsReplay.transform.localPosition;
                this.ImageWantsReplay.transform.localPosition = new Vector2(LeftSideLocation.transform.localPosition.x, origPos.y);
            }
        }
    }

    public void DisplayKillerInfo(PlayerInGame data) {
        // The text is the localized weapon name, then the localized short level label, then the
        // level, joined by spaces.
        this.TextRifleName.text = I2.Loc.LocalizationManager.GetTranslation("Items/Weapons/" + SmartFoxConnection.ServerData.Weapons[data.Weapon].Name) + " " + I2.Loc.LocalizationManager.GetTranslation("Equipment/level_short") + " " + data.WeaponLevel;
        // A Head value of -1 or lower shows no helmet text.
        this.TextHelmetName.text = data.Head > -1 ? I2.Loc.LocalizationManager.GetTranslation("Items/Armor/" + SmartFoxConnection.ServerData.ArmorItems[Constants.ArmorSlot.Head][data.Head].Name) + " " + I2.Loc.LocalizationManager.GetTranslation("Equipment/level_short") + " " + data.HelmetLevel : "";

        DisplayAccessory(Constants.AccessorySlot.Charm, data.Charm, this.ImageCharm);
        DisplayAccessory(Constants.AccessorySlot.Camouflage, data.Camouflage, this.ImageCamouflage);
        DisplayAccessory(Constants.AccessorySlot.Bullets, data.Bullets, this.ImageBullets);
    }

    /// <summary>
    /// Accessory IDs index the server's per-slot accessory table, and the icon sprite is loaded
    /// from Resources under Images/Accessories.
    /// </summary>
    private void DisplayAccessory(Constants.AccessorySlot accessorySlot, int accessoryId, Image targetImage) {
        if (accessoryId == -1) { // No accessory selected, do not display image.
            targetImage.gameObject.SetActive(false);
            return;
        }

        targetImage.gameObject.SetActive(true);

        Accessory accessory = SmartFoxConnection.ServerData.Accessories[accessorySlot][accessoryId];
        targetImage.sprite = Resources.Load<Sprite>("Images/Accessories/" + accessory.IconName);
    }
}

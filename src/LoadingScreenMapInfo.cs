using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the loading panel that covers the screen while a scene loads: going into battle it shows
/// the map and the game mode, going back to the main menu it hides them.
/// </summary>
public class LoadingScreenMapInfo : MonoBehaviour
{
    public GameObject MapInfo;
    public Text TextMapName;
    public Image ImageFlag;
    public Text TextGameMode;

    public void DisplayMapInfo(Map map, Constants.GameType gameType)
    {
        MapInfo.SetActive(true);
        // Shown as "country, map", as the lobby's map selector shows it.
        TextMapName.text = LocalizationManager.GetTranslation("Maps/" + map.Name + "_country") + ", " + LocalizationManager.GetTranslation("Maps/" + map.Name);
        ImageFlag.sprite = Resources.Load<Sprite>("Icons/Flags/" + map.Flag);
        TextGameMode.text = Constants.GetGameModeDescription(gameType);
    }

    public void DisplayMainMenuInfo()
    {
        MapInfo.SetActive(false);
    }
}

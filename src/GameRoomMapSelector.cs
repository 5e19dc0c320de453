/*
 * Shows one map's localized name, flag sprite and, when the field is set, its energy cost.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class GameRoomMapSelector : MonoBehaviour
{
    public Button ButtonSelectMap;
    public Text TextMapName;
    public Image ImageFlag;
    public Text TextEnergyCost;

	public void DisplayMap(int mapId)
	{
		// mapId is an index into the server's map list, so it must be in range.
		Map map = SmartFoxConnection.ServerData.Maps[mapId];
		// Joins two translations, "Maps/<name>_country" and "Maps/<name>", with a comma.
		TextMapName.text = LocalizationManager.GetTranslation("Maps/" + map.Name + "_country") + ", " + LocalizationManager.GetTranslation("Maps/" + map.Name);
		ImageFlag.sprite = Resources.Load<Sprite>("Icons/Flags/" + map.Flag);
        if (TextEnergyCost != null)
        {
            TextEnergyCost.text = SmartFoxConnection.ServerData.Maps[mapId].EnergyCost.ToString();
        }
	}
}

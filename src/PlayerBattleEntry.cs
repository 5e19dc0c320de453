/*
 * Fills one row of a player's battle history with the date, map, game mode, score, kills and
 * deaths, plus a colored victory or defeat label.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerBattleEntry : MonoBehaviour {

	public Text Date;
	public Text Map;
	public Text Type;
	public Text Result;
	public Text Score;
	public Text Kills;
	public Text Deaths;

	public MainMenuController menuController;

	public Color ColorVictory = new Color(0.4f, 0.7f, 0.4f);
	public Color ColorDefeat = new Color(0.6f, 0.6f, 0.6f);

	public void SetupBattleData(PlayerBattle battleEntry) {
		// Date holds milliseconds since the Unix epoch in UTC, e.g. 86400000 gives 2 January 1970
		// UTC, which is then converted to local time and shown as dd.MM.yyyy.
		DateTime firstDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		firstDate = firstDate.AddMilliseconds(battleEntry.Date);
		DateTime localDate = firstDate.ToLocalTime();
		Date.text = String.Format("{0:dd.MM.yyyy}", localDate).ToUpper();
		// MapId is a key into the server map data, and the map's name completes the translation
		// key after Maps/.
		Map map = SmartFoxConnection.ServerData.Maps[battleEntry.MapId];
		Map.text = LocalizationManager.GetTranslation("Maps/" + map.Name);
		Type.text = Constants.GetGameModeDescription(battleEntry.GameType);
		Score.text = battleEntry.Score.ToString();
		Kills.text = battleEntry.Kills.ToString();
		Deaths.text = battleEntry.Deaths.ToString();
		if(battleEntry.Victory) {
			Result.color = ColorVictory;
			Result.text = LocalizationManager.GetTranslation("Common Words/victory");
		} else {
			Result.color = ColorDefeat;
			Result.text = LocalizationManager.GetTranslation("Common Words/defeat");
		}
	}

}

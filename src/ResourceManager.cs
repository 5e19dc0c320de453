/*
 * Holds this session's energy, money and diamond counts and adds them onto the totals kept in
 * PlayerPrefs, with missing keys counting as 0.
 */
using UnityEngine;

public class ResourceManager : MonoBehaviour {
	
	public int collectedEnergy = 0;
	public int collectedMoney = 0;
	public int collectedDiamonds = 0;
	
	public void RecordCollectedResources() {
		int newEnergy = PlayerPrefs.GetInt("Energy", 0);
		int newMoney = PlayerPrefs.GetInt("Money", 0);
		int newDiamonds = PlayerPrefs.GetInt("Diamonds", 0);
		
		// The session counters are not reset here, so a second call adds the same amounts again.
		newEnergy += collectedEnergy;
		newMoney += collectedMoney;
		newDiamonds += collectedDiamonds;
		
		PlayerPrefs.SetInt("Energy", newEnergy);
		PlayerPrefs.SetInt("Money", newMoney);
		PlayerPrefs.SetInt("Diamonds", newDiamonds);
	}
}

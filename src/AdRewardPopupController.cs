/*
 * Shows the server-configured reward for watching an ad, read once when the popup wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdRewardPopupController : MonoBehaviour {
    [SerializeField] private Text rewardAmountDisplay;

    private void Awake() {
        rewardAmountDisplay.text = SmartFoxConnection.ServerData.RewardViewAd.ToString();
    }
}

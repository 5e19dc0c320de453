/*
 * Fills the level-up dialog with the rewards that the server data lists for a level, and shows
 * each reward row only when its amount is positive. A sound plays each time the dialog is enabled,
 * and Close hides the dialog before invoking OnClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class LevelUpDialogController : MonoBehaviour 
{
    #region Public members             
    public Text TextLevel;
    public LevelUpReward RewardEnergy;
    public LevelUpReward RewardRubies;
    public LevelUpReward RewardMoney;
    public LevelUpReward RewardOneShot;
    public LevelUpReward RewardAdrenaline;
    public LevelUpReward RewardTracker;
    /// <summary>
    /// Starts as an empty delegate, so Close can invoke it without a null check.
    /// </summary>
    public Action OnClose = delegate { };
    #endregion

    #region Unity lifecycle
    private void OnEnable()
    {
        MasterAudio.PlaySound("ui_new_level");
    }
    #endregion

    #region Public methods
    public void DisplayRewardsForLevel(int level)
    {
        TextLevel.text = "" + level;
        // Rewards are indexed from level 2, so level 2 reads LevelRewards[0] and level 5 reads
        // LevelRewards[3]. Level 1 or lower gives a negative index.
        LevelReward reward = SmartFoxConnection.ServerData.LevelRewards[level - 2];
        // Energy is passed 0, so its row is always hidden.
        RewardEnergy.DisplayRewardValue(0);
        RewardRubies.DisplayRewardValue(reward.Diamonds);
        RewardMoney.DisplayRewardValue(reward.Money);
        RewardOneShot.DisplayRewardValue(reward.Boosters);
        RewardAdrenaline.DisplayRewardValue(reward.Boosters);
        RewardTracker.DisplayRewardValue(reward.Boosters);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        OnClose();
    }
    #endregion

    #region Serialized classes
    [Serializable]
    public class LevelUpReward
    {
        public GameObject ObjectReward;
        public Text TextValue;
        #region Public methods
        public void DisplayRewardValue(int value)
        {
            if (value > 0)
            {
                ObjectReward.SetActive(true);
                TextValue.text = value.ToString();
            }
            else
            {
                Hide();
            }
        }
        #endregion

        #region Private methods
        private void Hide()
        {
            ObjectReward.SetActive(false);
        }
        #endregion


    }
    #endregion
}

/*
 * Fills the rank-up dialog with the rank's icon and localized name, then with the spins, diamonds,
 * money and boosters the server lists for that rank. Each reward row is shown only for a positive
 * amount. Enabling the dialog plays a sound, and Close hides it before calling OnClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DarkTonic.MasterAudio;

public class RankUpDialogController : MonoBehaviour 
{
    #region Public members             
    public Image ImageRank;
    public Text TextRank;
    public Reward RewardWheelSpins;
    public Reward RewardRubies;
    public Reward RewardMoney;
    public Reward RewardBoosters;
    public Action OnClose = delegate { };
    #endregion

    #region Unity lifecycle
    private void OnEnable()
    {
        MasterAudio.PlaySound("ui_new_rank");
    }
    #endregion

    #region Public methods
    public void DisplayRewardsForRank(int rank)
    {
        ImageRank.sprite = IconRepository.Instance.GetUserRankIcon(rank);
        // The translation key is user_rank_ followed by the number, so rank 4 looks up
        // user_rank_4.
        TextRank.text = LocalizationManager.GetTranslation("user_rank_" + rank);
        // Rank rewards start at rank 2, so rank 2 reads RankRewards[0] and rank 3 reads
        // RankRewards[1]. Lower ranks give a negative index.
        LevelReward reward = SmartFoxConnection.ServerData.RankRewards[rank - 2];
        RewardWheelSpins.DisplayRewardValue(reward.Spins);
        RewardRubies.DisplayRewardValue(reward.Diamonds);
        RewardMoney.DisplayRewardValue(reward.Money);
        RewardBoosters.DisplayRewardValue(reward.Boosters);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        // OnClose runs after the dialog has been deactivated.
        OnClose();
    }
    #endregion

    #region Serialized classes
    [Serializable]
    public class Reward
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

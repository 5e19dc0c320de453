/*
 * Writes one VIP stage's label and percentage into two text fields, hiding both past the highest
 * status.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class VipStageDisplay
{
    public Text TextVipStatus;
    public Text TextVipStageValue;

    public void DisplayVipStage(VipReward vipReward, int vipStatus)
    {
        if (vipStatus > SmartFoxConnection.ServerData.VipStatuses.Count)
        {
            TextVipStatus.gameObject.SetActive(false);
            TextVipStageValue.gameObject.SetActive(false);
            return;
        }
        TextVipStatus.text = "VIP " + vipStatus;
        // Status 0 shows 0%; status 2 shows Stages[1].
        int stageValue = vipStatus == 0 ? 0 : vipReward.Stages[vipStatus - 1];
        TextVipStageValue.text = stageValue + "%";
    }
}

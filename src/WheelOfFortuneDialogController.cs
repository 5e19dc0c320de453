/*
 * Drives the wheel-of-fortune dialog. Awake builds one reward display per slot from the server's
 * wheel data and rebuilds it on each localization event. OnEnable zeroes the wheel's rotation and
 * refreshes the free-spin and cost labels. SpinWheel either uses a free spin or, after
 * confirmation, pays diamonds; it then disables both buttons and asks the server connector for a
 * result. DisplaySpin turns the wheel to the returned slot and plays the prize and pointer
 * animations, and only then re-enables the buttons and refreshes the labels. A failed result
 * re-enables the buttons at once.
 */
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using I2.Loc;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class WheelOfFortuneDialogController : MonoBehaviour
{
    #region Serialized fields
    public Button ButtonSpin;
    [SerializeField] private Button buttonQuit;
    public GameObject RubiesRequired;
    public Text TextSpinRubiesCost;
    public Text TextFreeSpinsLeft;
    public GameObject SlotsContainer;
    public List<GameObject> WheelSlotRewards;
    public Image Pointer;
    public GameObject WheelRewardMoneyPrefab;
    public GameObject WheelRewardDiamondsPrefab;
    public GameObject WheelRewardBoostersPrefab;
    public GameObject WheelRewardAccessoryPrefab;
    #endregion

    #region Private vars
    private MainMenuController menuController;
    private MainMenuServerConnector serverConnector;
    #endregion

    #region Unity lifecycle
    private void Awake()
    {
        // Both references are found by a single scene search here. If either is absent, the
        // SpinWheel paths that use it throw a null reference exception.
        menuController = FindObjectOfType<MainMenuController>();
        serverConnector = FindObjectOfType<MainMenuServerConnector>();
        ClearWheel();
        DisplayWheelRewards();
        LocalizationManager.OnLocalizeEvent += UpdateLocalization;
    }

    private void OnEnable()
    {
        // Every opening of the dialog starts the wheel from 0 degrees, which is the frame the spin
        // target is measured from.
        ResetWheel();
        DisplayFreeSpins();
        DisplaySpinCost();
    }

    private void OnDestroy()
    {
        // Removes the handler from the static event, so the event never calls into this destroyed
        // dialog.
        LocalizationManager.OnLocalizeEvent -= UpdateLocalization;
    }
    #endregion

    #region Private methods
    private void UpdateLocalization()
    {
        DisplayWheelRewards();
    }

    private void DisplayWheelRewards()
    {
        // Slot i of WheelSlotRewards shows server slot i, so the server's slot list needs at least
        // as many entries as WheelSlotRewards.
        for (int i = 0; i < WheelSlotRewards.Count; i++)
        {
            GameObject rewardObject = WheelSlotRewards[i];
            Utils.RemoveChildrenFromTransform(rewardObject.transform);
            WheelSlot tempSlot = SmartFoxConnection.ServerData.WheelOfFortune.Slots[i];
            // Only money, diamonds, boosters and the three accessory types get a child. Any other
            // reward type leaves the slot empty after it is cleared.
            switch ((Constants.RewardType)tempSlot.Reward.Type)
            {
                case Constants.RewardType.Money:
                    GameObject.Instantiate(WheelRewardMoneyPrefab, rewardObject.transform).GetComponentInChildren<Text>().text = tempSlot.Reward.Value1.ToString();
                    break;
                case Constants.RewardType.Diamonds:
                    GameObject.Instantiate(WheelRewardDiamondsPrefab, rewardObject.transform).GetComponentInChildren<Text>().text = tempSlot.Reward.Value1.ToString();
                    break;
                case Constants.RewardType.Boosters:
                    GameObject.Instantiate(WheelRewardBoostersPrefab, rewardObject.transform).GetComponentInChildren<Text>().text = tempSlot.Reward.Value1.ToString();
                    break;
                case Constants.RewardType.AccessoryCharm:
                    // Value1 indexes the accessory within its slot table, and Value2 is the amount
                    // shown under the icon.
                    DisplayWheelRewardAccessory(SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Charm][tempSlot.Reward.Value1], tempSlot.Reward.Value2, rewardObject);
                    break;
                case Constants.RewardType.AccessoryBullets:
                    DisplayWheelRewardAccessory(SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Bullets][tempSlot.Reward.Value1], tempSlot.Reward.Value2, rewardObject);
                    break;
                case Constants.RewardType.AccessoryCamo:
                    DisplayWheelRewardAccessory(SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Camouflage][tempSlot.Reward.Value1], tempSlot.Reward.Value2, rewardObject);
                    break;
            }
        }
    }

    private void DisplayWheelRewardAccessory(Accessory accessory, int amount, GameObject container)
    {
        GameObject rewardGO = GameObject.Instantiate(WheelRewardAccessoryPrefab, container.transform);
        rewardGO.GetComponentInChildren<Image>().sprite = Resources.Load<Sprite>("Images/Accessories/" + accessory.IconName);
        rewardGO.GetComponentInChildren<Text>().text = amount.ToString();
    }

    private void ClearWheel()
    {
        foreach (GameObject rewardObject in WheelSlotRewards)
        {
            Utils.RemoveChildrenFromTransform(rewardObject.transform);
        }
    }

    private void DisplayFreeSpins()
    {
        TextFreeSpinsLeft.text = LocalizationManager.GetTranslation("Main Menu/free_spins").Replace("%1", ""+SmartFoxConnection.LoggedInUser.FreeWheelSpins);
    }

    private void DisplaySpinCost()
    {
        // While any free spin remains the cost reads 0, which matches SpinWheel skipping payment
        // in that case.
        TextSpinRubiesCost.text = SmartFoxConnection.LoggedInUser.FreeWheelSpins > 0 ? "0" : SmartFoxConnection.ServerData.CostSpinWheel.ToString();
    }
    #endregion

    #region Public methods
    public void SpinWheel()
    {
        // The free spin is taken off locally before the server replies. Both buttons stay disabled
        // until the failure branch or the end of the prize animation re-enables them, which blocks
        // a second spin while one is pending.
        Action DoSpin = () =>
        {
            MasterAudio.PlaySound("ui_spin_wheel");
            if (SmartFoxConnection.LoggedInUser.FreeWheelSpins >= 1)
                SmartFoxConnection.LoggedInUser.FreeWheelSpins--;
            ButtonSpin.interactable = false;
            buttonQuit.interactable = false;
            serverConnector.SpinWheel(DisplaySpin);
        };

        if (SmartFoxConnection.LoggedInUser.FreeWheelSpins >= 1)
            DoSpin();
        else if (SmartFoxConnection.LoggedInUser.Diamonds >= SmartFoxConnection.ServerData.CostSpinWheel)
            menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Main Menu/msg_confirm_pay_to_spin").Replace("%1", SmartFoxConnection.ServerData.CostSpinWheel.ToString()), DoSpin, () => { });
        else
            menuController.DisplayNotEnoughRubies();
    }
    #endregion

    #region Private methods
    private void ResetWheel()
    {
        SlotsContainer.transform.localRotation = Quaternion.Euler(0, 0, 0);
    }

    private void DisplaySpin(ISFSObject sfsObject)
    {
        if(sfsObject.GetBool("success"))
        {
            // 360 / 8 is integer division that gives exactly 45, the width of one of eight equal
            // slots.
            float slotAngle = 360 / 8;
            int resultSlotId = sfsObject.GetInt("result");
            Debug.Log("Spin result: " + resultSlotId);
            // The target is absolute: six full turns plus the slot offset, for example slot 3
            // gives -(2160 + 135) = -2295 degrees; FastBeyond360 keeps the full turns. The 600 is a
            // speed in degrees per second, not a duration.
            SlotsContainer.transform.DORotate(new Vector3(0, 0, -(360f * 6f + slotAngle * resultSlotId)), 600, RotateMode.FastBeyond360).SetSpeedBased().SetRelative(false).OnComplete(() => 
            {
                DisplayPrizeAnimation(resultSlotId, RestoreInteractivity);
            });
        }
        else
        {
            RestoreInteractivity();
        }
    }

    private void DisplayPrizeAnimation(int prizeSlotId, TweenCallback onComplete)
    {
        MasterAudio.PlaySound("ui_wheel_reward");
        Image rewardImage = WheelSlotRewards[prizeSlotId].GetComponentInChildren<Image>();
        // The current x scale is the base of the pulse. An icon at scale 1 grows to 1.5 and
        // shrinks back to 1 over 0.5 seconds in all, and onComplete fires at the end.
        float rewardScale = rewardImage.transform.localScale.x;
        Sequence PrizeSequence = DOTween.Sequence();
        PrizeSequence.Append(rewardImage.transform.DOScale(rewardScale * 1.5f, 0.25f));
        PrizeSequence.Append(rewardImage.transform.DOScale(rewardScale, 0.25f));
        PrizeSequence.OnComplete(onComplete);

        // The pointer hops 30 units up and back over 0.3 seconds and ends where it started. It
        // runs in parallel with the prize pulse and does not delay onComplete.
        Sequence PointerSequence = DOTween.Sequence();
        PointerSequence.Append(Pointer.transform.DOLocalMoveY(30, 0.15f).SetRelative());
        PointerSequence.Append(Pointer.transform.DOLocalMoveY(-30, 0.15f).SetRelative());

        PrizeSequence.Play(); 
        PointerSequence.Play(); 
    }

    private void RestoreInteractivity()
    {
        ButtonSpin.interactable = true;
        buttonQuit.interactable = true;
        DisplayFreeSpins();
        DisplaySpinCost();
    }
    #endregion
}

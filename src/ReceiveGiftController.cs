/*
 * Shows the logged-in user's gifts one at a time, each with the giver's name, money and rubies.
 * curGiftId indexes LoggedInUser.Gifts; Receive advances it and hides the dialog after the last
 * gift. Once gifts are shown, the server is sent clearGifts.
 */
using DarkTonic.MasterAudio;
using Sfs2X.Entities.Data;
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ReceiveGiftController : MonoBehaviour {

	[SerializeField]
	private Text textFrom;

	[SerializeField]
	private GameObject giftMoney;
	[SerializeField]
	private Text textMoneyAmount;

	[SerializeField]
	private GameObject giftRubies;
	[SerializeField]
	private Text textRubiesAmount;

	private int curGiftId;

	private Action OnClose = delegate() {

	};

	private void Awake() {
		// With two gifts, index 0 shows first. The first Receive moves to 1, and the second
		// reaches 2 and hides the dialog.
		OnClose = () => {
			curGiftId++;
			if(curGiftId >= SmartFoxConnection.LoggedInUser.Gifts.Count) {
				gameObject.SetActive(false);
			} else {
				DisplayGift(SmartFoxConnection.LoggedInUser.Gifts[curGiftId]);
			}
		};
	}

	public void DisplayCurrentProfileGifts() {
		curGiftId = 0;
		if(SmartFoxConnection.LoggedInUser.Gifts.Count > 0) {
			gameObject.SetActive(true);
			DisplayGift(SmartFoxConnection.LoggedInUser.Gifts[curGiftId]);
			MainMenuServerConnector.Instance.SendCommandWithoutCallback("clearGifts");
		}
	}

	public void GiftReceived(ISFSObject sfsGift) {
		// While the dialog is open, a new gift joins the end of the queue; otherwise the list is
		// cleared and restarted with this gift alone.
		if(gameObject.activeInHierarchy) {
			SmartFoxConnection.LoggedInUser.Gifts.Add(new PlayerGift(sfsGift));
		} else {
			SmartFoxConnection.LoggedInUser.Gifts.Clear();
			SmartFoxConnection.LoggedInUser.Gifts.Add(new PlayerGift(sfsGift));
			DisplayCurrentProfileGifts();
		}
		MainMenuServerConnector.Instance.SendCommandWithoutCallback("clearGifts");
	}

	private void DisplayGift(PlayerGift gift) {
		MasterAudio.PlaySound("ui_receive_gift");
		// %1 in the translated text is replaced by the giver's name.
		textFrom.text = LocalizationManager.GetTranslation("Gift/receive_gift_from").Replace("%1", gift.GiverName);
		if(gift.Money > 0) {
			giftMoney.SetActive(true);
			textMoneyAmount.text = gift.Money.ToString();
		} else {
			giftMoney.SetActive(false);
		}
		if(gift.Rubies > 0) {
			giftRubies.SetActive(true);
			textRubiesAmount.text = gift.Rubies.ToString();
		} else {
			giftRubies.SetActive(false);
		}
	}

	public void Receive() {
		OnClose();
	}

}

/*
 * Drives a panel where the logged-in user sends money and rubies to recepientId. When the panel is
 * enabled it fills the fields from the user's cached profile, then fills them again once the
 * profile reload finishes. The two Check...Value handlers clamp each input between zero and the
 * last purchased amount. CheckSendGiftAvailable then enables Send only when at least one value is
 * positive and both fit those limits. Send asks for confirmation, sends the gift and hides the
 * panel without waiting for the server's reply.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class GiveGiftController : MonoBehaviour 
{
  	[SerializeField] private Text textGiftableMoney;
    [SerializeField] private Text textGiftableRubies;

    [SerializeField] private InputField inputGiftMoney;
    [SerializeField] private InputField inputGiftRubies;
    [SerializeField] private Text textGiftDescription;

   	[SerializeField] private Button buttonSend;

	public int recepientId = -1;

	private void OnEnable() 
	{
		DisplayAvailableGifts();

		// Redrawing after the reload also resets both inputs to 0 and disables Send again, so
		// anything typed meanwhile is lost.
		MainMenuServerConnector.Instance.ReloadProfileInfo(()=>
		{
			DisplayAvailableGifts();
			MainMenuController.Instance.SetupProfileReloadedCallback();
		});
	}

	private void DisplayAvailableGifts()
	{
		// When a currency cannot be gifted, 0 is shown as its giftable amount and its input is
		// locked below.
		textGiftableMoney.text = SmartFoxConnection.LoggedInUser.CanGiftMoney() ? SmartFoxConnection.LoggedInUser.LastPurchasedMoneyAmount.ToString() : "0";
		textGiftableRubies.text = SmartFoxConnection.LoggedInUser.CanGiftRubies() ? SmartFoxConnection.LoggedInUser.LastPurchasedRubiesAmount.ToString() : "0";

		inputGiftMoney.interactable = SmartFoxConnection.LoggedInUser.CanGiftMoney();
		inputGiftRubies.interactable = SmartFoxConnection.LoggedInUser.CanGiftRubies();

		inputGiftMoney.text = "0";
		inputGiftRubies.text = "0";

		buttonSend.interactable = false;

		// The %1 placeholder in the localized text becomes the server's HoursToGiftCurrency value.
		textGiftDescription.text = I2.Loc.LocalizationManager.GetTranslation("Gift/gift_description").Replace("%1", SmartFoxConnection.ServerData.HoursToGiftCurrency.ToString());
	}

	public void CheckMoneyValue()
	{

		if (inputGiftMoney.text.Length > 0)
		{
			// Text that is not an int, such as a lone "-" or a number past int range, counts as 0.
			int.TryParse(inputGiftMoney.text, out int currentValue);

			if (currentValue < 0) currentValue = 0;

			// With LastPurchasedMoneyAmount 500, typing 800 rewrites the field to 500, and typing
			// -3 becomes 0.
			if (currentValue > SmartFoxConnection.LoggedInUser.LastPurchasedMoneyAmount) currentValue = SmartFoxConnection.LoggedInUser.LastPurchasedMoneyAmount;

			inputGiftMoney.text = currentValue.ToString();
		}

		CheckSendGiftAvailable();
	}

	public void CheckRubiesValue()
	{

		if (inputGiftRubies.text.Length > 0)
		{
			int.TryParse(inputGiftRubies.text, out int currentValue);

			if (currentValue < 0) currentValue = 0;

			if (currentValue > SmartFoxConnection.LoggedInUser.LastPurchasedRubiesAmount) currentValue = SmartFoxConnection.LoggedInUser.LastPurchasedRubiesAmount;

			inputGiftRubies.text = currentValue.ToString();
		}
		CheckSendGiftAvailable();
	}

	public void CheckSendGiftAvailable()
	{
		// An empty field, such as while the user clears it to type, keeps Send disabled.
		if (inputGiftMoney.text.Length <= 0 || inputGiftRubies.text.Length <= 0)
		{
			buttonSend.interactable = false;
			return;
		}
		
		int sendMoney = int.Parse(inputGiftMoney.text);
		int sendRubies = int.Parse(inputGiftRubies.text);

		if (sendMoney < 0 || sendRubies < 0)
		{
			buttonSend.interactable = false;
			return;
		}

		// When both values are 0 this block is skipped and Send stays disabled at the end.
		if (sendMoney > 0 || sendRubies > 0)
		{
			if (sendMoney <= SmartFoxConnection.LoggedInUser.LastPurchasedMoneyAmount &&  sendRubies <= SmartFoxConnection.LoggedInUser.LastPurchasedRubiesAmount)
			{
				buttonSend.interactable = true;
				return;
			}
			else
			{
				buttonSend.interactable = false;
				return;
			}
		}
		
		buttonSend.interactable = false;
	}

	public void Send()
	{
		int sendMoney = int.Parse(inputGiftMoney.text);
		int sendRubies = int.Parse(inputGiftRubies.text);

		if (sendMoney < 0 || sendRubies < 0)
		{
			return;
		}

		if (sendMoney > 0 || sendRubies > 0)
		{
			MainMenuController.Instance.DisplayConfirmationDialog(I2.Loc.LocalizationManager.GetTranslation("Gift/msg_confirm"), () => 
			{
				// The reply only matters on success; a failed response shows nothing.
				MainMenuServerConnector.Instance.GiveGift(recepientId, sendMoney, sendRubies, (response)=>
				{
					bool success = response.GetBool("success");

					if (success)
					{
						MasterAudio.PlaySound("ui_send_gift");
						
						ComponentGetter.Instance.PanelGiftSent.SetActive(true);

						AppMetrica.Instance.ReportEvent("SendGift");
					}
				});

				// The panel is hidden as soon as the request goes out, before the reply arrives.
				gameObject.SetActive(false);
			},()=>
			{

			});
		}

	}
}

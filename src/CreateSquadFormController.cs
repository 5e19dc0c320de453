/*
 * Runs the squad-creation form. Each enable shows the creation cost from server data and resets
 * the chosen icon. The player picks an icon through a shared popup, and name, type and icon are
 * then sent to the server. A diamond check runs on the client before any request. On success the
 * form steps back one menu and reloads the profile before redrawing the user info; on failure the
 * server's reason is shown as a translated message.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class CreateSquadFormController : MonoBehaviour {
    public MainMenuController menuController;
	public MainMenuServerConnector serverConnector;
	public Text TextCreateSquadCost;
	public InputField SquadNameInput;
	public Dropdown SquadTypeDropdown;
	public Image ImageSquadIcon;
	/// <summary>
	/// Emblem id shown in the preview and sent with the request; reset to 1 on every enable, so a
	/// reopened form always starts from the same icon.
	/// </summary>
	int selectedSquadIcon = 1;
	// Use this for initialization
	void OnEnable () {
		TextCreateSquadCost.text = SmartFoxConnection.ServerData.CostCreateSquad.ToString();
		selectedSquadIcon = 1; //set icon id
		DisplaySelectedIcon();
	}

	public void SelectIcon()
    {
		ComponentGetter.Instance.PopupSelectSquadIcon.DisplayIconList();
		ComponentGetter.Instance.PopupSelectSquadIcon.SelectIconById(selectedSquadIcon);
		// The popup's callback is replaced on each call, so it reports only to this form: it
		// stores the id, refreshes the preview and hides the popup.
		ComponentGetter.Instance.PopupSelectSquadIcon.OnSelect = (iconId) =>
		{
			selectedSquadIcon = iconId;
			DisplaySelectedIcon();
			ComponentGetter.Instance.PopupSelectSquadIcon.gameObject.SetActive(false);
		};
		ComponentGetter.Instance.PopupSelectSquadIcon.gameObject.SetActive(true);
    }

	private void DisplaySelectedIcon()
	{
		ImageSquadIcon.sprite = IconRepository.Instance.GetEmblemIcon(selectedSquadIcon);
	}

	public void CreateSquad()
    {
		// The request is never sent when the balance is below the cost; the player only sees the
		// not-enough message.
		if(SmartFoxConnection.LoggedInUser.Diamonds < SmartFoxConnection.ServerData.CostCreateSquad)
		{
			menuController.DisplayNotEnoughRubies();
		}
		else
		{
			// The dropdown index is 0-based while the server type is not, so index 0 is sent as
			// type 1.
			serverConnector.CreateSquad(SquadNameInput.text, SquadTypeDropdown.value + 1, selectedSquadIcon, (result) =>
			{
				if (result.GetBool("success"))
				{
					MainMenuSwitcher.Instance.BackStepMenu();
					
					serverConnector.ReloadProfileInfo(() =>
					{
						menuController.UpdateCurrentUserInfo();
					});
				}
				else
				{
					if (result.ContainsKey("errorMessage"))
					{
						// The server's reason becomes part of a localization key: a reason X looks
						// up Squad/Creation/X.
						menuController.DisplayErrorMessage(I2.Loc.LocalizationManager.GetTranslation("Squad/Creation/" + result.GetUtfString("errorMessage")));
					}
				}
			});
		}
	}
}

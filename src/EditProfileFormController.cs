/*
 * Drives the profile edit form. It loads the logged-in user's name and avatar, lets the player
 * pick another avatar through a popup, and keeps the two save buttons in step with what has
 * changed. A rename by a user whose ChangedUsername flag is set costs diamonds, so in that case
 * the paid button replaces the free one. Saving asks for confirmation, sends the edit, then
 * reloads the profile and refreshes the menu views before stepping back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EditProfileFormController : MonoBehaviour
{
    public Image ImageAvatar;
    public InputField UsernameInput;
    /// <summary>
    /// Avatar id shown in the form. It starts as the user's current avatar and is replaced by popup
    /// choices until saved.
    /// </summary>
    private int SelectedAvatar;

    // Saving Changes
    [Header("Saving Changes")]
    public Button ButtonSave;
    public Button ButtonSavePayDiamonds;
    public Text TextSaveCost;

    // Controllers
    [Header("Controllers")]
    public MainMenuController menuController;
    public MainMenuServerConnector serverConnector;

    private void OnEnable()
    {
        TextSaveCost.text = SmartFoxConnection.ServerData.CostChangeName + "";
        UsernameInput.text = SmartFoxConnection.LoggedInUser.Username;
        DisplayCurrentUserAvatar();
        UpdateSaveButton();
    }

    private void DisplayCurrentUserAvatar()
    {
        SelectedAvatar = SmartFoxConnection.LoggedInUser.Avatar;
        DisplaySelectedAvatar();
    }

    private void DisplaySelectedAvatar()
    {
        this.ImageAvatar.sprite = IconRepository.Instance.GetAvatarIcon(SelectedAvatar);
        Avatar avatar = SmartFoxConnection.ServerData.Avatars[SelectedAvatar];
        ImageAvatar.GetComponent<UIEffectsController>().SetUIEffectByString(avatar.Effect);
    }

    public void UpdateSaveButton()
    {
        if (CanUpdateProfileData())
        {
            ButtonSave.interactable = true;
            ButtonSavePayDiamonds.interactable = true;
        }
        else
        {
            ButtonSave.interactable = false;
            ButtonSavePayDiamonds.interactable = false;
        }
        // Payment applies only to renaming again, which needs both a changed name and
        // ChangedUsername set; exactly one of the two save buttons is shown.
        bool paymentNeeded = NameChanged() && SmartFoxConnection.LoggedInUser.ChangedUsername;
        ButtonSave.gameObject.SetActive(!paymentNeeded);
        ButtonSavePayDiamonds.gameObject.SetActive(paymentNeeded);
    }

    public bool CanUpdateProfileData()
    {
        // Needs at least two characters and some change, so saving an unchanged profile stays
        // disabled.
        return UsernameInput.text.Length >= 2
            && (NameChanged() || SelectedAvatar != SmartFoxConnection.LoggedInUser.Avatar);
    }

    private bool NameChanged()
    {
        // The comparison ignores case under the current culture, so turning bob into Bob counts as
        // no change: it neither enables saving nor requires payment.
        return !UsernameInput.text.Equals(SmartFoxConnection.LoggedInUser.Username, StringComparison.CurrentCultureIgnoreCase);
    }

    public void SelectAvatar()
    {
        PopupSelectAvatar selectAvatarPopup = ComponentGetter.Instance.PopupSelectAvatar.GetComponent<PopupSelectAvatar>();
        ComponentGetter.Instance.PopupSelectAvatar.SetActive(true);
        // Assigning replaces any handler left from an earlier opening, so only the current
        // selection flow reacts.
        selectAvatarPopup.OnSelect = id =>
        {
            SelectedAvatar = id;
            DisplaySelectedAvatar();
            UpdateSaveButton();
        };
        selectAvatarPopup.DisplayIconList();
        selectAvatarPopup.SelectIconById(SelectedAvatar);
    }

    public void OnSave()
    {
        this.menuController.DisplayConfirmationDialog(I2.Loc.LocalizationManager.GetTranslation("Profile Edit/msg_confirm_save_changes"), () => 
        {
            // Uses the same payment condition as UpdateSaveButton; only a paid rename is checked
            // against the diamond balance.
            if (NameChanged() && SmartFoxConnection.LoggedInUser.Diamonds < SmartFoxConnection.ServerData.CostChangeName && SmartFoxConnection.LoggedInUser.ChangedUsername)
            {
                menuController.DisplayNotEnoughRubies();
            }
            else
            {
                serverConnector.EditProfile(UsernameInput.text, SelectedAvatar, result =>
                {
                    if (result.GetBool("success"))
                    {
                        // The local user data is reloaded from the server first, so the menu
                        // displays and the profile panel read the new values.
                        serverConnector.ReloadProfileInfo(() =>
                        {
                            menuController.UpdateCurrentUserInfo();
                            menuController.UpdateResourcesDisplay();
                            ComponentGetter.Instance.PanelUserProfile.GetComponent<UserInfoController>().DisplayUserInfo();
                            MainMenuSwitcher.Instance.BackStepMenu();
                        });
                    }
                    else
                    {
                        if (result.ContainsKey("errorMessage"))
                        {
                            // The server's error text is used as a key under the Profile Edit
                            // translation group.
                            this.menuController.DisplayErrorMessage(I2.Loc.LocalizationManager.GetTranslation("Profile Edit/" + result.GetUtfString("errorMessage")));
                        }
                    }
                });
            }
        },
        () => { });
    }

    public void Close()
    {
        MainMenuSwitcher.Instance.BackStepMenu();
    }
}

/*
 * Shows one squad's profile from a server reply: its name, type, emblem, award, scores, members,
 * join requests and donations, plus the action buttons the logged-in user may use.
 * DisplaySquadInfo hides the content and asks serverConnector for the squad named by squadId, and
 * OnSquadInfoReceived rebuilds squadData and every list from the reply. Each action handler (join,
 * leave, kick, change rank, accept or reject requests, edit settings) sends a server request and,
 * on success, fetches the squad again so the view is redrawn from fresh data. squadId must be set
 * before DisplaySquadInfo runs, and most handlers read squadData, so they need an earlier
 * successful fetch. Permissions come from the cached SmartFoxConnection.LoggedInUser, which is why
 * several handlers reload the profile after a change.
 */
#pragma warning disable

using System;
using I2.Loc;
using Sfs2X.Entities.Data;
using static SO.Database;
using UnityEngine;
using UnityEngine.UI;

public partial class SquadInfoController : MonoBehaviour
{
	/// <summary>
	/// Tint for the Join button when it can act; the invite, public and moderated cases use it.
	/// </summary>
	public Color DefaultButtonEnabledColor = new Color(1f, 0.8f, 0f);
	/// <summary>
	/// Tint for Leave when the user may leave; the blocked commander case uses ButtonDisabledColor
	/// instead.
	/// </summary>
	public Color LeaveButtonEnabledColor = new Color(1f, 0.4f, 0f);
	public Color ButtonDisabledColor = new Color(0.6f, 0.6f, 0.6f);

	/// <summary>
	/// Hidden by DisplaySquadInfo and shown again only at the end of a successful
	/// OnSquadInfoReceived, so a failed reply leaves the area hidden.
	/// </summary>
	public GameObject ContentArea;

	public TabsController Tabs;
	public GameObject TabRequests;
	public GameObject TabSettings;
	/// <summary>
	/// Notice shown in place of the request list to users below vice commander rank; OnEnable shows
	/// exactly one of this and RequestsContentArea.
	/// </summary>
	public Text RequestsCommandersOnly;
	public GameObject RequestsContentArea;

	[Header("Squad Info")]
    public Text SquadMembersOnlineCountText;
    public Text SquadMemberCountText;
    public Text SquadNameText;
    public Text SquadDescriptionText;
    public Text SquadTypeText;
    public Image SquadEmblem;
    public Image SquadAward;

    [Header("Score")]
    public Text WeeklyScoreDisplay;
    public Text TotalScoreDisplay;

    [Header("Members")]
    public ScrollRect MembersScrollView;
    public ScrollRect RequestsScrollView;
    public GameObject MemberEntryPrefab;
    public GameObject RequestEntryPrefab;    

    [Header("Donations")]
    public ScrollRect SquadDonationsScrollView;
    public ScrollRect SquadDonationsTotalScrollView;
    public GameObject SquadDonationEntryPrefab;
    public GameObject SquadDonationTotalEntryPrefab;

    [Header("Settings")]
    public Image SquadEmblemSettingsPanel;
    public Image SquadAwardSettingsPanel;
    public Text SquadTypeSettingsPanel;
    public Dropdown DropdownSquadType;
    public InputField InputSquadDescription;
    [SerializeField]
    private InputField inputSquadName;
    public ScrollRect SquadMembersEditScrollView;
    public GameObject SquadMemberEditEntryPrefab;
    public PopupSelectSquadRank PopupSelectSquadRank;
    public PopupSelectSquadSetting PopupSelectSquadType;
    public PopupSelectSquadSetting PopupSelectSquadEmblem;

    [Header("Action Buttons")]
    public Button ButtonExpand;
    public Button ButtonJoin;
    public Button ButtonBattle;
    public Button ButtonLeave;
    public Button ButtonEdit;
    /// <summary>
    /// Member-only tabs, addressed by position: index 1 needs officer rank and index 2 needs vice
    /// commander rank, so the array needs at least three entries.
    /// </summary>
    public Button[] SquadActionTabs;

    /// <summary>
    /// Receives squadData on every successful fetch, while EditSquadController gets it only when
    /// OnEdit opens the edit form.
    /// </summary>
    public EditSquadFormController EditSquadPanelController;
    public EditSquadFormController EditSquadController;

    [Header("Controllers")]
    public MainMenuController menuController;
    public MainMenuServerConnector serverConnector;
    [HideInInspector]
    public int squadId;
    [HideInInspector]
    public SquadData squadData;
    
    private void OnEnable()
    {
        // Each time the panel opens it returns to the first tab and re-checks rank, because the
        // cached rank can change between visits.
        Tabs.SwitchToFirstTab();
        // Both lines use the same threshold. For example, a rank below vice commander shows the
        // notice and hides the requests area; any higher rank does the reverse.
        RequestsCommandersOnly.gameObject.SetActive(SmartFoxConnection.LoggedInUser.SquadRank < Constants.SQUAD_RANK_VICE_COMMANDER);
        RequestsContentArea.SetActive(SmartFoxConnection.LoggedInUser.SquadRank >= Constants.SQUAD_RANK_VICE_COMMANDER);
    }

    public void DisplaySquadInfo()
    {
        // Hidden until the reply arrives, so a stale squad is not shown with another squad's
        // buttons.
        ContentArea.SetActive(false);
        GetSquadInfoFromServer();
    }

    public void DisplayPermittedActions()
    {
        // Membership means the cached user's squad id equals the one on display; holding a rank in
        // some other squad does not count.
        bool isCurrentUserMember = SmartFoxConnection.LoggedInUser.Squad == this.squadId;
        foreach (Button button in SquadActionTabs)
        {
            button.gameObject.SetActive(isCurrentUserMember);
        }
        if (isCurrentUserMember)
        {
            if (SmartFoxConnection.LoggedInUser.SquadRank < Constants.SQUAD_RANK_VICE_COMMANDER)
            {
                // The tab at index 2 is turned off when rank is below vice commander, matching the
                // OnEnable check on the requests area.
                SquadActionTabs[2].gameObject.SetActive(false);
            }
            if (SmartFoxConnection.LoggedInUser.SquadRank < Constants.SQUAD_RANK_OFFICER)
            {
                // The lower officer threshold controls the tab at index 1; both checks run, so a
                // plain member loses both tabs.
                SquadActionTabs[1].gameObject.SetActive(false);
            }
        }
        
        // All four buttons start hidden. Join is turned on for outsiders; Battle, Leave and Edit
        // for members.
        this.ButtonJoin.gameObject.SetActive(false);
        this.ButtonBattle.gameObject.SetActive(false);
        this.ButtonLeave.gameObject.SetActive(false);
        this.ButtonEdit.gameObject.SetActive(false);
        // Join is offered to a viewer outside any squad, only while the squad has room. With a
        // pending invite it accepts the invite (its label is set below).
        if (!SmartFoxConnection.LoggedInUser.IsSquadMember() 
            && squadData.MembersCount < squadData.MaxMembers)
        {
            this.ButtonJoin.gameObject.SetActive(true);
        }
        else if (isCurrentUserMember)
        {
            this.ButtonBattle.gameObject.SetActive(true);
            this.ButtonLeave.gameObject.SetActive(true);
            this.ButtonEdit.gameObject.SetActive(true);
            // The commander of a squad that has other members gets the grey tint, but the button
            // stays clickable; OnLeave checks the same rule and shows an error.
            if (squadData.MembersCount > 1 && (SmartFoxConnection.LoggedInUser.SquadRank == Constants.SQUAD_RANK_COMMANDER))
            {
                ButtonLeave.GetComponent<Image>().color = ButtonDisabledColor;
            }
            else
            {
                ButtonLeave.GetComponent<Image>().color = LeaveButtonEnabledColor;
            }
        }

        // A pending invite takes priority over the squad type for the Join label and colour. The
        // label is looked up with inactive objects included, since Join is often hidden here.
        if (SmartFoxConnection.LoggedInUser.HasSquadInvite(squadId))
        {
            ButtonJoin.GetComponent<Image>().color = DefaultButtonEnabledColor;
            ButtonJoin.GetComponentInChildren<Text>(true).text = LocalizationManager.GetTranslation("Squad/btn_accept_invite");
            // The early return skips the squad-type switch below, so the invite label is never
            // overwritten.
            return;
        }

        switch (squadData.SquadType)
        {
            case Constants.SQUAD_TYPE_PUBLIC:
                ButtonJoin.GetComponent<Image>().color = DefaultButtonEnabledColor;
                ButtonJoin.GetComponentInChildren<Text>(true).text = LocalizationManager.GetTranslation("Main Menu/button_join_squad");
                break;

            case Constants.SQUAD_TYPE_MODERATED:
                // In a moderated squad, a user who has already sent a request sees an
                // awaiting-approval label instead of the request label. OnJoin then sends nothing.
                if (SmartFoxConnection.LoggedInUser.HasSquadRequest(squadId))
                {
                    ButtonJoin.GetComponent<Image>().color = DefaultButtonEnabledColor;
                    ButtonJoin.GetComponentInChildren<Text>(true).text = LocalizationManager.GetTranslation("Main Menu/join_request_awaiting_approval");
                }
                else
                {
                    ButtonJoin.GetComponent<Image>().color = DefaultButtonEnabledColor;
                    ButtonJoin.GetComponentInChildren<Text>(true).text = LocalizationManager.GetTranslation("Main Menu/button_join_request");
                }
                break;

            case Constants.SQUAD_TYPE_PRIVATE:
                // Private squads get the disabled tint and a closed label; OnJoin does nothing for
                // this type.
                ButtonJoin.GetComponent<Image>().color = ButtonDisabledColor;
                ButtonJoin.GetComponentInChildren<Text>(true).text = LocalizationManager.GetTranslation("Main Menu/squad_is_closed");
                break;

            default:
                Debug.LogError("Unknown squad type: " + squadData.SquadType);
                break;
        }
    }

    void OnSquadInfoReceived(ISFSObject result)
    {
        // When success is false nothing is updated, including ContentArea, which stays in whatever
        // state it was in.
        if (result.GetBool("success"))
        {
            this.squadData = new SquadData(result);
            // Join requests are read from the reply into SquadRequest objects and added to the
            // list of the squadData built on the previous line.
            foreach(ISFSObject squadRequestData in result.GetSFSArray("squadRequests"))
            {
                var request = new SquadRequest();
                request.SquadId = this.squadId;
                request.UserId = squadRequestData.GetInt("userId");
                request.IsOnline = squadRequestData.GetBool("isOnline");
                request.UserRank = squadRequestData.GetInt("userRank");
                request.FlagId = squadRequestData.GetInt("flagId");
                request.AvatarId = squadRequestData.GetInt("avatarId");
                request.UserName = squadRequestData.GetUtfString("username");
                request.Score = squadRequestData.GetInt("score");
                squadData.SquadRequests.Add(request);
            }

            EditSquadPanelController.squadData = squadData;

            this.SquadNameText.text = squadData.SquadName;
            this.inputSquadName.text = squadData.SquadName;
            this.SquadDescriptionText.text = squadData.Description;
            this.InputSquadDescription.text = squadData.Description;
            // The key is built from the type; an unknown type leaves it as the bare prefix, which
            // is still passed to the translator.
            string translationKey = "Squad/";
            switch (squadData.SquadType)
            {
                case Constants.SQUAD_TYPE_PUBLIC:
                    translationKey += "type_public";
                    break;
                case Constants.SQUAD_TYPE_MODERATED:
                    translationKey += "type_moderated";
                    break;
                case Constants.SQUAD_TYPE_PRIVATE:
                    translationKey += "type_private";
                    break;
            }
            SquadTypeText.text = LocalizationManager.GetTranslation(translationKey);
            SquadEmblem.sprite = IconRepository.Instance.GetEmblemIcon(squadData.Emblem);
            // An award id of 0 means no award: the image is hidden. Any other id is used as an
            // index into SquadAwards.
            if (squadData.DisplayedAward == 0)
            {
                this.SquadAward.gameObject.SetActive(false);
            }
            else
            {
                this.SquadAward.gameObject.SetActive(true);
                this.SquadAward.sprite = SO.Database.Asset.SquadAwards[squadData.DisplayedAward].Image;
            }
            
            this.SquadEmblemSettingsPanel.sprite = IconRepository.Instance.GetEmblemIcon(squadData.Emblem);
            // The settings-panel copy turns off the Image component itself rather than its
            // GameObject.
            this.SquadAwardSettingsPanel.enabled = squadData.DisplayedAward > 0;
            if (squadData.DisplayedAward > 0)
            {
                this.SquadAwardSettingsPanel.sprite = SO.Database.Asset.SquadAwards[squadData.DisplayedAward].Image;
            }
            

            this.WeeklyScoreDisplay.text = squadData.WeeklyScore.ToString();
            this.TotalScoreDisplay.text = squadData.TotalScore.ToString();
            
            // destroy existing requests
            for (int i = 0; i < RequestsScrollView.content.childCount; i++)
            {
                // Unity's Destroy is deferred to the end of the frame, so childCount does not
                // shrink during the loop and every old entry is removed; the new entries added
                // below are not affected.
                Destroy(RequestsScrollView.content.GetChild(i).gameObject);
            }

            foreach (SquadRequest request in squadData.SquadRequests)
            {
                // Copied into a local so each entry's accept and decline callbacks hold the id of
                // their own request.
                int userId = request.UserId;
                var requestObject = GameObject.Instantiate(RequestEntryPrefab, RequestsScrollView.content);
                requestObject.GetComponent<SquadRequestEntry>().OnAccept = () =>
                {
                    // a member of the squad approves the request
                    serverConnector.AcceptJoinRequest(SmartFoxConnection.LoggedInUser.Squad, userId, response =>
                    {
                        // refresh members list and request list when done
                        GetSquadInfoFromServer();
                    });
                };
                requestObject.GetComponent<SquadRequestEntry>().OnDecline = () =>
                {
                    Debug.Log("Squad " + SmartFoxConnection.LoggedInUser.Squad + ", User " + userId);
                    // a member of the squad rejects the request
                    serverConnector.RejectJoinRequest(SmartFoxConnection.LoggedInUser.Squad, userId, response =>
                    {
                        // refresh members list and request list when done
                        GetSquadInfoFromServer();
                    });
                };
                requestObject.GetComponent<SquadRequestEntry>().SetupRequestData(request);
            }

            // Shared by the donation and member-edit entries so that a click opens that user's
            // info panel.
            Action<int> onSelectUser = (int userId) =>
            {
                menuController.DisplayUserInfoPanel(userId);
            };

            Action<int> onKickUser = (int userId) =>
            {
                // The kick runs only after the user confirms. The cancel callback is empty, and a
                // failed response leaves the list unchanged.
                menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Squad/msg_confirm_delete"), () =>
                {
                    serverConnector.KickSquadMember(userId, response =>
                    {
                        if (response.GetBool("success"))
                        {
                            GetSquadInfoFromServer();
                        }
                    });
                }, () =>
                {
                });
            };

            // Rank changes ask for confirmation first. Promoting someone to commander asks a
            // second time, and the request is sent only after both dialogs are accepted.
            Action<int, int> onChangeRank = (int userId, int newRank) =>
            {
                Action sendChangeRankRequest = () =>
                {
                    // The rank popup closes as soon as the request is sent, before the server
                    // answers.
                    PopupSelectSquadRank.gameObject.SetActive(false);
                    serverConnector.ChangeSquadMemberRank(userId, newRank, response =>
                    {
                        if (response.GetBool("success"))
                        {
                            // After a commander handover the logged-in user's cached profile is
                            // reloaded, so the user info shown in the menu is refreshed.
                            if (newRank == Constants.SQUAD_RANK_COMMANDER)
                            {
                                serverConnector.ReloadProfileInfo(() =>
                                {
                                    menuController.UpdateCurrentUserInfo();
                                });
                            }
                            GetSquadInfoFromServer();
                            // Runs on the squadData and cached rank already held, so buttons
                            // follow any newer data only when the next reply is handled.
                            DisplayPermittedActions();
                        }
                    });
                };
                menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Squad/msg_confirm_change_rank"), () =>
                {
                    if (newRank == Constants.SQUAD_RANK_COMMANDER)
                    {
                        menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Squad/msg_confirm_change_rank_commander"), () =>
                        {
                            sendChangeRankRequest();
                        }, () =>
                        {
                        });
                    }
                    else
                    {
                        sendChangeRankRequest();
                    }
                }, () =>
                {
                });
            };

            // The dropdown receives the squad type as it comes from the server; OnSquadTypeChanged
            // adds one to the dropdown value when it sends a change.
            this.DropdownSquadType.value = squadData.SquadType;

            // destroy existing donations
            for (int i = 0; i < SquadDonationsScrollView.content.childCount; i++)
            {
                Destroy(SquadDonationsScrollView.content.GetChild(i).gameObject);
            }
            for (int i = 0; i < SquadDonationsTotalScrollView.content.childCount; i++)
            {
                Destroy(SquadDonationsTotalScrollView.content.GetChild(i).gameObject);
            }

            foreach (SquadDonation donation in squadData.SquadDonations)
            {
                var memberObject = GameObject.Instantiate(SquadDonationEntryPrefab, SquadDonationsScrollView.content);
                memberObject.GetComponent<SquadDonationEntry>().OnSelect = onSelectUser;
                memberObject.GetComponent<SquadDonationEntry>().DisplayDonationInfo(donation);
            }

            foreach (SquadDonationTotal donation in squadData.SquadDonationsTotal)
            {
                var memberObject = GameObject.Instantiate(SquadDonationTotalEntryPrefab, SquadDonationsTotalScrollView.content);
                memberObject.GetComponent<SquadDonationTotalEntry>().OnSelect = onSelectUser;
                memberObject.GetComponent<SquadDonationTotalEntry>().DisplayDonationInfo(donation);
            }

            // destroy existing members
            for (int i = 0; i < MembersScrollView.content.childCount; i++)
            {
                Destroy(MembersScrollView.content.GetChild(i).gameObject);
            }
            for (int i = 0; i < SquadMembersEditScrollView.content.childCount; i++)
            {
                Destroy(SquadMembersEditScrollView.content.GetChild(i).gameObject);
            }
            
            // Incremented before use, so positions start at 1. For example, three members get 1, 2
            // and 3.
            int index = 0;
            foreach (SquadMember member in squadData.SquadMembers)
            {
                index++;
                var memberObject = GameObject.Instantiate(MemberEntryPrefab, MembersScrollView.content);
                memberObject.GetComponent<SquadMemberEntry>().SquadController = this;
                memberObject.GetComponent<SquadMemberEntry>().userId = member.UserId;
                memberObject.GetComponent<SquadMemberEntry>().SetupMemberData(member, index);
                
                // Edit rows are built only for vice commander rank and above, so for other users
                // the edit list stays empty after the old rows are destroyed.
                if (SmartFoxConnection.LoggedInUser.SquadRank >= Constants.SQUAD_RANK_VICE_COMMANDER)
                {
                    var memberEditObject = GameObject.Instantiate(SquadMemberEditEntryPrefab, SquadMembersEditScrollView.content);
                    memberEditObject.GetComponent<SquadMemberEditEntry>().OnSelect = onSelectUser;
                    memberEditObject.GetComponent<SquadMemberEditEntry>().OnChangeRank = onChangeRank;
                    memberEditObject.GetComponent<SquadMemberEditEntry>().OnKick = onKickUser;
                    memberEditObject.GetComponent<SquadMemberEditEntry>().DisplayMemberInfo(member, index);
                }
            }

            // The online count comes straight from the reply and is not stored in squadData.
            SquadMembersOnlineCountText.text = LocalizationManager.GetTranslation("Common Words/online") + ": " + result.GetInt("membersOnline");
            // Shown as members over capacity, for example 12/20.
            SquadMemberCountText.text = squadData.MembersCount + "/" + squadData.MaxMembers;

            // Buttons are updated only after squadData is replaced, because their visibility
            // depends on member count and squad type.
            this.DisplayPermittedActions();
            this.ContentArea.SetActive(true);
        }
    }

    public void GetSquadInfoFromServer()
    {
        // The reply goes to OnSquadInfoReceived; unlike DisplaySquadInfo, this does not hide the
        // content first, so a refresh keeps the old view visible until the reply is drawn.
        serverConnector.GetSquadInfo(this.squadId, this.OnSquadInfoReceived);
    }

    public void GetSquadMembersFromServer()
    {
        // Members are fetched separately, and the reply is handed to OnSquadMembersReceived.
        serverConnector.GetSquadMembers(this.squadId, this.OnSquadMembersReceived);
    }

    public void OnJoin()
    {
        // An invite takes priority over squad type, as in DisplayPermittedActions, so an invite to
        // a private squad can still be accepted.
        if (SmartFoxConnection.LoggedInUser.HasSquadInvite(this.squadId))
        {
            menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Squad/msg_confirm_join"), () =>
            {
                serverConnector.AcceptInvite(squadId, result =>
                {
                    if (result.GetBool("success"))
                    {
                        // After a successful join the profile is reloaded first, so the cached
                        // squad and rank are current when the squad view is redrawn.
                        serverConnector.ReloadProfileInfo(() =>
                        {
                            menuController.UpdateCurrentUserInfo();
                            DisplaySquadInfo();
                        });
                    }
                });
            }, () =>
            {
            });
            return;
        }

        switch (this.squadData.SquadType)
        {
            case Constants.SQUAD_TYPE_PUBLIC:
                menuController.DisplayConfirmationDialog(LocalizationManager.GetTranslation("Squad/msg_confirm_join"), () =>
                {
                    serverConnector.JoinSquad(squadId, result =>
                    {
                        if (result.GetBool("success"))
                        {
                            serverConnector.ReloadProfileInfo(() =>
                            {
                                menuController.UpdateCurrentUserInfo();
                                DisplaySquadInfo();
                            });
                        }
                    });
                }, () =>
                {
                });
                break;

            case Constants.SQUAD_TYPE_MODERATED:
                // A repeat request is not sent while one is pending for this squad; the button
                // then shows the awaiting-approval label.
                if (!SmartFoxConnection.LoggedInUser.HasSquadRequest(this.squadId))
                {
                    this.serverConnector.RequestJoinSquad(this.squadId, (result) =>
                    {
                        if (result.GetBool("success"))
                        {
                            this.menuController.DisplayInformationMessage(LocalizationManager.GetTranslation("Squad/msg_request_sent"));
                            this.serverConnector.ReloadProfileInfo(() =>
                            {
                                this.menuController.UpdateCurrentUserInfo();
                                this.DisplaySquadInfo();
                            });
                        }
                    });
                }
                break;

            case Constants.SQUAD_TYPE_PRIVATE:
                // you can't do anything. private squads are closed
                break;

            default:
                Debug.LogError("Unknown squad type: " + squadData.SquadType);
                break;
        }
        
    }

    public void OnLeave()
    {
        // Same rule as the grey Leave tint: a commander must hand over command before leaving
        // while other members remain. For example, three members and commander rank gives the
        // error and no request.
        if (squadData.MembersCount > 1 && (SmartFoxConnection.LoggedInUser.SquadRank == Constants.SQUAD_RANK_COMMANDER))
        {
            menuController.DisplayErrorMessage("Как командир отряда, вы не можете его покидать, пока в нем есть другие игроки. Назначьте другого члена своего отряда командиром.");
            return;
        }

        Action sendLeaveSquadRequest = () =>
        {
            serverConnector.LeaveSquad(result =>
            {
                if (result.GetBool("success"))
                {
                    // When the squad has only one member, leaving removes the last member, so the
                    // menu switches back to the main panel before the profile reload.
                    if (squadData.MembersCount == 1)
                    {
                        menuController.SwitchToMainMenuPanel();
                    }
                    
                    serverConnector.ReloadProfileInfo(() =>
                    {
                        menuController.UpdateCurrentUserInfo();
                        DisplaySquadInfo();
                    });
                }
            });
        };

        // The two branches differ only in the confirmation text: the last member gets a separate
        // warning.
        if (squadData.MembersCount > 1)
        {
            menuController.DisplayConfirmationDialog("Вы уверены, что хотите покинуть отряд?", () =>
            {
                sendLeaveSquadRequest();
            }, () =>
            {

            });
        }
        else
        {
            menuController.DisplayConfirmationDialog("ВНИМАНИЕ - Отряд без участников будет расформирован! Вы действительно уверены, что хотите покинуть отряд?", () =>
            {
                sendLeaveSquadRequest();
            }, () =>
            {

            });
        }
        
    }

    public void EditSquadType()
    {
        // A new OnSelect handler is set on each call, replacing the previous one, so only the
        // latest handler runs.
        PopupSelectSquadType.OnSelect = (int squadType) =>
        {
            PopupSelectSquadType.gameObject.SetActive(false);
            // EditSquad takes every squad field, so each edit resends the current values and
            // changes only the one being edited.
            serverConnector.EditSquad(squadData.SquadId, squadData.SquadName, squadData.Description, 
                squadData.Emblem, squadData.DisplayedAward, squadType, result =>
            {
                if (result.GetBool("success"))
                {
                    GetSquadInfoFromServer();
                }
            });
        };
        PopupSelectSquadType.gameObject.SetActive(true);
    }

    public void OnSquadTypeChanged()
    {
        // The dropdown index is shifted by one before sending. For example, index 0 is sent as
        // type 1.
        int newSquadType = DropdownSquadType.value + 1;
        serverConnector.EditSquad(squadData.SquadId, squadData.SquadName, squadData.Description, 
                squadData.Emblem, squadData.DisplayedAward, newSquadType, result =>
            {
                if (result.GetBool("success"))
                {
                    GetSquadInfoFromServer();
                }
            });
    }

    public void EditSquadEmblem()
    {
        ComponentGetter.Instance.PopupSelectSquadIcon.DisplayIconList();
        ComponentGetter.Instance.PopupSelectSquadIcon.SelectIconById(this.squadData.Emblem);
        ComponentGetter.Instance.PopupSelectSquadIcon.OnSelect = (emblemId) =>
        {
            ComponentGetter.Instance.PopupSelectSquadIcon.gameObject.SetActive(false);
            // The emblem and award edits both send squadData.SquadType + 1 as the type together
            // with the changed value.
            serverConnector.EditSquad(squadData.SquadId, squadData.SquadName, squadData.Description,
                emblemId, squadData.DisplayedAward, squadData.SquadType + 1, result =>
                {
                    if (result.GetBool("success"))
                    {
                        GetSquadInfoFromServer();
                    }
                });
        };
        ComponentGetter.Instance.PopupSelectSquadIcon.gameObject.SetActive(true);
    }

    public void EditSquadAward()
    {
        // The award list is built from squadData, and the current award is preselected.
        ComponentGetter.Instance.PopupSelectSquadAward.DisplayAwardList(squadData);
        ComponentGetter.Instance.PopupSelectSquadAward.SelectIconById(this.squadData.DisplayedAward);
        ComponentGetter.Instance.PopupSelectSquadAward.OnSelect = (emblemId) =>
        {
            ComponentGetter.Instance.PopupSelectSquadAward.gameObject.SetActive(false);
            serverConnector.EditSquad(squadData.SquadId, squadData.SquadName, squadData.Description,
                squadData.Emblem, emblemId, squadData.SquadType + 1, result =>
                {
                    if (result.GetBool("success"))
                    {
                        GetSquadInfoFromServer();
                    }
                });
        };
        ComponentGetter.Instance.PopupSelectSquadAward.gameObject.SetActive(true);
    }

    public void EditSquadDescription()
    {
        // The description is read from the input field when this runs; an empty text is sent as it
        // is.
        serverConnector.EditSquad(squadData.SquadId, squadData.SquadName, InputSquadDescription.text,
            squadData.Emblem, squadData.DisplayedAward, squadData.SquadType + 1, result =>
            {
                if (result.GetBool("success"))
                {
                    GetSquadInfoFromServer();
                }
            });
    }

    public void EditSquadName()
    {
        // An empty name is ignored and no request is sent.
        if (this.inputSquadName.text.Length > 0)
        {
            // The name is captured before the request, so the value cached on success is the one
            // that was sent, even if the field is edited in the meantime.
            string newName = this.inputSquadName.text;
            serverConnector.EditSquad(squadData.SquadId, newName, squadData.Description,
                squadData.Emblem, squadData.DisplayedAward, squadData.SquadType + 1, result =>
                {
                    if (result.GetBool("success"))
                    {
                        GetSquadInfoFromServer();
                        // The cached squad name is updated only after the server accepts the
                        // change, with the name that was sent.
                        SmartFoxConnection.LoggedInUser.SquadName = newName;
                        // Uses the static Instance rather than the menuController field.
                        MainMenuController.Instance.UpdateCurrentUserInfo();
                    }
                });
        }
    }

    public void OnEdit()
    {
        // This panel is hidden first, and the edit form gets the squadData from the last fetch
        // before it is shown.
        this.gameObject.SetActive(false);
        EditSquadController.squadData = this.squadData;
        EditSquadController.gameObject.SetActive(true);
    }

    public void OnMemberSelected(int userId)
    {
        // This panel is hidden before the user's info panel opens.
        this.gameObject.SetActive(false);
        this.menuController.DisplayUserInfoPanel(userId);
    }
}

/*
 * Edits an existing squad's name, description, emblem and type. Each enable refills the fields
 * from squadData and rebuilds the emblem strip from all server emblems. It also shows the Disabled
 * overlay for members below vice commander rank. Emblem tiles call SelectEmblem, which updates
 * SelectedEmblem and the Save button state. Saving asks for confirmation and sends the edit, then
 * reloads the profile before reopening the squad info panel.
 */
using I2.Loc;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class EditSquadFormController : MonoBehaviour
{
	public MainMenuController menuController;
	public MainMenuServerConnector serverConnector;
	public SquadData squadData;
	public Image SquadEmblem;
	public InputField SquadName;
	public InputField SquadDescription;
	public Dropdown SquadTypeDropdown;
	public GameObject Disabled;
	/// <summary>
	/// Emblem id that Save sends; it starts as the squad's current emblem and changes through tile
	/// clicks.
	/// </summary>
	public int SelectedEmblem;

	public ScrollRect EmblemScrollView;
    public GameObject EditSquadEmblemEntryPrefab;

    public Button ButtonSave;
    public Color SaveButtonEnabledColor = new Color(1, 0.8f, 0);
    public Color SaveButtonDisabledColor = new Color(0.6f, 0.6f, 0.6f);

	void OnEnable()
    {
        InitEmblemSelector();
		SquadName.text = squadData.SquadName;
		SquadDescription.text = squadData.Description;
		// The stored type is already 0-based (SquadData takes 1 off the server's type), as the
		// dropdown is; saving adds the 1 back.
		SquadTypeDropdown.value = squadData.SquadType;
		
		Disabled.SetActive(SmartFoxConnection.LoggedInUser.SquadRank < Constants.SQUAD_RANK_VICE_COMMANDER);
	}

    public void UpdateSaveButton()
    {
        // Called from SelectEmblem after every tile click, so the button follows the latest emblem
        // choice.
        if (CanUpdateSquadData())
        {
            ButtonSave.interactable = true;
        }
        else
        {
            ButtonSave.interactable = false;
        }
    }

    public bool CanUpdateSquadData()
    {
	    // Any one field that differs from the stored squad data counts as a change; the type is
	    // compared 0-based on both sides.
	    var hasChanges = SquadName.text != squadData.SquadName
                         || SquadDescription.text != squadData.Description
                         || SelectedEmblem != squadData.Emblem
                         || SquadTypeDropdown.value != squadData.SquadType;
        // Picking a locked emblem keeps Save disabled even though it differs from the stored one.
        var userOwnsEmblem = SmartFoxConnection.LoggedInUser.Emblems.Contains(SelectedEmblem);

        return hasChanges && userOwnsEmblem;
    }

	public void InitEmblemSelector()
    {
        // Resetting the selection here means a reopened form drops any unsaved emblem pick.
        SelectedEmblem = squadData.Emblem;
        // remove old content
        for (int i = 0; i < EmblemScrollView.content.childCount; i++)
        {
            // Destroy takes effect only at the end of the frame, so childCount stays fixed and the
            // index walk reaches every old tile.
            Destroy(EmblemScrollView.content.GetChild(i).gameObject);
        }
        var currentPos = 0;
        var displayedEntryCount = 0;
		foreach (var emblem in SmartFoxConnection.ServerData.Emblems.Values)
		{
            var go = Instantiate(EditSquadEmblemEntryPrefab, EmblemScrollView.content);
            var controller = go.GetComponent<EditSquadEmblemEntry>();
            controller.controller = this;
            controller.SetupEmblemData(emblem.EmblemId);
            if (emblem.EmblemId == SelectedEmblem)
            {
                controller.MarkSelected(true);
                // Index of the current emblem's tile among the tiles created so far.
                currentPos = displayedEntryCount;
            }
            displayedEntryCount++;
		}
        // Scrolls in proportion to the selected tile's position: the tile at index 5 of 20 gives
        // 0.25.
        EmblemScrollView.horizontalNormalizedPosition = (float)currentPos/displayedEntryCount;
    }

    public void SelectEmblem(int emblemId)
    {
        //deselect all
		for (var i = 0; i < EmblemScrollView.content.childCount; i++)
		{
			EmblemScrollView.content.GetChild(i).GetComponent<EditSquadEmblemEntry>().MarkSelected(false);
		}
        //select current
        SelectedEmblem = emblemId;
        UpdateSaveButton();
    }

    public void OnSave()
    {
		menuController.DisplayConfirmationDialog("Вы уверены, что хотите внести изменения в свой отряд?", 
			()=>{
				// The type goes back to the server 1-based. DisplayedAward is passed through
				// unchanged, so this form never edits it.
				serverConnector.EditSquad(squadData.SquadId, SquadName.text, SquadDescription.text, SelectedEmblem, squadData.DisplayedAward, SquadTypeDropdown.value + 1, 
					(result) =>
					{
						if (result.GetBool("success"))
						{
							serverConnector.ReloadProfileInfo(() =>
							{
								menuController.UpdateCurrentUserInfo();
								// Runs only after the profile reload finishes, so the info panel
								// opens on fresh data.
								menuController.DisplaySquadInfoPanel(squadData.SquadId);
							});
						}
						else if (result.ContainsKey("errorMessage"))
						{
							menuController.DisplayErrorMessage(result.GetUtfString("errorMessage"));
						}
					});
			}, 
			() =>
			{
				//back button pressed
			});

    }
}

/*
 * Switches which main menu panel is visible, keeping one current panel plus a history list and an
 * optional overlay so that back navigation can return to the right screen. OpenPanel hides the
 * current panel, shows the new one, sets the 3D character's visibility for it and records it in
 * the history. OpenPanelWitoutClosingCurrent stacks a panel over the current one and remembers the
 * one beneath in prevPanel. BackStepMenu unwinds in a fixed order: a one-shot OnGoBack handler,
 * then the overlay, then the history, then a per-panel fallback. Leaving a game room panel asks
 * the server connector to leave the room.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuSwitcher : MonoBehaviour
{
    /// <summary>
    /// Filled lazily by Instance from the scene, not in Awake.
    /// </summary>
    private static MainMenuSwitcher _instance;
    /// <summary>
    /// Ordered list without duplicates, because both open methods check Contains before adding.
    /// BackStepMenu returns to its last entry.
    /// </summary>
    private List<GameObject> panelHistory = new List<GameObject>();

    public static MainMenuSwitcher Instance
    {
        get
        {
            // A destroyed Unity object compares equal to null, so a stale reference also triggers
            // a new scene lookup.
            if (_instance == null)
            {
                _instance = FindObjectOfType<MainMenuSwitcher>();
            }

            return _instance;
        }
    }

    [Header("3D Model of character")]
    public GameObject playerCharacter3D;

    /// <summary>
    /// Taken from playerCharacter3D in Awake, so playerCharacter3D must be assigned before the
    /// scene starts.
    /// </summary>
    private MainMenuCharacterModel characterModel;

    [Header("Backgrounds")]
    public GameObject mainMenuBackground;
    public GameObject additionalBackground;

    public GameObject mainMenuPanel;
    public GameObject achivementsPanel;
    public GameObject chatPanel;
    public GameObject settingsPanel;
    public List<GameObject> eventPanels;
    public GameObject selectFightModePanel;
    public GameObject duelGameRoomPanel;
    public GameObject partyGameRoomPanel;
    public GameObject profilePanel;
    public GameObject squadPanel;
    public GameObject searchSquadPanel;
    public GameObject createSquadPanel;
    public GameObject arsenalInfoPanel;
    public GameObject weaponPanel;
    public GameObject weaponsList;
    public GameObject armorPanel;
    public GameObject armorList;
    public GameObject upgradeWeaponPanel;
    public GameObject accessoriesPanel;
    public GameObject dailyMissionsPanel;
    public GameObject shopPanel;
    public MainMenuController mmController;

    /// <summary>
    /// One-shot handler: BackStepMenu invokes it instead of navigating, then clears it.
    /// </summary>
    public Action OnGoBack;
    public Action OnPartyRoomEnter;
    public Action OnPartyRoomLeave;

    MainMenuServerConnector serverConnector;
    private GameObject currentPanel;
    /// <summary>
    /// Set only by OpenPanelWitoutClosingCurrent, to the panel that stays visible beneath the
    /// overlay.
    /// </summary>
    private GameObject prevPanel;

    private void Awake()
    {
        characterModel = playerCharacter3D.GetComponent<MainMenuCharacterModel>();
        serverConnector = FindObjectOfType<MainMenuServerConnector>();
    }

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // A panel opened by another script before Start is kept instead of being replaced by the
        // main menu.
        if (currentPanel == null)
        {
            OpenMainMenu();
        }
    }

    private void Update()
    {
    }

    public void OpenMainMenu()
    {
        playerCharacter3D.SetActive(true);
        OpenPanel(mainMenuPanel);
    }

    /// <summary>
    /// BackStepMenu uses this when it restores a panel from the history, and it only ever turns the
    /// character on.
    /// </summary>
    public bool ShouldDisplayCharacterModelInPanel(GameObject panel)
    {
        if (panel == mainMenuPanel ||
            panel == arsenalInfoPanel ||
            panel == armorPanel)
        {
            return true;
        }

        return false;
    }

    public void OpenPanel(GameObject panelToOpen)
    {
        // An open overlay is closed first through a back step, so the panel beneath it becomes
        // current and is hidden below. If OnGoBack is set, that handler runs instead and prevPanel
        // stays as it is.
        if (prevPanel != null)
        {
            BackStepIfPrev();
        }

        if (currentPanel == duelGameRoomPanel)
        {
            serverConnector.LeaveGameRoom();
        }

        if (currentPanel != null)
        {
            currentPanel.SetActive(false);
        }

        currentPanel = panelToOpen;

		// Most panels hide the character. Armor forces it on. Arsenal and any panel not listed
		// here, such as the main menu or chat, leave its state unchanged.
		if (eventPanels.Contains(currentPanel) ||
		    currentPanel == squadPanel ||
		    currentPanel == createSquadPanel)
		{
			playerCharacter3D.SetActive(false);
		}
		else if (currentPanel == searchSquadPanel)
		{
			playerCharacter3D.SetActive(false);
		}
		else if (currentPanel == profilePanel)
		{
			playerCharacter3D.SetActive(false);
		}
		else if (currentPanel == arsenalInfoPanel)
		{
		}
		else if (currentPanel == weaponPanel)
		{
			playerCharacter3D.SetActive(false);
		}
		else if (currentPanel == armorPanel)
		{
			playerCharacter3D.SetActive(true);
		}
		else if (currentPanel == shopPanel)
		{
			playerCharacter3D.SetActive(false);
		}
		else if (currentPanel == selectFightModePanel ||
		         currentPanel == duelGameRoomPanel ||
		         currentPanel == partyGameRoomPanel)
		{
			playerCharacter3D.SetActive(false);
		}
		else if (currentPanel == settingsPanel)
		{
			playerCharacter3D.SetActive(false);
		}

        currentPanel.SetActive(true);

        // Passing true lets the rotator be found even while it is inactive. Touch rotation is
        // enabled only on the main menu.
        playerCharacter3D.GetComponentInChildren<TouchControlModelRotator>(true).RotationActive = currentPanel == mainMenuPanel;
        
        // A panel that is already in the history keeps its earlier position. For example, opening
        // main again with history [main, arsenal] leaves that list unchanged.
        if (!panelHistory.Contains(currentPanel))
        {
            panelHistory.Add(currentPanel);
        }
    }

    /// <summary>
    /// The overlay itself is never added to the history. Of the possible overlays, only the shop
    /// and the map selection panel hide the character.
    /// </summary>
    public void OpenPanelWitoutClosingCurrent(GameObject panelToOpen)
    {
        if (!panelHistory.Contains(currentPanel))
        {
            panelHistory.Add(currentPanel);
        }

        prevPanel = currentPanel;
        currentPanel = panelToOpen;
        if (currentPanel == shopPanel || currentPanel == ComponentGetter.Instance.PanelSelectMap)
        {
            playerCharacter3D.SetActive(false);
        }

        currentPanel.SetActive(true);
    }

    public void BackStepIfPrev()
    {
        // Unity's bool conversion is false both for null and for a destroyed object.
        if (prevPanel)
        {
            BackStepMenu();
        }
    }

    public void BackStepMenu()
    {
        if (OnGoBack != null)
        {
            OnGoBack();
            OnGoBack = null;
            return;
        }

        if (currentPanel == mainMenuPanel)
        {
            // A back step from the main menu exits the game through the controller.
            mmController.ExitFromGame();
            return;
        }

        currentPanel.SetActive(false);

        // With history [main, arsenal] and the shop opened over arsenal, back hides the shop and
        // makes arsenal current. It also removes arsenal, leaving [main].
        if (prevPanel)
        {
            currentPanel = prevPanel;
            if ((currentPanel != mainMenuPanel))
            {
                panelHistory.Remove(currentPanel);
            }

            prevPanel = null;
        }
        else if (panelHistory.Count > 0)
        {
            // The panel being closed is dropped from the history. Closing armor rebuilds the model
            // from the local user, and closing a game room leaves it on the server.
            if (currentPanel != mainMenuPanel)
            {
                panelHistory.Remove(currentPanel);
                if (currentPanel == armorPanel)
                {
                    characterModel.BuildCharacterModelFromLocalUser();
                }
                else if (currentPanel == duelGameRoomPanel || currentPanel == partyGameRoomPanel)
                {
                    serverConnector.LeaveGameRoom();
                }
            }

            // With history [main, arsenal, armor], back from armor removes armor and makes arsenal
            // current. A panel opened before Start leaves no main menu beneath it, so that back
            // empties the history and returns to the main menu.
            currentPanel = panelHistory.Count > 0 ? panelHistory[panelHistory.Count - 1] : mainMenuPanel;

            if (ShouldDisplayCharacterModelInPanel(currentPanel))
            {
                playerCharacter3D.SetActive(true);
            }
        }
        else if (currentPanel == achivementsPanel)
        {
            currentPanel = mainMenuPanel;
        }
        else if (currentPanel == profilePanel || currentPanel == squadPanel)
        {
            currentPanel = mainMenuPanel;
            playerCharacter3D.SetActive(false);
        }
        else if (eventPanels.Contains(currentPanel))
        {
            currentPanel = mainMenuPanel;
            playerCharacter3D.SetActive(false);
        }
        else if (currentPanel == chatPanel)
        {
            playerCharacter3D.SetActive(false);
            currentPanel = mainMenuPanel;
        }
        else if (currentPanel == squadPanel)
        {
            currentPanel = mainMenuPanel;
        }
        else if (currentPanel == searchSquadPanel)
        {
            playerCharacter3D.SetActive(false);
            currentPanel = mainMenuPanel;
        }
        else if (currentPanel == arsenalInfoPanel)
        {
            currentPanel = mainMenuPanel;
        }
        else if (currentPanel == weaponPanel)
        {
            playerCharacter3D.SetActive(true);
            currentPanel = arsenalInfoPanel;
        }
        else if (currentPanel == armorPanel)
        {
            playerCharacter3D.SetActive(true);
            playerCharacter3D.GetComponentInChildren<MainMenuCharacterModel>().BuildCharacterModelFromLocalUser();
            playerCharacter3D.GetComponentInChildren<MainMenuCharacterModel>().ShowFullModel();
            currentPanel = arsenalInfoPanel;
        }
        else if (currentPanel == duelGameRoomPanel || currentPanel == partyGameRoomPanel)
        {
            serverConnector.LeaveGameRoom();
            playerCharacter3D.SetActive(true);
            currentPanel = mainMenuPanel;
            mainMenuPanel.SetActive(true);
        }

        // Main and arsenal always show the full model, and reactivate the character first if it is
        // hidden.
        if (currentPanel == mainMenuPanel || currentPanel == arsenalInfoPanel)
        {
            if (!playerCharacter3D.activeSelf)
            {
                playerCharacter3D.SetActive(true);
            }

            playerCharacter3D.GetComponentInChildren<MainMenuCharacterModel>().ShowFullModel();
        }

        playerCharacter3D.GetComponentInChildren<TouchControlModelRotator>(true).RotationActive = currentPanel == mainMenuPanel;

        // Returning to a weapon or armor panel turns its list child back on.
        if (currentPanel == weaponPanel)
        {
            weaponsList.SetActive(true);
        }

        if (currentPanel == armorPanel)
        {
            armorList.SetActive(true);
        }

        // The chosen panel is shown last, after the character has been adjusted.
        currentPanel.SetActive(true);
    }

    /// <summary>
    /// Starts the model's rotation on the main menu and stops it on every other panel.
    /// </summary>
    private void SetupCharacterModelRotation()
    {
        if (currentPanel == mainMenuPanel)
        {
            characterModel.StartRotation();
        }
        else
        {
            characterModel.StopRotation();
        }
    }
}

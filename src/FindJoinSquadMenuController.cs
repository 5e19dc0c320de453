/*
 * Lists squads from the server for a search string and opens a squad's info panel when its entry
 * is clicked. Every enable fetches again with the last search, and OnSearch saves the input text
 * before fetching. A response replaces the whole list and only then shows the content area.
 */
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

public class FindJoinSquadMenuController : MonoBehaviour
{
    public InputField SearchStringInput;

    public GameObject ContentArea;
    public ScrollRect SquadsScrollView;
    public GameObject SquadEntryPrefab;

    public GameObject SquadInfoPanel;

    public MainMenuController menuController;
	public MainMenuServerConnector serverConnector;

    /// <summary>
    /// Kept across disable and enable, so reopening the menu repeats the previous search.
    /// </summary>
    public string lastSearchString = "";

    private void OnEnable()
    {
        GetSquadListFromServer(lastSearchString);
    }

    public void GetSquadListFromServer(string searchString)
    {
        // Hidden until the response arrives and the list is rebuilt.
        ContentArea.SetActive(false);
        serverConnector.GetSquadList(false, searchString, (ISFSObject sfsObject) => {
            // Destroy waits until the end of the frame, so childCount and the indices stay the
            // same while this loop runs.
            for (int i = 0; i < SquadsScrollView.content.childCount; i++)
            {
                Destroy(SquadsScrollView.content.GetChild(i).gameObject);
            }

            // One delegate is shared by every entry and gets the clicked squad's id.
            Action<int> onClickSquadEntry = (int id) =>
            {
                ViewSquadInfo(id);
            };

            foreach (SFSObject squad in sfsObject.GetSFSArray("squads"))
            {
                GameObject squadEntry = Instantiate(SquadEntryPrefab, SquadsScrollView.content);
                squadEntry.GetComponent<SquadEntryItem>().OnClick = onClickSquadEntry;
                squadEntry.GetComponent<SquadEntryItem>().DisplaySquadInfo(squad);
            }

            ContentArea.SetActive(true);
        });
    }

    public void OnSearch()
    {
        lastSearchString = SearchStringInput.text;
        GetSquadListFromServer(lastSearchString);
    }

    /// <summary>
    /// Hides this menu first, then asks the menu controller for the squad's panel.
    /// </summary>
    public void ViewSquadInfo(int squadId)
    {
        gameObject.SetActive(false);
        menuController.DisplaySquadInfoPanel(squadId);
    }
}

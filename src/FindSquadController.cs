/*
 * Searches squads on the server and lists the results. Each enable repeats the last search.
 * Changing the filter or submitting the search field sends a new request with the current filter
 * and text. The callback reads the results from the server data list stored under key 0 and
 * rebuilds the scroll view with one entry per squad. Clicking an entry hides this panel and opens
 * that squad's info panel.
 */
using DarkTonic.MasterAudio;
using I2.Loc;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class FindSquadController : MonoBehaviour {

	public InputField SearchStringInput;
	public GameObject ContentArea;
	public ScrollRect SquadsScrollView;
	public GameObject SquadEntryPrefab;
	public MainMenuController menuController;
	public MainMenuServerConnector serverConnector;
	/// <summary>
	/// Filter sent with every request. It starts on and keeps its value across enables.
	/// </summary>
	bool searchOnlyOpen = true;
	/// <summary>
	/// Stores the text of the last search, so re-enabling the panel repeats it; empty at first.
	/// </summary>
	private string lastSearchString = "";
	void OnEnable()
	{
		GetSquadListFromServer(lastSearchString);
	}

	public void GetSquadListFromServer(string searchString)
	{
		// The content stays hidden while the request runs; the callback shows it again.
		ContentArea.SetActive(false);
		serverConnector.GetSquadList(searchOnlyOpen, searchString, (result) =>
		{
		    //проверить мы или уже кого то нашли
            if (SmartFoxConnection.ServerData.UserSquads.ContainsKey(0))
            {
                //обновить Scroll Views
                Utils.RemoveChildrenFromTransform(SquadsScrollView.content);
                foreach (var squadData in SmartFoxConnection.ServerData.UserSquads[0])
                {
                    var go = GameObject.Instantiate(SquadEntryPrefab, SquadsScrollView.content);
                    var controller = go.GetComponent<SquadSearchEntryController>();
                    controller.DisplaySquadData(squadData);
                    // Copied to a local int so each click handler keeps its own squad's id.
                    var squadId = squadData.SquadId;
                    controller.OnClick = () => { ViewSquadInfo(squadId); };
                }
            }
            ContentArea.SetActive(true);
		});
	}

	public void SetSearchOnlyOpen(bool onlyOpen)
	{
		searchOnlyOpen = onlyOpen;
		// A filter change searches with the text now in the field, not the last submitted text.
		OnSearch();
	}

	public void OnSearch()
	{
		lastSearchString = SearchStringInput.text;
		GetSquadListFromServer(lastSearchString);
	}
	
	public void ViewSquadInfo(int squadId)
	{
		gameObject.SetActive(false);
		menuController.DisplaySquadInfoPanel(squadId);
	}
}

/*
 * Shows the local user's squad standing in the event, then asks the server for the full rankings
 * and rebuilds the list when the response arrives. The response handler is added on enable and
 * removed on disable, so a hidden panel doesn't react to responses. Clicking a row opens that
 * squad's info panel.
 */
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SquadEventRankingsController : MonoBehaviour
{
    public GameObject LoggedInUserSquadRanking;
    public Text Ranking;
    public Image Emblem;
    public Text Name;
    public Text Score;

    public GameObject ContentArea;
    public ScrollRect EventRankingsScrollView;
    public GameObject SquadEventRankingItemPrefab;

	public MainMenuController menuController;
	public MainMenuServerConnector serverConnector;

    private void OnEnable()
    {
        DisplayLoggedInUserSquadRanking();
		// Subscribes before sending the request, so the response can't come back before the
		// handler is in place.
		serverConnector.getSquadEventRankingsCallback += DisplaySquadRankings;
        ContentArea.SetActive(false);
		serverConnector.GetSquadEventRankings();
    }

    /// <summary>
    /// Removes the handler added in OnEnable; without it, each enable would add another handler and
    /// rebuild the list once for each.
    /// </summary>
    private void OnDisable()
    {
        serverConnector.getSquadEventRankingsCallback -= DisplaySquadRankings;
    }

    private void DisplayLoggedInUserSquadRanking()
    {
        // A squad id above zero means the user is in a squad; otherwise the summary row is hidden.
        if (SmartFoxConnection.LoggedInUser.Squad > 0)
        {
            LoggedInUserSquadRanking.SetActive(true);
            // A rank of zero or less means no rank yet and is shown as "-".
            Ranking.text = SmartFoxConnection.LoggedInUser.SquadEventRank > 0 ? SmartFoxConnection.LoggedInUser.SquadEventRank.ToString() : "-";
            Emblem.sprite = IconRepository.Instance.GetEmblemIcon(SmartFoxConnection.LoggedInUser.SquadEmblem);
            Name.text = SmartFoxConnection.LoggedInUser.SquadName;
            Score.text = SmartFoxConnection.LoggedInUser.SquadEventScore.ToString();
        }
        else
        {
            LoggedInUserSquadRanking.SetActive(false);
        }
    }

	private void DisplaySquadRankings(ISFSObject sfsObject)
    {
        // Destroy is deferred to the end of the frame, so the indices stay valid during the loop.
        for (int i = 0; i < EventRankingsScrollView.content.childCount; i++)
        {
            Destroy(EventRankingsScrollView.content.GetChild(i).gameObject);
        }

        Action<int> onClickSquadEntry = (int id) =>
        {
            menuController.DisplaySquadInfoPanel(id);
        };

        foreach (SFSObject squad in sfsObject.GetSFSArray("squads"))
        {
            GameObject eventRanking = Instantiate(SquadEventRankingItemPrefab, EventRankingsScrollView.content);
            eventRanking.GetComponent<SquadEventRankingItem>().OnClick = onClickSquadEntry;
            eventRanking.GetComponent<SquadEventRankingItem>().DisplaySquadInfo(squad);
        }

        ContentArea.SetActive(true);
    }
}

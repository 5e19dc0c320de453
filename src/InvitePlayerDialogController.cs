/*
 * Lists the players who can be invited, split into a friends view and a squad view. Enabling the
 * dialog selects the first tab and requests the list from the server connector. The reply clears
 * both views, sorts the players and creates one entry per player. Each entry receives this
 * controller's OnInvite, so a click passes the chosen id to whoever assigned it.
 */
using Sfs2X.Entities.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvitePlayerDialogController : MonoBehaviour
{
    public GameObject ContentArea;

    public ScrollRect InviteablePlayersFriendsView;

    public ScrollRect InviteablePlayersSquadView;

    public GameObject InvitePlayerEntryPrefab;

    public Action<int> OnInvite = (int id) => { };

    public Action OnWithdraw = () => { };

    private MainMenuServerConnector serverConnector;

    private TabsController tabsController;

    private void Awake()
    {
        serverConnector = FindObjectOfType<MainMenuServerConnector>();
        tabsController = GetComponentInChildren<TabsController>();
    }

    private void OnEnable()
    {
        tabsController.SwitchToFirstTab();
        LoadPlayersList();
    }

    public void LoadPlayersList()
    {
        // The content stays hidden while the request is pending. It is shown again once the reply
        // is handled, even when the reply reports failure.
        ContentArea.SetActive(false);
        serverConnector.GetInviteablePlayers(DisplayPlayersList);
    }

    private void DisplayPlayersList(ISFSObject sfsObject)
    {
        // Old entries are removed first so that a reload does not duplicate rows.
        Utils.RemoveChildrenFromTransform(InviteablePlayersFriendsView.content);
        Utils.RemoveChildrenFromTransform(InviteablePlayersSquadView.content);

        if (sfsObject.GetBool("success"))
        {
            List<ISFSObject> players = new List<ISFSObject>();
            foreach (ISFSObject playerInfo in sfsObject.GetSFSArray("players"))
            {
                players.Add(playerInfo);
            }

            players.Sort(
                delegate (ISFSObject a, ISFSObject b)
                {
                    // Comparing b to a puts available players (true) before unavailable ones. Ties
                    // are ordered by name with string.CompareTo.
                    int available = b.GetBool("available").CompareTo(a.GetBool("available"));
                    if (available != 0) return available;
                    return a.GetUtfString("name").CompareTo(b.GetUtfString("name"));
                }
            );

            foreach (ISFSObject playerInfo in players)
            {
                // Players flagged isFriend go to the friends view and all others go to the squad
                // view.
                ScrollRect targetView = playerInfo.GetBool("isFriend") ? InviteablePlayersFriendsView : InviteablePlayersSquadView;
                var gameObject = Instantiate(InvitePlayerEntryPrefab, targetView.content);
                // Each entry keeps the delegate it was given here, so reassigning OnInvite later
                // does not reach entries that already exist.
                gameObject.GetComponent<InvitePlayerEntry>().OnInvite = OnInvite;
                gameObject.GetComponent<InvitePlayerEntry>().DisplayPlayerInfo(playerInfo);
            }
        }
        ContentArea.SetActive(true);
    }

    public void Withdraw()
    {
        OnWithdraw();
    }
}

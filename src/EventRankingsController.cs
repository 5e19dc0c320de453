/*
 * Shows the event leaderboard. The logged-in user's own line is filled from local data right away,
 * while the full list is requested from the server and built when the reply arrives through
 * getEventRankingsCallback. The handler is attached on enable and detached on disable, and the
 * list area stays hidden until the rows are built. Tapping a row opens that user's info panel.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class EventRankingsController : MonoBehaviour
{
    public Text Ranking;
    public Image UserRank;
    public Image Avatar;
    public Text Name;
    public Text Score;

    public GameObject ContentArea;
    public ScrollRect EventRankingsScrollView;
    public GameObject EventRankingUserItemPrefab;

    public MainMenuController menuController;
    public MainMenuServerConnector serverConnector;

    private void OnEnable()
    {
        this.DisplayLoggedInUserRanking();
        serverConnector.getEventRankingsCallback += this.DisplayUserRankings;
        this.ContentArea.SetActive(false);
        serverConnector.GetEventRankings();
    }

    private void OnDisable()
    {
        serverConnector.getEventRankingsCallback -= this.DisplayUserRankings;
    }

    private void DisplayLoggedInUserRanking()
    {
        this.Ranking.text = (SmartFoxConnection.LoggedInUser.EventRank > 0) ? "" + SmartFoxConnection.LoggedInUser.EventRank : "-";
        // Rank is 1-based, and ranks beyond the icon list use the last icon: with 5 icons, rank 7
        // uses index 4.
        this.UserRank.sprite = (SmartFoxConnection.LoggedInUser.Rank <= IconRepository.Instance.RankIcons.Count) ? IconRepository.Instance.RankIcons[SmartFoxConnection.LoggedInUser.Rank - 1] : IconRepository.Instance.RankIcons[IconRepository.Instance.RankIcons.Count - 1];
        this.Avatar.sprite = IconRepository.Instance.GetAvatarIcon(SmartFoxConnection.LoggedInUser.Avatar);
        Avatar avatar = SmartFoxConnection.ServerData.Avatars[SmartFoxConnection.LoggedInUser.Avatar];
        Avatar.GetComponent<UIEffectsController>().SetUIEffectByString(avatar.Effect);
        this.Name.text = SmartFoxConnection.LoggedInUser.GetPrintName();
        this.Score.text = SmartFoxConnection.LoggedInUser.EventScore + "";
    }

    private void DisplayUserRankings(ISFSObject sfsObject)
    {
        // Destroy takes effect only after the current frame's update, so children stay in place
        // during this loop and childCount does not shrink while indexing.
        for(int i=0; i<EventRankingsScrollView.content.childCount; i++)
        {
            Destroy(EventRankingsScrollView.content.GetChild(i).gameObject);
        }
        System.Action<int> onClick = (id) =>
        {
            this.menuController.DisplayUserInfoPanel(id);
        };
        foreach(SFSObject userEntry in sfsObject.GetSFSArray("users"))
        {
            GameObject eventUserItem = Instantiate(this.EventRankingUserItemPrefab, this.EventRankingsScrollView.content);
            eventUserItem.GetComponent<EventRankingUserItem>().OnClick = onClick;
            eventUserItem.GetComponent<EventRankingUserItem>().DisplayUserInfo(userEntry);
        }
        this.ContentArea.SetActive(true);
    }
}

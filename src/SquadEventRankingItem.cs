/*
 * One clickable squad ranking row. It can be filled from two payload shapes that use different
 * keys: DisplaySquadInfo reads "name", "emblemId", "score" and "id", and DisplayTopSquadInfo reads
 * "squadName", "squadEmblem", "squadScore" and "squadId". Both store the squad id that
 * OnPointerClick passes to OnClick.
 */
using I2.Loc;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SquadEventRankingItem : MonoBehaviour, IPointerClickHandler
{
    public Text Ranking;
    public Text SquadName;
    public Image ImageEmblem;
    public Text SquadLevel;
    public Image ImageLevelIcon;
    public Text Score;
    public Image ImageCup;

    /// <summary>
    /// Starts as an empty delegate, so OnPointerClick can call it even before a list assigns a
    /// handler.
    /// </summary>
    public Action<int> OnClick = (int id) => { };

    private int squadId;

    public void DisplaySquadInfo(ISFSObject squadEntry)
    {
        gameObject.SetActive(true);

        Ranking.text = squadEntry.GetInt("ranking").ToString();
        SquadName.text = squadEntry.GetUtfString("name");
        ImageEmblem.sprite = IconRepository.Instance.GetEmblemIcon(squadEntry.GetInt("emblemId"));
        SquadLevel.text = LocalizationManager.GetTranslation("Squad/level") + " " + squadEntry.GetInt("level");
        // Levels start at 1, so level 3 uses icon index 2; at level 0 or below the icon is hidden.
        if (squadEntry.GetInt("level") > 0)
        {
            ImageLevelIcon.sprite = IconRepository.Instance.SquadLevelEmblemIcons[squadEntry.GetInt("level") - 1];
        }
        else
        {
            ImageLevelIcon.gameObject.SetActive(false);
        }
        Score.text = squadEntry.GetInt("score").ToString();
        squadId = squadEntry.GetInt("id");
        ImageCup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike DisplaySquadInfo, this doesn't activate the row, and it colours the local user's own
    /// squad.
    /// </summary>
    public void DisplayTopSquadInfo(ISFSObject squadEntry)
    {
        Ranking.text = squadEntry.GetInt("ranking").ToString();
        SquadName.text = squadEntry.GetUtfString("squadName");
        ImageEmblem.sprite = IconRepository.Instance.GetEmblemIcon(squadEntry.GetInt("squadEmblem"));
        SquadLevel.text = LocalizationManager.GetTranslation("Squad/level") + " " + squadEntry.GetInt("level");
        if (squadEntry.GetInt("level") > 0)
        {
            ImageLevelIcon.sprite = IconRepository.Instance.SquadLevelEmblemIcons[squadEntry.GetInt("level") - 1];
        }
        else
        {
            ImageLevelIcon.gameObject.SetActive(false);
        }
        Score.text = squadEntry.GetInt("squadScore").ToString();
        squadId = squadEntry.GetInt("squadId");
        ImageCup.gameObject.SetActive(false);

        // LoggedInUser.Squad holds the id of the user's squad, so a match marks that row in
        // yellow.
        if (squadId == SmartFoxConnection.LoggedInUser.Squad)
        {
            Ranking.color = Color.yellow;
            SquadName.color = Color.yellow;
            SquadLevel.color = Color.yellow;
            Score.color = Color.yellow;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick(squadId);
    }
}

using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One ranking reward tier of an event: the places it covers with their place icon. A click hands
/// the tier to OnSelect, which opens its details.
/// </summary>
public class RankingRewardItem : MonoBehaviour, IPointerClickHandler
{
    public Image ImagePlace;
    public Text TextPlaces;

    /// <summary>
    /// The default does nothing, so a click before a handler is set is harmless.
    /// </summary>
    public Action<ServerEventRankingReward> OnSelect = (reward) => { };

    private ServerEventRankingReward reward;

    public void DisplayRewardInfo(ServerEventRankingReward reward)
    {
        this.reward = reward;
        ImagePlace.sprite = GetPlaceIcon(reward.MaxRanking);
        TextPlaces.text = GetPlacesText(reward);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnSelect(reward);
    }

    /// <summary>
    /// Icon for a tier by its best place: places 1 to 3 have their own, then the top 10 and the
    /// top 100 icons.
    /// </summary>
    public static Sprite GetPlaceIcon(int place)
    {
        switch (place)
        {
            case 1: return IconRepository.Instance.Place1;
            case 2: return IconRepository.Instance.Place2;
            case 3: return IconRepository.Instance.Place3;
        }
        return place <= 10 ? IconRepository.Instance.Place10 : IconRepository.Instance.Place100;
    }

    /// <summary>
    /// "4-10" for a tier covering places 4 to 10, or the single place, e.g. "1".
    /// </summary>
    public static string GetPlacesText(ServerEventRankingReward reward)
    {
        // MaxRanking holds the best (smallest) place of the tier and MinRanking the worst.
        return reward.MaxRanking >= reward.MinRanking ? reward.MinRanking.ToString() : reward.MaxRanking + "-" + reward.MinRanking;
    }
}

/*
 * Builds the rank reference panel: ranks 1 to 40 in four groups of ten, each row with the rank
 * icon and its translated name. The rows are rebuilt when the language changes, because their text
 * is set only when they are created.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class RanksInfoController : MonoBehaviour {

	[Header("Containers"), SerializeField]
	private GameObject Newcomers;
	[SerializeField]
	private GameObject Skilled;
	[SerializeField]
	private GameObject Professionals;
	[SerializeField]
	private GameObject Elite;

	[Header("Prefabs"), SerializeField]
	private GameObject RankInfoItemPrefab;

	private void Start() {
		FillRankContainer(Newcomers, 1, 10);
		FillRankContainer(Skilled, 11, 20);
		FillRankContainer(Professionals, 21, 30);
		FillRankContainer(Elite, 31, 40);
		// Subscribes after the first fill, and OnDestroy removes the handler so a destroyed panel
		// is not rebuilt.
		LocalizationManager.OnLocalizeEvent += UpdateLocalization;
	}

	private void OnDestroy() {
		LocalizationManager.OnLocalizeEvent -= UpdateLocalization;
	}

	private void UpdateLocalization() {
		FillRankContainer(Newcomers, 1, 10);
		FillRankContainer(Skilled, 11, 20);
		FillRankContainer(Professionals, 21, 30);
		FillRankContainer(Elite, 31, 40);
	}

	private void FillRankContainer(GameObject target, int startRank, int endRank) {
		Utils.RemoveChildrenFromTransform(target.transform);
		// Counts down, so endRank becomes the first child, e.g. 20 down to 11 for Skilled;
		// translation keys look like user_rank_15.
		for(int i = endRank; i >= startRank; i--) {
			GameObject rankInfoEntry = Instantiate(RankInfoItemPrefab, target.transform);
			rankInfoEntry.GetComponentInChildren<Image>().sprite = IconRepository.Instance.GetUserRankIcon(i);
			rankInfoEntry.GetComponentInChildren<Text>().text = LocalizationManager.GetTranslation("user_rank_" + i);
		}
	}

}

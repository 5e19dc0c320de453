/*
 * Fills one enemy's UI row with its name, a health bar scaled along x, an optional rank icon from
 * the icon repository, and an avenger marker switched by a flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyDataDisplay : MonoBehaviour
{
    public void UpdateData(string name, int rankId, float scaledHealth, bool isAvengerTarget)
    {
        this.enemyName.text = name;
        this.healthBar.transform.localScale = new Vector3(scaledHealth, 1f, 1f);
        // Any rankId of -1 or below hides the rank image without looking up an icon.
        if (rankId > -1)
        {
            this.ImageRank.gameObject.SetActive(true);
            this.ImageRank.sprite = IconRepository.Instance.GetUserRankIcon(rankId);
        }
        else
        {
            this.ImageRank.gameObject.SetActive(false);
        }
        this.iconAvenger.gameObject.SetActive(isAvengerTarget);
    }

    public int playerId;

    public Text enemyName;

    public Image ImageRank;

    public Image healthBar;

    public Image iconAvenger;
}

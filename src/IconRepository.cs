/*
 * Provides sprites for avatars, emblems, ranks and VIP status through one persistent instance.
 * Start keeps the first instance, destroys later copies, and fills two name-keyed dictionaries
 * from the Icons/Avatars and Icons/Emblems resource folders. The id-based getters resolve an id to
 * an entry in SmartFoxConnection.ServerData, then look the sprite up by that entry's Name. A
 * sprite's asset name must therefore equal the server entry's name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Icon Repository
/// </summary>
public class IconRepository : MonoBehaviour
{
    public static IconRepository Instance;

    private Dictionary<string, Sprite> avatarIcons = new Dictionary<string, Sprite>();
    private Dictionary<string, Sprite> emblemIcons = new Dictionary<string, Sprite>();

    public List<Sprite> FlagIcons;
    public List<Sprite> RankIcons;
    public List<Sprite> VipIcons;
    public List<Sprite> EmblemIcons;
    public List<Sprite> SquadLevelEmblemIcons;

    //Kill stats
    public Sprite IconKill;
    //Base rewards
    [Header("Rewards")]
    public Sprite IconRewardMoney;
    public Sprite IconRewardRubies;
    public Sprite IconRewardBoosters;
    public Sprite IconRewardWheelSpins;
    //Daily rewards
    public Sprite IconDailyRewardMoney;
    public Sprite IconDailyRewardRubies;
    public Sprite IconDailyRewardBoosters;
    public Sprite IconDailyRewardWheelSpins;
    //Cups
    [Header("Cups")]
    //Individual
    public Sprite IconCupLegendGold;
    public Sprite IconCupLegendSilver;
    public Sprite IconCupLegendBronze;
    //Squad
    public Sprite IconCupSquadGold;
    public Sprite IconCupSquadSilver;
    public Sprite IconCupSquadBronze;
    //Ranking
    [Header("Event Ranking")]
    public Sprite Place1;
    public Sprite Place2;
    public Sprite Place3;
    public Sprite Place10;
    public Sprite Place100;

    /// <summary>
    /// Instance is set only when Start runs, so it is null before then.
    /// </summary>
    void Start() {
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }
        else {
            Instance = this;
        }

        DontDestroyOnLoad(gameObject);

        LoadAvatars();
        LoadEmblems();
    }

    private void LoadAvatars() {
        avatarIcons.Clear();

        Sprite[] avatars = Resources.LoadAll<Sprite>("Icons/Avatars");
        foreach(var icon in avatars)
        {
            // Dictionary.Add throws on a repeated key, so two sprites with the same name in the
            // folder stop the load.
            this.avatarIcons.Add(icon.name, icon);
        }
    }

    private void LoadEmblems() {
        emblemIcons.Clear();

        Sprite[] emblems = Resources.LoadAll<Sprite>("Icons/Emblems");
        foreach(var icon in emblems)
        {
            this.emblemIcons.Add(icon.name, icon);
        }
    }

    /// <summary>
    /// Get avatar icon by Avatar
    /// </summary>
    /// <param name="avatar">Avatar</param>
    /// <returns>Avatar icon</returns>
    public Sprite GetAvatarIcon(Avatar avatar)
    {
        return avatarIcons[avatar.Name];
    }

    /// <summary>
    /// Get avatar icon by ID
    /// </summary>
    /// <param name="avatarId">ID</param>
    /// <returns>Icon</returns>
    public Sprite GetAvatarIcon(int avatarId)
    {
        // Uses two lookups: the id selects the server's avatar entry, and that entry's Name
        // selects the sprite.
        return GetAvatarIcon(SmartFoxConnection.ServerData.Avatars[avatarId]);
    }

    /// <summary>
    /// Get emblem icon by Emblem
    /// </summary>
    /// <param name="emblem">Emblem</param>
    /// <returns>Emblem icon</returns>
    public Sprite GetEmblemIcon(Emblem emblem)
    {
        return emblemIcons[emblem.Name];
    }

    /// <summary>
    /// Get emblem icon by ID
    /// </summary>
    /// <param name="emblemId">ID</param>
    /// <returns>Icon</returns>
    public Sprite GetEmblemIcon(int emblemId)
    {
        return GetEmblemIcon(SmartFoxConnection.ServerData.Emblems[emblemId]);
    }

    /// <summary>
    /// Ranks are 1-based, so rank 1 uses index 0. Ranks past the end of the list get the last icon:
    /// with 3 icons, rank 5 gives index 4, which is at least 3, so index 2 is returned.
    /// </summary>
    public Sprite GetUserRankIcon(int userRank)
    {
        // Cap rank icon index value at highest existing icon value
        if (userRank - 1 >= this.RankIcons.Count)
        {
            return this.RankIcons[this.RankIcons.Count - 1];
        }
        else
        {
            return this.RankIcons[userRank - 1];
        }
    }

    public Sprite GetVipStatusIcon(int vipStatus)
    {
        // The VIP status is used directly as the index, so status 0 maps to the first icon.
        return this.VipIcons[vipStatus];
    }
}

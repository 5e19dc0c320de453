/*
 * Holds the game's configuration as sent by the server: costs, limits, rank and level tables, shop
 * catalogs, equipment, achievements, login rewards and live events. ServerData.Initialize reads
 * one SmartFoxServer ISFSObject key by key. It clears most collections before refilling them and
 * passes each nested object or array to the small constructor-based classes further down, such as
 * LevelReward, ServerEvent, Map and Avatar, each of which reads its own keys. Until Initialize
 * runs, the collections are empty and the numeric fields hold their defaults, and a later call
 * replaces the earlier contents. GetScoreForNextRank and GetNonVipAchievementsCount answer queries
 * from the loaded tables, and ShopItem turns an Avatar or Emblem into a common purchase record.
 */
using System;
using System.Collections.Generic;
using static Constants;
using Sfs2X.Entities.Data;

/// <summary>
/// Every field is public and is written only by Initialize and its helpers, so its values are
/// meaningful only after Initialize has run with a server payload.
/// </summary>
[Serializable]
public class ServerData
{
    /// <summary>
    /// Only serverRestartTimestamp, currentEvent and currentSquadEvent are tested with ContainsKey.
    /// Every other key is read directly, so the payload is expected to carry all of them. The
    /// collections are rebuilt in place rather than replaced, so anything holding a reference to
    /// one of these lists or dictionaries sees the new contents.
    /// </summary>
    public void Initialize(ISFSObject serverDataObject)
    {
        VersionMajor = serverDataObject.GetInt("versionMajor");
        VersionMinor = serverDataObject.GetInt("versionMinor");
        
        // A missing timestamp leaves the sentinel -1, which matches the field initializer. The
        // long from the payload is stored in a double field.
        if (serverDataObject.ContainsKey("serverRestartTimestamp"))
        {
            ServerRestartTimestamp = serverDataObject.GetLong("serverRestartTimestamp");
        }
        else
        {
            ServerRestartTimestamp = -1;
        }

        MaxEnergy = serverDataObject.GetInt("maxEnergy");
        SecondsRecoverEnergy = serverDataObject.GetInt("secondsEnergyRecharge");
        CostRecoverEnergy = serverDataObject.GetInt("costRecoverEnergy");
        CostChangeName = serverDataObject.GetInt("costChangeName");
        CostSendMessage = serverDataObject.GetInt("costSendMessage");
        MaxMessagesInChat = serverDataObject.GetInt("maxMessagesInChat");
        CostCreateSquad = serverDataObject.GetInt("costCreateSquad");
        ExpandSquadSize = serverDataObject.GetInt("expandSquadSize");
        ExpandSquadCost = serverDataObject.GetInt("expandSquadCost");
        MaxSquadMembers = serverDataObject.GetInt("maxSquadMembers");
        HoursToGiftCurrency = serverDataObject.GetInt("hoursToGiftCurrency");
        CostSpinWheel = serverDataObject.GetInt("costSpinWheel");
        RewardViewAd = serverDataObject.GetInt("rewardViewAd");
        MinRankGlobalChat = serverDataObject.GetInt("minRankGlobalChat");
        ThermalVisionDetectionTime = serverDataObject.GetFloat("thermalVisionDetectionTime");
        CostRespawn = serverDataObject.GetInt("costRespawn");
        TimerRespawn = serverDataObject.GetInt("timerRespawn");

        // Each list is cleared before it is filled, so calling Initialize again replaces entries
        // instead of appending a second copy.
        LeagueThresholds.Clear();

        // The array is copied in server order, so an element's position is its meaning in the
        // table.
        foreach (int value in serverDataObject.GetSFSArray("leagueThresholds"))
        {
            LeagueThresholds.Add(value);
        }

        DamageMultBody = serverDataObject.GetFloat("damageMultBody");
        DamageMultHead = serverDataObject.GetFloat("damageMultHead");
        DamageMultLimb = serverDataObject.GetFloat("damageMultLimb");

        PlayerRanks.Clear();

        // Element i ends up holding the score for going past rank i + 1, which is how
        // GetScoreForNextRank indexes it.
        foreach (int value in serverDataObject.GetSFSArray("playerRanks"))
        {
            PlayerRanks.Add(value);
        }

        RankRewards.Clear();

        foreach (ISFSObject sfsLevelRewardObject in serverDataObject.GetSFSArray("rankRewards"))
        {
            LevelReward levelReward = new LevelReward(sfsLevelRewardObject);
            RankRewards.Add(levelReward);
        }

        PlayerRankExtra = serverDataObject.GetInt("playerRankExtra");

        PlayerRankExtraReward = serverDataObject.GetInt("playerRankExtraReward");

        ExperienceLevels.Clear();

        foreach (int value in serverDataObject.GetSFSArray("experienceLevels"))
        {
            ExperienceLevels.Add(value);
        }

        LevelRewards.Clear();

        foreach (ISFSObject sfsLevelRewardObject in serverDataObject.GetSFSArray("levelRewards"))
        {
            LevelReward levelReward = new LevelReward(sfsLevelRewardObject);
            LevelRewards.Add(levelReward);
        }

        ISFSObject wheelOfFortuneObject = serverDataObject.GetSFSObject("wheelOfFortune");
        // A new WheelOfFortune is built on each call and replaces the previous instance rather
        // than merging slots into it.
        WheelOfFortune = new WheelOfFortune(wheelOfFortuneObject);

        SquadLevels.Clear();

        foreach (ISFSObject sfsSquadLevelObject in serverDataObject.GetSFSArray("squadLevels"))
        {
            SquadLevel squadLevel = new SquadLevel(sfsSquadLevelObject);
            SquadLevels.Add(squadLevel);
        }

        Maps.Clear();

        // Maps, and the other dictionaries below that are filled with Add, need unique ids within
        // their array. Dictionary.Add throws on a repeated key, which stops Initialize part way
        // through loading.
        foreach (ISFSObject sfsMapObject in serverDataObject.GetSFSArray("maps"))
        {
            Map map = new Map(sfsMapObject);
            Maps.Add(map.MapId, map);
        }

        Avatars.Clear();

        foreach (ISFSObject sfsAvatarObject in serverDataObject.GetSFSArray("shopAvatars"))
        {
            Avatar avatar = new Avatar(sfsAvatarObject);
            Avatars.Add(avatar.AvatarId, avatar);
        }

        Emblems.Clear();

        foreach (ISFSObject sfsEmblemObject in serverDataObject.GetSFSArray("shopEmblems"))
        {
            Emblem emblem = new Emblem(sfsEmblemObject);
            Emblems.Add(emblem.EmblemId, emblem);
        }

        Promos.Clear();

        foreach (ISFSObject sfsPromoObject in serverDataObject.GetSFSArray("shopPromos"))
        {
            Promo promo = new Promo(sfsPromoObject);
            Promos.Add(promo.PromoId, promo);
        }

        Boosters.Clear();

        foreach (ISFSObject sfsBoosterPackObject in serverDataObject.GetSFSArray("shopBoosterPacks"))
        {
            // Booster packs have no constructor that reads the payload, so their three fields are
            // copied here one by one.
            BoosterPack boosterPack = new BoosterPack();
            boosterPack.BoosterPackId = sfsBoosterPackObject.GetInt("boosterId");
            boosterPack.BoosterType = sfsBoosterPackObject.GetInt("boosterType");
            boosterPack.Amount = sfsBoosterPackObject.GetInt("amount");

            Boosters.Add(boosterPack.BoosterPackId, boosterPack);
        }

        VipStatuses.Clear();

        foreach (int value in serverDataObject.GetSFSArray("vipStatuses"))
        {
            VipStatuses.Add(value);
        }

        // The helper clears Achievements and AchievementsStageCount itself before refilling them.
        ReadAchievementsFromSFS(serverDataObject);

        VipRewards.Clear();
        foreach (ISFSObject sfsVipRewardObject in serverDataObject.GetSFSArray("vipRewards"))
        {
            VipReward vipReward = new VipReward(sfsVipRewardObject);
            VipRewards.Add(vipReward.Id, vipReward);
        }

        ShopIngameCurrency.Clear();
        foreach (ISFSObject sfsShopIngameCurrency in serverDataObject.GetSFSArray("shopIngameCurrency"))
        {
            // Currency packs and shop items are built with object initialization here, unlike the
            // classes that read their own keys in a constructor.
            ShopItemIngameCurrency shopIngameCurrency = new ShopItemIngameCurrency();
            shopIngameCurrency.CurrencyType = sfsShopIngameCurrency.GetInt("currencyType");
            shopIngameCurrency.ShopItemId = sfsShopIngameCurrency.GetInt("shopItemId");
            shopIngameCurrency.Name = sfsShopIngameCurrency.GetUtfString("name");
            shopIngameCurrency.ImageName = sfsShopIngameCurrency.GetUtfString("imageName");
            shopIngameCurrency.CurrencyWithoutBonus = sfsShopIngameCurrency.GetInt("currencyWithoutBonus");
            shopIngameCurrency.CurrencyAmount = sfsShopIngameCurrency.GetInt("currencyAmount");
            shopIngameCurrency.BonusPercent = sfsShopIngameCurrency.GetInt("bonusPercent");
            shopIngameCurrency.Cost = sfsShopIngameCurrency.GetInt("cost");

            ShopIngameCurrency.Add(shopIngameCurrency);
        }


        ShopItems.Clear();
        foreach (ISFSObject sfsShopItem in serverDataObject.GetSFSArray("shopItems"))
        {
            ShopItem shopItem = new ShopItem();
            shopItem.ShopItemGroup = sfsShopItem.GetInt("shopItemGroup");
            shopItem.ShopItemId = sfsShopItem.GetInt("shopItemId");
            shopItem.CurrencyType = sfsShopItem.GetInt("currencyType");
            shopItem.Cost = sfsShopItem.GetInt("cost");

            ShopItems.Add(shopItem);
        }

        Weapons.Clear();

        foreach (ISFSObject sfsWeaponObject in serverDataObject.GetSFSArray("weapons"))
        {
            // The dictionary key comes from weaponId in the raw object, not from a field of the
            // constructed Weapon.
            Weapons.Add(sfsWeaponObject.GetInt("weaponId"), new Weapon(sfsWeaponObject));
        }

        ShopWeapons.Clear();

        foreach (ISFSObject sfsShopWeaponObject in serverDataObject.GetSFSArray("shopWeapons"))
        {
            ShopWeapon shopWeapon = new ShopWeapon(sfsShopWeaponObject);
            ShopWeapons.Add(shopWeapon);
        }

        // Clearing the outer dictionary drops slots from any earlier load. Each helper call then
        // installs a fresh inner dictionary for its slot.
        ArmorItems.Clear();

        ReadArmorSlotFromSFS(serverDataObject, ArmorSlot.Face, "armorFace");
        ReadArmorSlotFromSFS(serverDataObject, ArmorSlot.Body, "armorBody");
        ReadArmorSlotFromSFS(serverDataObject, ArmorSlot.Head, "armorHead");
        ReadArmorSlotFromSFS(serverDataObject, ArmorSlot.Arms, "armorArms");
        ReadArmorSlotFromSFS(serverDataObject, ArmorSlot.Legs, "armorLegs");

        Accessories.Clear();

        ReadAccessorySlotFromSFS(serverDataObject, AccessorySlot.Charm, "accessoriesCharm");
        ReadAccessorySlotFromSFS(serverDataObject, AccessorySlot.Bullets, "accessoriesBullets");
        ReadAccessorySlotFromSFS(serverDataObject, AccessorySlot.Camouflage, "accessoriesCamouflage");

        // AccessoryPurchaseCount is not cleared. The indexer overwrites exactly these three slots
        // on every call.
        AccessoryPurchaseCount[AccessorySlot.Charm] = serverDataObject.GetInt("accesoryCharmCount");
        AccessoryPurchaseCount[AccessorySlot.Bullets] = serverDataObject.GetInt("accesoryBulletsCount");
        AccessoryPurchaseCount[AccessorySlot.Camouflage] = serverDataObject.GetInt("accesoryCamouflageCount");

        LoginRewards.Clear();
        // loginRewards is an array of arrays. Each inner array is the set of rewards for one day.
        foreach (ISFSArray sfsRewards in serverDataObject.GetSFSArray("loginRewards"))
        {
            var list = new List<DailyReward>();
            foreach (ISFSObject obj in sfsRewards)
            {
                var reward = new DailyReward(obj);
                // Day comes from the outer list's count before this group is added, not from the
                // reward's position within the group. The first inner array yields Day 1 for all
                // of its rewards, the second yields Day 2, and so on.
                reward.Day = LoginRewards.Count + 1;

                list.Add(reward);
            }

            LoginRewards.Add(list);
        }


        // Both events are null when the payload has no such key, so readers must test for null
        // before using them.
        CurrentEvent = serverDataObject.ContainsKey("currentEvent") ? new ServerEvent(serverDataObject.GetSFSObject("currentEvent")) : null;
        CurrentSquadEvent = serverDataObject.ContainsKey("currentSquadEvent") ? new ServerEvent(serverDataObject.GetSFSObject("currentSquadEvent")) : null;

        UsersOnline = serverDataObject.GetInt("usersOnline");

        // The two day and week boundaries arrive as longs and are stored as doubles, like
        // ServerRestartTimestamp.
        NextDayStart = serverDataObject.GetLong("nextDayStart");
        NextWeekStart = serverDataObject.GetLong("nextWeekStart");
    }

    /// <summary>
    /// Replaces the inner dictionary for one slot and fills it from the named array. Writing
    /// through the indexer means a repeated ArmorId keeps the last item instead of throwing. Each
    /// ArmorItem is also given the slot it was read from.
    /// </summary>
    private void ReadArmorSlotFromSFS(ISFSObject sfsObject, ArmorSlot slot, string fieldName)
    {
        ArmorItems[slot] = new Dictionary<int, ArmorItem>();

        foreach (ISFSObject sfsArmorItem in sfsObject.GetSFSArray(fieldName))
        {
            ArmorItem armorItem = new ArmorItem(sfsArmorItem, slot);
            ArmorItems[slot][armorItem.ArmorId] = armorItem;
        }
    }

    /// <summary>
    /// Same pattern as the armor helper: a fresh dictionary for the slot, keyed by AccessoryId,
    /// where the last duplicate wins.
    /// </summary>
    private void ReadAccessorySlotFromSFS(ISFSObject sfsObject, AccessorySlot slot, string fieldName)
    {
        Accessories[slot] = new Dictionary<int, Accessory>();

        foreach (ISFSObject sfsAccessory in sfsObject.GetSFSArray(fieldName))
        {
            Accessory accessory = new Accessory(sfsAccessory, slot);
            Accessories[slot][accessory.AccessoryId] = accessory;
        }
    }

    /// <summary>
    /// Flattens each achievement into one Achievement entry per stage. The shared id, name, icon
    /// and VIP flag are copied into every stage entry.
    /// </summary>
    private void ReadAchievementsFromSFS(ISFSObject sfsObject)
    {
        Achievements.Clear();
        AchievementsStageCount.Clear();

        foreach (ISFSObject sfsAchievementObject in sfsObject.GetSFSArray("achievements"))
        {
            var id = sfsAchievementObject.GetInt("achievementId");
            var isVip = sfsAchievementObject.GetBool("isVip");
            var name = sfsAchievementObject.GetUtfString("name");
            var icon = sfsAchievementObject.GetUtfString("iconName");

            
            // stageCount is incremented before use, so StageId runs from 1. An achievement with
            // three stages produces entries with StageId 1, 2 and 3.
            int stageCount = 0;
            foreach (ISFSObject sfsStageObject in sfsAchievementObject.GetSFSArray("stages"))
            {
                stageCount++;
                
                var achievement = new Achievement();
                achievement.AchievementId = id;
                achievement.StageId = stageCount;
                achievement.IconName = icon;
                achievement.Name = name;
                achievement.IsVip = isVip;
                achievement.ReqProgress = sfsStageObject.GetInt("progress");
                // Non-VIP stages carry a single reward object whose type and value fill RewardType
                // and RewardAmount. VIP stages instead carry an array read into VipRewards, and
                // their RewardType and RewardAmount stay 0.
                if (!isVip)
                {
                    achievement.RewardType = sfsStageObject.GetSFSObject("reward").GetInt("type");
                    achievement.RewardAmount = sfsStageObject.GetSFSObject("reward").GetInt("value");
                }
                else
                {
                    foreach (ISFSObject sfsRewardObject in sfsStageObject.GetSFSArray("vipRewards"))
                    {
                        var reward = new Reward(sfsRewardObject);
                        achievement.VipRewards.Add(reward);
                    }
                }
                Achievements.Add(achievement);
                // TryGetValue leaves 0 when the id is new, so this increments a per-id counter.
                // After a three-stage achievement, the map holds id → 3. If the same id appears
                // twice in the array, its stages keep adding to the same count.
                int stagesCount = 0;
                AchievementsStageCount.TryGetValue(achievement.AchievementId, out stagesCount);
                stagesCount++;
                AchievementsStageCount.Remove(achievement.AchievementId);
                AchievementsStageCount.Add(achievement.AchievementId, stagesCount);
            }
        }
    }

    /// <summary>
    /// Counts stage entries rather than distinct achievements, because Achievements holds one entry
    /// per stage. A non-VIP achievement with three stages adds 3.
    /// </summary>
    public int GetNonVipAchievementsCount()
    {
        int count = 0;
        foreach (var item in Achievements)
        {
            if (!item.IsVip)
                count++;
        }

        return count;
    }

    /// <summary>
    /// Ranks from 1 through PlayerRanks.Count index the table at curRank - 1. With five entries,
    /// rank 5 returns PlayerRanks[4], and rank 6 or higher returns PlayerRankExtra.
    /// </summary>
    public int GetScoreForNextRank(int curRank)
    {
        // Rank can be valid but max level of rank is not reached yet.
        // 0 rank is not valid in here
        if (curRank < PlayerRanks.Count + 1)
        {
            return PlayerRanks[curRank-1]; 
        }

        return  PlayerRankExtra;
    }

    /// <summary>
    /// -1 means the payload had no restart timestamp.
    /// </summary>
    public double ServerRestartTimestamp = -1;

    public int VersionMajor;
    public int VersionMinor;

    public int MaxEnergy;
    public int SecondsRecoverEnergy;
    public int CostRecoverEnergy;
    public int CostChangeName;
    public int CostSendMessage;
    public int MaxMessagesInChat;
    public int CostCreateSquad;
    public int ExpandSquadSize;
    public int ExpandSquadCost;
    public int MaxSquadMembers;
    public int HoursToGiftCurrency;

    public List<int> LeagueThresholds = new List<int>();
    /// <summary>
    /// Scores per rank, in server order, read by GetScoreForNextRank.
    /// </summary>
    public List<int> PlayerRanks = new List<int>();
    public List<LevelReward> RankRewards = new List<LevelReward>();
    public List<int> ExperienceLevels = new List<int>();
    public List<LevelReward> LevelRewards = new List<LevelReward>();
    public WheelOfFortune WheelOfFortune;
    public List<SquadLevel> SquadLevels = new List<SquadLevel>();


    public Dictionary<int, Map> Maps = new Dictionary<int, Map>();
    public Dictionary<int, Avatar> Avatars = new Dictionary<int, Avatar>();
    public Dictionary<int, Emblem> Emblems = new Dictionary<int, Emblem>();
    public Dictionary<int, Promo> Promos = new Dictionary<int, Promo>();
    public Dictionary<int, BoosterPack> Boosters = new Dictionary<int, BoosterPack>();
    public Dictionary<int, Weapon> Weapons = new Dictionary<int, Weapon>();
    public List<ShopWeapon> ShopWeapons = new List<ShopWeapon>();
    /// <summary>
    /// Armor items grouped first by slot and then by armor id. Initialize fills all five slots.
    /// </summary>
    public Dictionary<ArmorSlot, Dictionary<int, ArmorItem>> ArmorItems = new Dictionary<ArmorSlot, Dictionary<int, ArmorItem>>();
    public Dictionary<AccessorySlot, Dictionary<int, Accessory>> Accessories = new Dictionary<AccessorySlot, Dictionary<int, Accessory>>();
    public Dictionary<int, List<SquadData>> UserSquads = new Dictionary<int, List<SquadData>>(); // squad search results read by FindSquadController; nothing fills it

    public List<int> VipStatuses = new List<int>();
    public List<Achievement> Achievements = new List<Achievement>();
    /// <summary>
    /// Achievement id → number of stage entries read for that id.
    /// </summary>
    public Dictionary<int, int> AchievementsStageCount = new Dictionary<int, int>();
    public Dictionary<int, VipReward> VipRewards = new Dictionary<int, VipReward>();

    public List<ShopItemIngameCurrency> ShopIngameCurrency = new List<ShopItemIngameCurrency>();
    public List<ShopItem> ShopItems = new List<ShopItem>();

    public int CostSpinWheel;

    public int RewardViewAd;

    public int MinRankGlobalChat;

    public float ThermalVisionDetectionTime;

    public int CostRespawn;
    public int TimerRespawn;

    public int PlayerRankExtra;
    public int PlayerRankExtraReward;

    /// <summary>
    /// Keys are set directly from the payload's three count fields, so this holds only the slots
    /// Initialize writes.
    /// </summary>
    public Dictionary<AccessorySlot, int> AccessoryPurchaseCount = new Dictionary<AccessorySlot, int>();

    /// <summary>
    /// The outer index is Day - 1 of every reward in the inner list.
    /// </summary>
    public List<List<DailyReward>> LoginRewards = new List<List<DailyReward>>(); 

    public ServerEvent CurrentEvent;
    public ServerEvent CurrentSquadEvent;

    public float DamageMultHead;
    public float DamageMultBody;
    public float DamageMultLimb;

    public int UsersOnline;
    public double NextDayStart;
    public double NextWeekStart;
}

public class LevelReward
{
    /// <summary>
    /// Copies the four reward amounts from the server object, with no further processing.
    /// </summary>
    public LevelReward(ISFSObject serverObject)
    {
        Money = serverObject.GetInt("money");
        Diamonds = serverObject.GetInt("diamonds");
        Boosters = serverObject.GetInt("boosters");
        Spins = serverObject.GetInt("spins");
    }

    public int Money;
    public int Diamonds;
    public int Boosters;
    public int Spins;
}

/// <summary>
/// Holds the wheel's reward slots in the order the server lists them.
/// </summary>
public class WheelOfFortune
{
    public List<WheelSlot> Slots = new List<WheelSlot>();

    public WheelOfFortune(ISFSObject sfsObject)
    {
        foreach (ISFSObject slotObject in sfsObject.GetSFSArray("slots"))
        {
            Slots.Add(new WheelSlot(slotObject));
        }
    }
}

public class WheelSlot
{
    /// <summary>
    /// Each slot wraps exactly one Reward read from its nested reward object.
    /// </summary>
    public WheelSlot(ISFSObject sfsObject)
    {
        Reward = new Reward(sfsObject.GetSFSObject("reward"));
    }

    public Reward Reward;
}


/// <summary>
/// Builds the reward tables of one timed event, plus optional per-league copies of the score and
/// ranking tables.
/// </summary>
public class ServerEvent
{
    public ServerEvent(ISFSObject sfsObject)
    {
        EndDate = sfsObject.GetLong("endDate");
        foreach (ISFSObject sfsScoreReward in sfsObject.GetSFSArray("scoreRewards"))
        {
            ScoreRewards.Add(new ServerEventScoreReward(sfsScoreReward));
        }

        // Each ranking reward covers positions from the previous entry's ranking + 1 up to its own
        // ranking. With rankings 1, 3 and 10, the bands are 1–1, 2–3 and 4–10, and the first band
        // starts at 1 because this variable starts at 0.
        var minRankingReward = 0;
        foreach (ISFSObject sfsRankingReward in sfsObject.GetSFSArray("rankingRewards"))
        {
            RankingRewards.Add(new ServerEventRankingReward(sfsRankingReward, minRankingReward + 1));
            minRankingReward = sfsRankingReward.GetInt("ranking"); 
        }

        // League tables are optional. Without the key, the list stays empty, and each inner list
        // is one league's score table in server order.
        if (sfsObject.ContainsKey("leagueScoreRewards"))
        {
            foreach (ISFSArray sfsLeagueScoreRewards in sfsObject.GetSFSArray("leagueScoreRewards"))
            {
                var scoreRewardsList = new List<ServerEventScoreReward>();
                foreach (ISFSObject sfsScoreReward in sfsLeagueScoreRewards )
                {
                    scoreRewardsList.Add(new ServerEventScoreReward(sfsScoreReward));
                }
                
                LeagueScoreRewards.Add(scoreRewardsList);
            }
        }
        
        if (sfsObject.ContainsKey("leagueRankingRewards"))
        {
            foreach (ISFSArray sfsLeagueRankReward in sfsObject.GetSFSArray("leagueRankingRewards"))
            {
                var rankRewardsList = new List<ServerEventRankingReward>();
                // The band start resets for each league, so every league's first band begins at
                // position 1.
                minRankingReward = 0;
                foreach (ISFSObject sfsRankingReward in sfsLeagueRankReward)
                {
                    rankRewardsList.Add(new ServerEventRankingReward(sfsRankingReward, minRankingReward + 1));
                    minRankingReward = sfsRankingReward.GetInt("ranking");
                }
                
                LeagueRankingRewards.Add(rankRewardsList);
            }
        }
    }

    public long EndDate;
    public List<ServerEventScoreReward> ScoreRewards = new List<ServerEventScoreReward>();
    public List<ServerEventRankingReward> RankingRewards = new List<ServerEventRankingReward>();
    
    public List<List<ServerEventScoreReward>> LeagueScoreRewards = new List<List<ServerEventScoreReward>>();
    public List<List<ServerEventRankingReward>> LeagueRankingRewards = new List<List<ServerEventRankingReward>>();
}

public class ServerEventScoreReward
{
    public ServerEventScoreReward(ISFSObject sfsObject)
    {
        Id = sfsObject.GetInt("id");
        Score = sfsObject.GetInt("score");
        Reward = new Reward(sfsObject.GetSFSObject("reward"));
    }

    public int Id;
    public int Score;
    public Reward Reward;
}

public class ServerEventRankingReward
{
    /// <summary>
    /// maxRanking receives the first and best position of the band, computed by the caller, while
    /// MinRanking is this entry's own ranking value, the last position it covers.
    /// </summary>
    public ServerEventRankingReward(ISFSObject sfsObject, int maxRanking)
    {
        MaxRanking = maxRanking;
        MinRanking = sfsObject.GetInt("ranking");
        foreach (ISFSObject sfsReward in sfsObject.GetSFSArray("rewards"))
        {
            Rewards.Add(new Reward(sfsReward));
        }
    }

    public int MaxRanking;
    public int MinRanking;
    public List<Reward> Rewards = new List<Reward>();
}

public class Map
{
    /// <summary>
    /// Copies map settings from the server object, with MapId serving as its key in
    /// ServerData.Maps.
    /// </summary>
    public Map(ISFSObject sfsObject)
    {
        MapId = sfsObject.GetInt("mapId");
        Name = sfsObject.GetUtfString("name");
        Flag = sfsObject.GetUtfString("flag");
        GameLength = sfsObject.GetInt("gameLength");
        MaxPlayers = sfsObject.GetInt("maxPlayers");
        EnergyCost = sfsObject.GetInt("energyCost");
        Level = sfsObject.GetInt("level");
        Difficulty = sfsObject.GetInt("difficulty");
        Scene = sfsObject.GetUtfString("scene");
    }

    public int MapId = 0;
    public string Name;
    public string Flag;
    public int GameLength;
    public int MaxPlayers;
    public int EnergyCost;
    public int Level;

    /// <summary>
    /// Computed on every read, so it follows the logged-in user's current Level rather than the
    /// value at load time.
    /// </summary>
    public bool canBeChosen => SmartFoxConnection.LoggedInUser.Level >= Level;
    
    public int Difficulty;
    public string Scene; // Which scene is load to play on this map
}

public class Avatar
{
    /// <summary>
    /// Reads avatar shop data. Only purchaseable is optional.
    /// </summary>
    public Avatar(ISFSObject sfsObject)
    {
        AvatarId = sfsObject.GetInt("id");
        Name = sfsObject.GetUtfString("name");
        Effect = sfsObject.GetUtfString("effect");
        IsFree = sfsObject.GetBool("isFree");
        IsDefault = sfsObject.GetBool("isDefault");
        // Avatars sent without the purchaseable key are treated as purchasable.
        Purchaseable = sfsObject.ContainsKey("purchaseable") ? sfsObject.GetBool("purchaseable") : true;
        CurrencyType = sfsObject.GetInt("currencyType");
        Cost = sfsObject.GetInt("cost");
    }

    public int AvatarId;
    public string Name;
    public string Effect;

    public bool IsFree;
    public bool IsDefault;
    public bool Purchaseable;

    public int CurrencyType;
    public int Cost;
}

public class Emblem
{
    /// <summary>
    /// Reads emblem shop data, whose EmblemId serves as the key in ServerData.Emblems.
    /// </summary>
    public Emblem(ISFSObject sfsObject)
    {
        EmblemId = sfsObject.GetInt("id");
        Name = sfsObject.GetUtfString("name");
        IsFree = sfsObject.GetBool("isFree");
        CurrencyType = sfsObject.GetInt("currencyType");
        Cost = sfsObject.GetInt("cost");
    }

    public int EmblemId;
    public string Name;

    public bool IsFree;

    public int CurrencyType;
    public int Cost;
}

public class Promo
{
    /// <summary>
    /// Reads promo data, whose PromoId serves as the key in ServerData.Promos.
    /// </summary>
    public Promo(ISFSObject sfsObject)
    {
        PromoId = sfsObject.GetInt("id");
        Name = sfsObject.GetUtfString("name");
        OneTime = sfsObject.GetBool("oneTime");
        IsVip = sfsObject.GetBool( "isVip");
        IsSale = sfsObject.GetBool("isSale");
        Cost = sfsObject.GetInt("cost");
    }

    public int PromoId;
    public string Name;

    public bool OneTime;
    public bool IsVip;
    public bool IsSale;

    public int Cost;
}

/// <summary>
/// One instance per achievement stage, not per achievement, as built by ReadAchievementsFromSFS.
/// </summary>
public class Achievement
{
    public int AchievementId;
    public int StageId;
    public string IconName;
    public string Name;
    /// <summary>
    /// Stays empty after parsing, because the reader does not set it.
    /// </summary>
    public string Description = "";
    public bool   IsVip;
    public int    ReqProgress;
    public int    RewardType;
    public int    RewardAmount;
    
    /// <summary>
    /// Filled only for VIP stages. Non-VIP stages use RewardType and RewardAmount instead.
    /// </summary>
    public List<Reward> VipRewards = new List<Reward>();
}

public class VipReward
{
    /// <summary>
    /// Reads a VIP reward with its stage thresholds copied as integers in server order.
    /// </summary>
    public VipReward(ISFSObject sfsObject)
    {
        Id = sfsObject.GetInt("id");
        Name = sfsObject.GetUtfString("name");
        IconName = sfsObject.GetUtfString("iconName");
        foreach (int stage in sfsObject.GetSFSArray("stages"))
        {
            Stages.Add(stage);
        }

        RewardType = sfsObject.GetInt("rewardType");
        IsClaimable = sfsObject.GetBool("claimable");
    }

    public int Id;
    public string Name;
    public string IconName;
    public List<int> Stages = new List<int>();
    public int RewardType;
    public bool IsClaimable;
}

public class Reward
{
    public int Type;
    public int Value1;
    public int Value2;

    /// <summary>
    /// Allows a Reward to be built by hand with fields set afterwards.
    /// </summary>
    public Reward()
    {
    }

    /// <summary>
    /// Value1 is read from the key value, and Value2 from value2.
    /// </summary>
    public Reward(ISFSObject sfsObject)
    {
        Type = sfsObject.GetInt("type");
        Value1 = sfsObject.GetInt("value");
        Value2 = sfsObject.GetInt("value2");
    }
}

public class SquadLevel
{
    /// <summary>
    /// One entry of the squad level table, in the order kept by ServerData.SquadLevels.
    /// </summary>
    public SquadLevel(ISFSObject sfsObject)
    {
        MoneyRequired = sfsObject.GetInt("moneyRequired");
        MaxMembers = sfsObject.GetInt("maxMembers");
        BonusScore = sfsObject.GetInt("bonusScore");
        BonusDamage = sfsObject.GetInt("bonusDamage");
        BonusWeaponUpgradeDiscount = sfsObject.GetInt("bonusWeaponUpgradeDiscount");
    }

    public int MoneyRequired;

    public int MaxMembers;

    public int BonusScore;
    public int BonusDamage;

    public int BonusWeaponUpgradeDiscount;
}

/// <summary>
/// Plain holder for an in-game currency pack. Initialize fills every field from the payload.
/// </summary>
public class ShopItemIngameCurrency
{
    public int CurrencyType;
    public int ShopItemId;
    public string Name;
    public string ImageName;
    public int CurrencyWithoutBonus;
    public int CurrencyAmount;
    public int BonusPercent;
    public int Cost;
}

//Mixed class for avatars and emblems to buy
//server supports only this types
public class ShopItem
{
    /// <summary>
    /// Used by Initialize, which sets all four fields from the shopItems array.
    /// </summary>
    public ShopItem()
    {
    }

    /// <summary>
    /// Tags the item as the Cosmetic group and reuses the avatar's id, currency type and cost.
    /// </summary>
    public ShopItem(Avatar baseAvatar)
    {
        ShopItemGroup = (int)Constants.ShopItemGroup.Cosmetic;
        ShopItemId = baseAvatar.AvatarId;
        CurrencyType = baseAvatar.CurrencyType;
        Cost = baseAvatar.Cost;
    }

    /// <summary>
    /// Tags the item as the Emblem group and reuses the emblem's id, currency type and cost.
    /// </summary>
    public ShopItem(Emblem baseEmblem)
    {
        ShopItemGroup = (int)Constants.ShopItemGroup.Emblem;
        ShopItemId = baseEmblem.EmblemId;
        CurrencyType = baseEmblem.CurrencyType;
        Cost = baseEmblem.Cost;
    }


    public int ShopItemGroup;
    public int ShopItemId;
    public int CurrencyType;
    public int Cost;
}

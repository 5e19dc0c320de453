using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DarkTonic.MasterAudio;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;
using static Constants;

/// <summary>The rules the jobs rest on in the data models, on the host's made-up server data as each test changes it.</summary>
public class ModelTests : EngineTest
{
    static ISFSObject Sfs(JsonNode node) { return SFSObject.NewFromJsonData(node.ToJsonString()); }
    static JsonNode J(string json) { return JsonNode.Parse(json); }
    static LoggedInUserData User => SmartFoxConnection.LoggedInUser;
    static ServerData Data => SmartFoxConnection.ServerData;

    /// <summary>The login's serverData and the getProfileInfo reply of host/ServerData.json, changed by the test, loaded as the login does.</summary>
    static JsonNode Load(Action<JsonNode, JsonNode> change = null)
    {
        TestGame.ResetGameStatics();
        var root = JsonNode.Parse(File.ReadAllText(GameHost.DataFile));
        JsonNode s = root["login"]["serverData"], p = root["replies"]["getProfileInfo"];
        change?.Invoke(s, p);
        Data.Initialize(Sfs(s));
        User.InitProfileInfo(Sfs(p));
        return root;
    }

    // J01/J05: the login's serverData fills the config; logging in again (reconnect) replaces it instead of adding to it.
    [Fact]
    public void ServerDataFillsTheConfigAndALoginAgainReplacesIt()
    {
        var root = Load((sd, p) => { sd.AsObject().Remove("serverRestartTimestamp"); sd.AsObject().Remove("currentSquadEvent"); });
        var s = root["login"]["serverData"];
        Assert.Equal(-1d, Data.ServerRestartTimestamp);
        Assert.Null(Data.CurrentSquadEvent);

        s["serverRestartTimestamp"] = 1900000000000L;
        Data.Initialize(Sfs(s));

        Assert.Equal(1900000000000d, Data.ServerRestartTimestamp);
        Assert.Equal(s["maps"].AsArray().Count, Data.Maps.Count);
        Assert.Equal(s["weapons"].AsArray().Count, Data.Weapons.Count);
        Assert.Equal(s["armorBody"].AsArray().Count, Data.ArmorItems[ArmorSlot.Body].Count);
        Assert.Equal(s["accessoriesBullets"].AsArray().Count, Data.Accessories[AccessorySlot.Bullets].Count);
        Assert.Equal(s["loginRewards"].AsArray().Count, Data.LoginRewards.Count);
        Assert.Equal((int)s["accesoryBulletsCount"], Data.AccessoryPurchaseCount[AccessorySlot.Bullets]);
    }

    // J16/J17: each achievement stage is its own entry numbered from 1, counted per achievement; a login reward's day is its list's place.
    [Fact]
    public void AchievementStagesAreNumberedAndLoginRewardsTakeTheirDay()
    {
        Load((s, p) =>
        {
            s["achievements"] = J("[{\"achievementId\":7,\"isVip\":false,\"name\":\"a\",\"iconName\":\"a\",\"stages\":[{\"progress\":10,\"reward\":{\"type\":0,\"value\":100}},{\"progress\":50,\"reward\":{\"type\":1,\"value\":5}}]}," +
                "{\"achievementId\":8,\"isVip\":true,\"name\":\"v\",\"iconName\":\"v\",\"stages\":[{\"progress\":3,\"vipRewards\":[{\"type\":1,\"value\":9,\"value2\":0}]}]}]");
            s["loginRewards"] = J("[[{\"type\":0,\"rarity\":0,\"value\":100}],[{\"type\":0,\"rarity\":0,\"value\":200},{\"type\":1,\"rarity\":1,\"value\":2}]]");
        });

        Assert.Equal(new[] { (7, 1, 10, 100), (7, 2, 50, 5), (8, 1, 3, 0) }, Data.Achievements.Select(a => (a.AchievementId, a.StageId, a.ReqProgress, a.RewardAmount)));
        Assert.Equal(9, Data.Achievements[2].VipRewards.Single().Value1);
        Assert.Equal(2, Data.AchievementsStageCount[7]);
        Assert.Equal(2, Data.GetNonVipAchievementsCount());
        Assert.Equal(new[] { 1, 2, 2 }, Data.LoginRewards.SelectMany(day => day).Select(r => r.Day));
    }

    // J38/J39: an event's ranking tiers each start one place after the previous tier's last; each league's tiers start again at 1.
    [Fact]
    public void EventRankingTiersStartAfterThePreviousTier()
    {
        Load((s, p) => s["currentEvent"] = J("{\"endDate\":1900000000000,\"scoreRewards\":[],\"rankingRewards\":[{\"ranking\":1,\"rewards\":[]},{\"ranking\":3,\"rewards\":[]},{\"ranking\":10,\"rewards\":[]}]," +
            "\"leagueRankingRewards\":[[{\"ranking\":2,\"rewards\":[]}],[{\"ranking\":5,\"rewards\":[]},{\"ranking\":8,\"rewards\":[]}]]}"));

        var e = Data.CurrentEvent;
        Assert.Equal(new[] { (1, 1), (2, 3), (4, 10) }, e.RankingRewards.Select(r => (r.MaxRanking, r.MinRanking)));
        Assert.Equal(new[] { (1, 5), (6, 8) }, e.LeagueRankingRewards[1].Select(r => (r.MaxRanking, r.MinRanking)));
        Assert.Empty(e.LeagueScoreRewards);
    }

    // J54: the score bar after a battle: a rank's next threshold comes from the table, past its end the extra score.
    [Fact]
    public void ScoreForNextRankFallsBackToTheExtraScorePastTheTable()
    {
        Load((s, p) => { s["playerRanks"] = J("[100,500]"); s["playerRankExtra"] = 2000; });

        Assert.Equal(100, Data.GetScoreForNextRank(1));
        Assert.Equal(500, Data.GetScoreForNextRank(2));
        Assert.Equal(2000, Data.GetScoreForNextRank(3));
    }

    // J01: the getProfileInfo reply fills the player, marks what is worn and applies the saved settings; a reload replaces the lists.
    [Fact]
    public void ProfileFillsThePlayerAndAppliesItsSettings()
    {
        var root = Load((s, p) =>
        {
            p["money"] = 1234;
            p["notifications"] = 33;
            p["boosterTracker"] = 4;
            p["settings"]["language"] = 1;
            p["settings"]["volumeMusic"] = 0.25;
            p["settings"]["graphicsQuality"] = 2;
            p.AsObject().Remove("squadName");
        });

        Assert.Equal(1234, User.Money);
        Assert.Equal(4, User.GetBoosterCount((int)BoosterType.Tracker));
        Assert.Equal("", User.SquadName);
        Assert.Same(User.Weapons.Single(w => w.Active), User.ActiveWeapon);
        Assert.Same(Data.Weapons[1], User.ChosenWeapon);
        Assert.All(User.ActiveArmor, a => Assert.True(a.Value.Active && a.Value.Slot == a.Key));
        Assert.Equal(33, PlayerPrefs.GetInt("Notifications"));
        Assert.Equal("Russian", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal(0.25f, MasterAudio.BusVolumes["Music"]);
        Assert.Equal(5, QualitySettings.GetQualityLevel());

        var p2 = root["replies"]["getProfileInfo"];
        p2.AsObject().Remove("settings");
        User.InitProfileInfo(Sfs(p2));
        Assert.Equal(root["replies"]["getProfileInfo"]["weapons"].AsArray().Count, User.Weapons.Count);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicVolume"));
    }

    // J24/J47: weapon damage: the upgraded stat, raised by the squad's, the weapon's and the accessories' percents, then rounded down; the clip adds its bonus.
    [Fact]
    public void WeaponDamageAddsSquadWeaponAndAccessoryPercents()
    {
        Load((s, p) =>
        {
            var w = s["weapons"][0];
            w["damage"] = 300; w["damageUpgrade"] = 50; w["clipSize"] = 5; w["clipSizeUpgrade"] = 1;
            w["upgradesDamage"] = J("[{\"purchaseCost\":100,\"delay\":1,\"skipDelayCost\":5},{\"purchaseCost\":200,\"delay\":5,\"skipDelayCost\":10}]");
            w["abilities"] = J("[{\"type\":" + (int)AbilityType.BonusDamage + ",\"value\":3}]");
            s["accessoriesBullets"][0]["abilities"] = J("[{\"type\":" + (int)AbilityType.BonusDamage + ",\"value\":10}]");
            s["accessoriesCharm"][0]["abilities"] = J("[{\"type\":" + (int)AbilityType.BonusClip + ",\"value\":2}]");
            s["squadLevels"][1]["bonusDamage"] = 2;
            p["squadLevel"] = 1;
            var uw = p["weapons"][0];
            uw["weaponId"] = 1; uw["active"] = true; uw["damage"] = 2; uw["clipSize"] = 3; uw["activeCharm"] = 1; uw["activeBullets"] = 1; uw["activeCamouflage"] = -1;
        });

        Assert.Equal(350, User.ActiveWeapon.GetStatValue(WeaponUpgrade.Damage));
        Assert.Equal(402, User.GetWeaponDamage());              // 350 * 115% = 402.5
        Assert.Equal(385, User.ActiveWeapon.GetModifiedStatValue(WeaponUpgrade.Damage)); // the armoury: accessories only
        Assert.Equal(9, User.GetClipSize());                    // 5 + 2 upgrades + 2
        Assert.Equal(400, Data.Weapons[1].GetMaxWeaponStat(WeaponUpgrade.Damage)); // 300 + 2 tiers of 50

        User.EquipAccessory(1, AccessorySlot.Bullets, -1);
        Assert.Equal(367, User.GetWeaponDamage());        // 350 * 105% = 367.5
    }

    // J25/J50: total armour: helmet (if worn), body, arms and legs, raised by the armour bonus and cut to whole points; thermal battery needs a helmet.
    [Fact]
    public void TotalArmourSumsTheWornPiecesWithTheArmourBonus()
    {
        Load((s, p) =>
        {
            s["armorHead"][0]["armor"] = 50; s["armorHead"][0]["battery"] = 60; s["armorHead"][0]["batteryUpgrade"] = 10;
            s["armorBody"][0]["armor"] = 100; s["armorBody"][0]["armorUpgrade"] = 20;
            s["armorArms"][0]["armor"] = 40; s["armorLegs"][0]["armor"] = 61;
            s["accessoriesCharm"][0]["abilities"] = J("[{\"type\":" + (int)AbilityType.BonusArmor + ",\"value\":15},{\"type\":" + (int)AbilityType.BonusBattery + ",\"value\":25}]");
            s["weapons"][0]["abilities"] = J("[]");
            foreach (var a in p["armor"].AsArray()) { a["active"] = true; a["upgArmor"] = (int)a["armorSlot"] == (int)ArmorSlot.Body ? 2 : 1; a["upgBattery"] = 2; }
            p["weapons"][0]["activeCharm"] = 1;
        });

        Assert.Equal(311, User.GetTotalArmor());          // (50 + 120 + 40 + 61) * 115% = 311.65
        Assert.Equal(87, User.GetThermalVisionBattery()); // 70 * 125% = 87.5

        User.RemoveHelmet();
        Assert.False(User.HasActiveHelmet);
        Assert.Equal(254, User.GetTotalArmor());          // 221 * 115% = 254.15
        Assert.Equal(0, User.GetThermalVisionBattery());
    }

    // J26/J28/J41: what may be bought or chosen: rank first, then the cup requirement; armour by rank only; a map by level.
    [Fact]
    public void PurchasesNeedTheRankAndTheCupsTheItemAsks()
    {
        Load((s, p) => { p["rank"] = 3; p["level"] = 2; p["goldLegendCups"] = 1; p["silverLegendCups"] = 1; p["bronzeLegendCups"] = 0; p["goldSquadCups"] = 4; });
        var weapon = Data.Weapons[1];
        var accessory = Data.Accessories[AccessorySlot.Charm].Values.First();
        var armor = Data.ArmorItems[ArmorSlot.Body].Values.First();

        weapon.Rank = 4;
        Assert.False(weapon.CanPurchase);
        weapon.Rank = 3;
        Assert.True(weapon.CanPurchase);
        weapon.ExtraRequirements = PurchaseRequirement.LegendCup;
        Assert.True(weapon.CanPurchase);
        weapon.ExtraRequirements = PurchaseRequirement.GoldLegendSquad;
        Assert.False(weapon.CanPurchase);               // 2 legend cups but only 4 squad cups of 5
        User.BronzeSquadCups = 1;
        Assert.True(weapon.CanPurchase);

        accessory.Rank = 1;
        accessory.ExtraRequirements = PurchaseRequirement.LegendCupTriple;
        Assert.False(accessory.CanPurchase);
        User.BronzeLegendCups = 1;
        Assert.True(accessory.CanPurchase);
        accessory.ExtraRequirements = PurchaseRequirement.LegendCupQuad;
        Assert.False(accessory.CanPurchase);

        armor.Rank = 4;
        Assert.False(armor.CanPurchase);
        armor.Rank = 3;
        Assert.True(armor.CanPurchase);

        Assert.Equal(new[] { true, false }, new[] { 2, 3 }.Select(level => { var m = Data.Maps.Values.First(); m.Level = level; return m.canBeChosen; }));
    }

    // J27: upgrade and skip prices take the squad level's discount, rounded down; a skip never costs less than 1; the delay is in minutes.
    [Fact]
    public void UpgradePricesTakeTheSquadLevelDiscount()
    {
        Load((s, p) =>
        {
            s["squadLevels"][2]["bonusWeaponUpgradeDiscount"] = 15;
            s["weapons"][0]["upgradesDamage"] = J("[{\"purchaseCost\":99,\"delay\":1.5,\"skipDelayCost\":3}]");
            s["armorBody"][0]["upgradesArmor"] = J("[{\"purchaseCost\":1000,\"delay\":0.5,\"skipDelayCost\":20}]");
            p["squadLevel"] = 2;
        });
        var weaponUpgrade = Data.Weapons[1].Upgrades[WeaponUpgrade.Damage][0];
        var armorUpgrade = Data.ArmorItems[ArmorSlot.Body][1].Upgrades[ArmorUpgrade.Armor][0];

        Assert.Equal(84, weaponUpgrade.DiscountedPurchaseCost);  // 99 * 85% = 84.15
        Assert.Equal(2, weaponUpgrade.DiscountedSkipDelayCost);  // 3 * 85% = 2.55
        Assert.Equal(90000, weaponUpgrade.DelayMilliseconds);
        Assert.Equal(850, armorUpgrade.DiscountedPurchaseCost);
        Assert.Equal(17, armorUpgrade.DiscountedSkipDelayCost);

        Data.SquadLevels[2].BonusWeaponUpgradeDiscount = 70;
        Assert.Equal(1, weaponUpgrade.DiscountedSkipDelayCost);  // 3 * 30% = 0.9, at least 1
    }

    // J25/J28/J52: equipping moves the active mark to the new item; an accessory used up on respawn comes off the weapon.
    [Fact]
    public void EquippingMovesTheActiveMarkAndUsedUpAccessoriesComeOff()
    {
        Load((s, p) =>
        {
            var second = p["weapons"][0].DeepClone();
            second["weaponId"] = 2; second["active"] = false;
            p["weapons"].AsArray().Add(second);
            var helmet = p["armor"].AsArray().First(a => (int)a["armorSlot"] == (int)ArmorSlot.Head);
            var spare = helmet.DeepClone();
            spare["armorId"] = 2; spare["active"] = false;
            s["armorHead"].AsArray().Add(s["armorHead"][0].DeepClone()); s["armorHead"][1]["armorId"] = 2;
            p["armor"].AsArray().Add(spare);
            var charm = p["accessories"].AsArray().First(a => (int)a["accessorySlot"] == (int)AccessorySlot.Charm);
            charm["count"] = 1; charm["active"] = true;
            p["weapons"][0]["activeCharm"] = (int)charm["accessoryId"];
        });
        var first = User.ActiveWeapon;

        User.EquipWeapon(2);
        Assert.Equal(2, User.ActiveWeapon.WeaponId);
        Assert.False(first.Active);
        User.EquipWeapon(99);
        Assert.Equal(2, User.ActiveWeapon.WeaponId);

        var oldHelmet = User.ActiveArmor[ArmorSlot.Head];
        User.EquipArmor(ArmorSlot.Head, 2);
        Assert.Equal(2, User.ActiveArmor[ArmorSlot.Head].ArmorId);
        Assert.False(oldHelmet.Active);

        User.EquipWeapon(first.WeaponId);
        var charmId = User.ActiveWeapon.ActiveCharm;
        User.SpendEquippedAccessories();
        Assert.Equal(0, User.GetAccessoryById(AccessorySlot.Charm, charmId).Count);
        Assert.Equal(-1, User.ActiveWeapon.ActiveCharm);

        User.EquipAccessory(first.WeaponId, AccessorySlot.Charm, charmId);
        Assert.Equal(charmId, User.GetActiveAccessoryForActiveWeapon(AccessorySlot.Charm));
        User.UnequipAccessory(first.WeaponId, AccessorySlot.Charm);
        Assert.Equal(-1, User.GetActiveAccessoryForActiveWeapon(AccessorySlot.Charm));
    }

    // J18: in a battle each unfinished mission of the type advances, capped at its goal; a FastMission accessory triples it; duels count nothing.
    [Fact]
    public void DailyMissionsAdvanceInBattlesUpToTheirGoal()
    {
        Load((s, p) =>
        {
            p["dailyMissions"] = J("[{\"missionType\":5,\"reqAmount\":10,\"progress\":1,\"rewardType\":0,\"reward\":300,\"completed\":false}," +
                "{\"missionType\":5,\"reqAmount\":4,\"progress\":3,\"rewardType\":0,\"reward\":300,\"completed\":false}]");
            s["accessoriesCharm"][0]["abilities"] = J("[{\"type\":" + (int)AbilityType.FastMission + ",\"value\":1}]");
            p["weapons"][0]["activeCharm"] = -1;
        });
        var kill = DailyMissionType.KillEnemies;

        User.CurrentGameType = GameType.Duel;
        User.TrackIngameDailyMissionProgress(kill, 2);
        Assert.Equal(new[] { 1, 3 }, User.DailyMissions.Select(m => m.Progress));

        User.CurrentGameType = GameType.Deathmatch;
        User.TrackIngameDailyMissionProgress(kill, 2);
        Assert.Equal(new[] { 3, 4 }, User.DailyMissions.Select(m => m.Progress));
        Assert.Contains(kill, User.MissionsProgressedIngame);

        User.ActiveWeapon.ActiveCharm = Data.Accessories[AccessorySlot.Charm].Keys.First();
        User.TrackIngameDailyMissionProgress(kill, 2);
        Assert.Equal(9, User.DailyMissions[0].Progress);
    }

    // J12: gifting money or rubies needs a balance at least the last purchase and that purchase inside the gifting window.
    [Fact]
    public void GiftingNeedsARecentPurchaseAndTheBalance()
    {
        double now = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
        Load((s, p) =>
        {
            s["hoursToGiftCurrency"] = 24;
            p["money"] = 500; p["lastPurchasedMoneyAmount"] = 500; p["lastPurchasedMoneyDate"] = (long)now - 3600000;
            p["diamonds"] = 10; p["lastPurchasedRubiesAmount"] = 5; p["lastPurchasedRubiesDate"] = (long)now - 25 * 3600000L;
        });

        Assert.True(User.CanGiftMoney());
        Assert.False(User.CanGiftRubies());   // bought 25 hours ago
        User.Money = 499;
        Assert.False(User.CanGiftMoney());
    }

    // J31: a squad's type is sent 1-based and kept 0-based, its scores are its members' sums, and its size limit comes from its level.
    [Fact]
    public void SquadSumsItsMembersAndTakesItsSizeFromItsLevel()
    {
        Load((s, p) => s["squadLevels"][1]["maxMembers"] = 15);
        var squad = new SquadData(TestGame.Json("{\"id\":4,\"name\":\"Owls\",\"description\":\"\",\"squadType\":2,\"emblemIcon\":1,\"displayedAward\":0,\"goldCups\":0,\"silverCups\":0,\"bronzeCups\":0,\"level\":1,\"upgradeProgress\":0," +
            "\"squadMembers\":[{\"id\":1,\"isOnline\":true,\"userRank\":2,\"flagIcon\":1,\"avatarIcon\":1,\"name\":\"a\",\"squadRank\":0,\"weeklyScore\":120,\"totalScore\":900}," +
            "{\"id\":2,\"isOnline\":false,\"userRank\":2,\"flagIcon\":1,\"avatarIcon\":1,\"name\":\"b\",\"squadRank\":1,\"weeklyScore\":80,\"totalScore\":100}]}"));

        Assert.Equal(SQUAD_TYPE_MODERATED, squad.SquadType);
        Assert.Equal((200, 1000, 2), (squad.WeeklyScore, squad.TotalScore, squad.MembersCount));
        Assert.Equal(15, squad.MaxMembers);
        Assert.Empty(squad.SquadDonations);
    }

    // J54: battle results: the first result keeps the old rank and sets the totals, a later one adds to them; the medals' thresholds.
    [Fact]
    public void BattleStatsAddUpAndAwardTheMedals()
    {
        Load((s, p) => p["rank"] = 2);
        var stats = new BattleStats();
        string Result(int shots, int hits, bool victory, int avenger, int streak) =>
            "{\"score\":100,\"experience\":10,\"money\":50,\"rubies\":1,\"energy\":0,\"shots\":" + shots + ",\"shotsHits\":" + hits + ",\"kills\":3,\"killsHeadshots\":1,\"deaths\":2," +
            "\"victory\":" + (victory ? "true" : "false") + ",\"avengerCount\":" + avenger + ",\"longestKillStreak\":" + streak + "}";

        stats.LoadFromSFS(TestGame.Json(Result(10, 9, true, 5, 3)));
        Assert.Equal((2, 90), (stats.OldRank, stats.Accuracy));
        Assert.True(stats.BonusLeader && stats.BonusPunisher && stats.BonusSharpshooter && stats.BonusProfessional);

        User.Rank = 3;
        stats.LoadFromSFS(TestGame.Json(Result(10, 8, false, 4, 2)));
        Assert.Equal((2, 200, 6, 85), (stats.OldRank, stats.Score, stats.Kills, stats.Accuracy));
        Assert.False(stats.BonusLeader || stats.BonusPunisher || stats.BonusSharpshooter || stats.BonusProfessional);

    }

    // J11/J42/J51: names: a squad tag in front (coloured in the lobby), none without a squad; a bot's name is its term; the room's owner is one of its players.
    [Fact]
    public void PlayerNamesCarryTheSquadTagAndBotsTheirTerm()
    {
        var lobby = new GameRoom();
        lobby.AddOwner(new GameRoomPlayer(TestGame.Json("{\"id\":1,\"name\":\"Ann\",\"squadName\":\"Owls\",\"rank\":1,\"avatar\":1,\"face\":1,\"head\":1,\"helmetLevel\":1,\"body\":1,\"arms\":1,\"legs\":1,\"weapon\":1,\"weaponLevel\":1,\"charm\":-1,\"bullets\":-1,\"camouflage\":-1,\"joined\":true}")));
        Assert.Equal("<color=#0BC8F9FF>[Owls]</color> Ann", lobby.Owner.PrintName);
        Assert.Same(lobby.Owner, lobby.Players.Single());

        string fighter = "{\"id\":3,\"userId\":0,\"isBot\":%BOT%,\"botNameId\":0,\"team\":1,\"name\":\"Bob\",\"rank\":1,\"avatar\":1,\"maxHealth\":100,\"score\":0,\"kills\":0,\"deaths\":0,\"vengeanceTargetId\":-1," +
            "\"face\":1,\"head\":1,\"body\":1,\"arms\":1,\"legs\":1,\"weapon\":1,\"weaponLevel\":1,\"helmetLevel\":1,\"charmId\":-1,\"camouflageId\":-1,\"bulletsId\":-1}";
        Assert.Equal("Bob", new PlayerInGame(TestGame.Json(fighter.Replace("%BOT%", "false"))).PrintName);
        Assert.Equal("Ingame/bot_1", new PlayerInGame(TestGame.Json(fighter.Replace("%BOT%", "true"))).PrintName);
    }
}

/*
 * Holds the game's shared numeric codes, enums and display strings, and turns enum or id values
 * into text for the interface. Most lookups pass a fixed key to
 * LocalizationManager.GetTranslation, so their text follows the current I2 Localization language.
 * GetSimpleGameModeDescription and VipRewardList.GetSFSField instead return fixed strings. Every
 * lookup falls through to an empty string when no case matches, for example an int cast to an enum
 * outside its declared members. Several enums take their values from the int constants beside
 * them, so code holding the raw int and code holding the enum see the same numbers.
 */
using I2.Loc;
using UnityEngine;

public class Constants
{
    public const int SOCIAL_MEDIA_FACEBOOK = 1;
    public const int SOCIAL_MEDIA_GOOGLE_PLAY = 2;
    public const int SOCIAL_MEDIA_GAME_CENTER = 3;
    
    /// <summary>
    /// Notification codes are distinct powers of two, so several can be packed into one int with
    /// bitwise OR and tested with AND. For example, UPGRADE_DELIVERED | ENERGY_RECHARGED is 1 | 4 =
    /// 5, and 5 &amp; NOTIFICATION_DAILY_MISSIONS is 0. A new code must take the next unused bit,
    /// 128, or it would overlap an existing flag.
    /// </summary>
    public const int NOTIFICATION_UPGRADE_DELIVERED = 1;
    public const int NOTIFICATION_DAILY_MISSIONS = 2;
    public const int NOTIFICATION_ENERGY_RECHARGED = 4;
    public const int NOTIFICATION_RESULTS_LEGEND = 8;
    public const int NOTIFICATION_RESULTS_SQUAD = 16;
    public const int NOTIFICATION_DAILY_REWARD = 32;
    public const int NOTIFICATION_NEW_EVENT = 64;

    /// <summary>
    /// These are const, so the compiler copies their values into every place that reads them; other
    /// assemblies keep the old number until they are rebuilt.
    /// </summary>
    public const int VERSION_MAJOR = 0;
    public const int VERSION_MINOR = 80;

    public const float DOUBLE_CLICK_TIME = 0.25f;

    public const int MAX_WEAPON_STAT_DAMAGE = 5830;
    public const int MAX_WEAPON_STAT_FIRE_RATE = 1725;
    public const int MAX_WEAPON_STAT_ZOOM = 32;
    public const int MAX_WEAPON_STAT_ACCURACY = 1400;
    public const int MAX_WEAPON_STAT_CLIP_SIZE = 50;

    public const int MAX_ARMOR_STAT_ARMOR = 5870;
    public const int MAX_ARMOR_STAT_CAMOUFLAGE = 150;
    public const int MAX_ARMOR_STAT_BATTERY = 120;
    public const int MAX_ARMOR_STAT_SEARCHING = 450;
    public const float THERMAL_VISION_DETECTION_SPEED = 2.0f;

    /// <summary>
    /// Unlike the const fields, these rank values are mutable static fields, so they cannot serve
    /// as switch case labels, and an assignment at runtime changes them for every reader.
    /// </summary>
    public static int SQUAD_RANK_RECRUIT = 1;
    public static int SQUAD_RANK_SOLDIER = 2;
    public static int SQUAD_RANK_OFFICER = 3;
    public static int SQUAD_RANK_VICE_COMMANDER = 4;
    public static int SQUAD_RANK_COMMANDER = 5;
    
    /// <summary>
    /// UserRanks has six entries, while SquadRanks and SquadRankColors have five each, the same
    /// count as the squad rank values. Rank values start at 1 but array indices start at 0.
    /// </summary>
    public static string[] UserRanks = {"НОВИЧОК", "УЧЕНИК", "РЕКРУТ", "КАНДИДАТ", "СТАЖЕР", "КАДЕТ"};
    public static string[] SquadRanks = {"РЯДОВОЙ", "БОЕЦ", "ОФИЦЕР", "ЗАМ. КОМАНДИРА", "КОМАНДИР"};
    public static string[] SquadRankColors = {"white", "white", "white", "yellow", "red"};
    
    
    /// <summary>
    /// Members count up from 0 in declared order: Deathmatch 0, TeamBattle 1, Duel 2, Party 3,
    /// TeamParty 4.
    /// </summary>
    public enum GameType
    {
        Deathmatch = 0,
        TeamBattle,
        Duel,
        Party,
        TeamParty,
        /// <summary>
        /// Battle is an alias with the same value as Deathmatch, 0, so it takes the Deathmatch
        /// branch of every switch. A switch cannot list both names, because that would be a
        /// duplicate case label.
        /// </summary>
        Battle = Deathmatch,
    }
    
    public const int CHAT_ROOM_TYPE_GLOBAL = 0;
    public const int CHAT_ROOM_TYPE_SQUAD = 1;

    public const int SQUAD_TYPE_PUBLIC = 0;
    public const int SQUAD_TYPE_MODERATED = 1;
    public const int SQUAD_TYPE_PRIVATE = 2;
    public const string TEXT_ATTRIBUTE_SQUADCOLOR = "#0BC8F9FF";

    /// <summary>
    /// None is 0, which makes it the value of any PlayerTeam field that was never assigned.
    /// </summary>
    public enum PlayerTeam
    {
        None = 0,
        Red,
        Blue,
    }
    
    /// <summary>
    /// Values run from Money 0 to Cup 11 in declared order. Inserting or reordering members shifts
    /// every later number.
    /// </summary>
    public enum RewardType
    {
        Money = 0,
        Diamonds,
        Boosters,
        Score,
        Experience,
        WheelSpins,
        AccessoryCharm,
        AccessoryBullets,
        AccessoryCamo,
        Avatar,
        Weapon,
        Cup,
    }
    
    /// <summary>
    /// None is 0, so an unset requirement reads as None. The other members number 1 to 4 in
    /// declared order, which places LegendCupTriple at 4, after GoldLegendSquad.
    /// </summary>
    public enum PurchaseRequirement
    {
        None = 0,
        LegendCup,
        LegendCupQuad,
        GoldLegendSquad,
        LegendCupTriple,
    }

    /// <summary>
    /// Values rise from Common 0 to Legendary 3, so numeric comparisons between rarities follow
    /// this order.
    /// </summary>
    public enum Rarity
    {
        Common = 0,
        Rare,
        Epic,
        Legendary
    }

    public enum ArmorSlot
    {
        Face = 0, 
        Body,
        Head,
        Arms,
        Legs
    }

    public enum AccessorySlot
    {
        Charm = 0,
        Bullets,
        Camouflage
    }

    public enum ArmorUpgrade
    {
        Armor = 0,
        Camouflage, 
        Battery,
        Searching
    }

    public enum WeaponUpgrade
    {
        Damage = 0,
        FireRate, 
        Accuracy,
        Zoom,
        ClipSize
    }

    /// <summary>
    /// Twenty-one members numbered 0 to 20 in declared order, from BonusClip 0 to BonusArmor 20.
    /// Adding a member anywhere but the end renumbers those after it.
    /// </summary>
    public enum AbilityType 
    {
        BonusClip = 0,
        BonusScore,
        BonusMoney,
        BonusExperience,
        BonusBattery,
        EnergyRestore,
        BonusDamage,
        BonusAccuracy,
        BonusSpeed,
        Invisible,
        HealOnKill,
        FirstOnMap,
        FreeRespawn,
        FastMission,
        KillStreakUnbreakable,
        BotDetection,
        BotFastSpawn,
        OneShotKill,
        AutoShot,
        AlwaysHeadshot,
        BonusArmor,
    }

    public enum SpawnPose
    {
        Standing = 0,
        Crouching,
        Lying
    }

    /// <summary>
    /// Sixteen members, 0 to 15. Each one has a case in GetMissionDescriptionByType, so a new
    /// member also needs a case there or its description comes out empty.
    /// </summary>
    public enum DailyMissionType
    {
        PlayBattles = 0,
        PerformHeadshots,
        CollectPowerups,
        PlaySingleBattles,
        PlayTeamBattles,
        KillEnemies,
        CollectMoney,
        WinBattles,
        WinSingleBattles,
        WinTeamBattles,
        KillEnemiesHeadshot,
        KillEnemiesStanding,
        KillEnemiesCrouching,
        GetFirstPlaceTeamBattle,
        SpinWheel,
        ViewAds,
    }
    
    public const int BOOSTER_ADRENALINE = 1;
    public const int BOOSTER_ONESHOT = 2;
    public const int BOOSTER_TRACKER = 3;
    /// <summary>
    /// Each member is set from the matching BOOSTER_ constant, so casting 2 to BoosterType gives
    /// OneShotKill.
    /// </summary>
    public enum BoosterType { Adrenaline = BOOSTER_ADRENALINE, OneShotKill = BOOSTER_ONESHOT, Tracker = BOOSTER_TRACKER }
    
    public const int REASON_CANNOT_INVITE_OFFLINE = 1;
    public const int REASON_CANNOT_INVITE_IN_BATTLE = 2;

    /// <summary>
    /// Maps an invite-refusal code to localized text. Any code other than 1 or 2 returns an empty
    /// string.
    /// </summary>
    public static string GetReasonCannotInvite(int reasonId)
    {
        switch (reasonId)
        {
            case REASON_CANNOT_INVITE_OFFLINE: return LocalizationManager.GetTranslation("Battle/cannot_invite_offline");
            case REASON_CANNOT_INVITE_IN_BATTLE: return LocalizationManager.GetTranslation("Battle/cannot_invite_in_battle");
        }
        return "";
    }

    
    public const int ACHIEVEMENT_REWARD_SCORE = 1;
    public const int ACHIEVEMENT_REWARD_MONEY = 2;
    public const int ACHIEVEMENT_REWARD_DIAMONDS = 3;
    public const int ACHIEVEMENT_REWARD_EXPERIENCE = 4;
    
    public const string COLOR_ACHIEVEMENT_INCOMPLETE_NAME = "#ffffffff";
    public const string COLOR_ACHIEVEMENT_INCOMPLETE_DESC = "#999999ff";
    public const string COLOR_ACHIEVEMENT_UNCLAIMED_NAME = "#ffcc00ff";
    public const string COLOR_ACHIEVEMENT_UNCLAIMED_DESC = "#997700ff";
    public const string COLOR_ACHIEVEMENT_FINISHED_NAME = "#66aa66";
    public const string COLOR_ACHIEVEMENT_FINISHED_DESC = "#667766";

    /// <summary>
    /// Each mission type has its own translation key under "Missions/". A value outside the enum
    /// falls through to an empty string.
    /// </summary>
    public static string GetMissionDescriptionByType(DailyMissionType missionType)
    {
        switch (missionType)
        {
            case DailyMissionType.PlayBattles: return LocalizationManager.GetTranslation("Missions/play_battles");
            case DailyMissionType.PerformHeadshots: return LocalizationManager.GetTranslation("Missions/perform_headshots");
            case DailyMissionType.CollectPowerups: return LocalizationManager.GetTranslation("Missions/collect_powerups");
            case DailyMissionType.PlaySingleBattles: return LocalizationManager.GetTranslation("Missions/play_single_battles");
            case DailyMissionType.PlayTeamBattles: return LocalizationManager.GetTranslation("Missions/play_team_battles");
            case DailyMissionType.KillEnemies: return LocalizationManager.GetTranslation("Missions/kill_enemies");
            case DailyMissionType.WinBattles: return LocalizationManager.GetTranslation("Missions/win_battles");
            case DailyMissionType.WinSingleBattles: return LocalizationManager.GetTranslation("Missions/win_single_battles");
            case DailyMissionType.WinTeamBattles: return LocalizationManager.GetTranslation("Missions/win_team_battles");
            case DailyMissionType.KillEnemiesHeadshot: return LocalizationManager.GetTranslation("Missions/kill_enemies_headshot");
            case DailyMissionType.KillEnemiesStanding: return LocalizationManager.GetTranslation("Missions/kill_enemies_standing");
            case DailyMissionType.KillEnemiesCrouching: return LocalizationManager.GetTranslation("Missions/kill_enemies_crouching");
            case DailyMissionType.GetFirstPlaceTeamBattle: return LocalizationManager.GetTranslation("Missions/first_place_team_battle");
            case DailyMissionType.SpinWheel: return LocalizationManager.GetTranslation("Missions/spin_wheel");
            case DailyMissionType.ViewAds: return LocalizationManager.GetTranslation("Missions/view_ads");
            // The key for CollectMoney is "shoot_money", which does not follow the enum name, so a
            // search by member name will not find it.
            case DailyMissionType.CollectMoney: return LocalizationManager.GetTranslation("Missions/shoot_money");
        }
        return "";
    }

    /// <summary>
    /// Returns the localized label for a weapon upgrade, or an empty string for a value outside the
    /// five members.
    /// </summary>
    public static string GetWeaponUpgradeDescription(WeaponUpgrade upgradeType)
    {
        switch (upgradeType)
        {
            case WeaponUpgrade.Damage: return LocalizationManager.GetTranslation("Equipment/weapon_damage");
            case WeaponUpgrade.FireRate: return LocalizationManager.GetTranslation("Equipment/weapon_fire_rate");
            case WeaponUpgrade.Accuracy: return LocalizationManager.GetTranslation("Equipment/weapon_accuracy");
            case WeaponUpgrade.Zoom: return LocalizationManager.GetTranslation("Equipment/weapon_zoom");
            case WeaponUpgrade.ClipSize: return LocalizationManager.GetTranslation("Equipment/weapon_clip_size");
        }
        return "";
    }
    
    public static string GetArmorUpgradeDescription(ArmorUpgrade upgradeType)
    {
        switch (upgradeType)
        {
            case ArmorUpgrade.Armor: return LocalizationManager.GetTranslation("Equipment/armor_armor");
            case ArmorUpgrade.Camouflage: return LocalizationManager.GetTranslation("Equipment/armor_camouflage");
            case ArmorUpgrade.Battery: return LocalizationManager.GetTranslation("Equipment/armor_battery");
            // Searching reads the "armor_scanning" key, not one named after the member.
            case ArmorUpgrade.Searching: return LocalizationManager.GetTranslation("Equipment/armor_scanning");
        }
        return "";
    }
    
    public const string COLOR_REWARD_SCORE = "#ffcc00ff";
    public const string COLOR_REWARD_MONEY = "#ffff00ff";
    public const string COLOR_REWARD_DIAMONDS = "#00eeffff";
    
    /// <summary>
    /// Returns the localized label for an accessory slot, or an empty string for any other value.
    /// </summary>
    public static string GetAccessorySlotDescription(AccessorySlot slot)
    {
        switch (slot)
        {
            case AccessorySlot.Charm: return LocalizationManager.GetTranslation("Equipment/accessory_charm");
            case AccessorySlot.Bullets: return LocalizationManager.GetTranslation("Equipment/accessory_bullets");
            case AccessorySlot.Camouflage: return LocalizationManager.GetTranslation("Equipment/accessory_camouflage");
        }

        return "";
    }
    
    public const int INGAME_CURRENCY_MONEY = 1;
    public const int INGAME_CURRENCY_RUBIES = 2;
    /// <summary>
    /// Currency members and CurrencyType.Gold all reuse the INGAME_CURRENCY_ ints, so Gold equals
    /// Currency.Money, both 1.
    /// </summary>
    public enum Currency { Money = INGAME_CURRENCY_MONEY, Rubies = INGAME_CURRENCY_RUBIES }
    public static class CurrencyType { public const int Gold = INGAME_CURRENCY_MONEY; }
    
    public const int SHOP_ITEM_GROUP_AVATAR = 1;
    public const int SHOP_ITEM_GROUP_EMBLEM = 2;
    public const int SHOP_ITEM_GROUP_BOOSTER = 3;
    /// <summary>
    /// ShopItemGroup and ShopItemGroups hold the same three values and differ only in the name of
    /// the first member. Casting one to the other maps Cosmetic to Avatar, both 1.
    /// </summary>
    public enum ShopItemGroup { Cosmetic = SHOP_ITEM_GROUP_AVATAR, Emblem = SHOP_ITEM_GROUP_EMBLEM, Booster = SHOP_ITEM_GROUP_BOOSTER }
    public enum ShopItemGroups { Avatar = SHOP_ITEM_GROUP_AVATAR, Emblem = SHOP_ITEM_GROUP_EMBLEM, Booster = SHOP_ITEM_GROUP_BOOSTER }
    
    /// <summary>
    /// TeamBattle reads the "team_deathmatch" key. Battle takes the Deathmatch branch because both
    /// have the value 0.
    /// </summary>
    public static string GetGameModeDescription(GameType gameType)
    {
        switch (gameType)
        {
            case GameType.Deathmatch: return LocalizationManager.GetTranslation("Game Modes/deathmatch");
            case GameType.TeamBattle: return LocalizationManager.GetTranslation("Game Modes/team_deathmatch");
            case GameType.Duel: return LocalizationManager.GetTranslation("Game Modes/duel");
            // Party and TeamParty share one case, so both show the same localized text.
            case GameType.Party:
            case GameType.TeamParty: return LocalizationManager.GetTranslation("Game Modes/party");
        }
        return "";
    }
    
    /// <summary>
    /// Returns fixed English labels rather than translations, so these strings stay the same in
    /// every language. Any value outside the five modes returns an empty string.
    /// </summary>
    public static string GetSimpleGameModeDescription(GameType gameType)
    {
        switch (gameType)
        {
            case GameType.Deathmatch: return "Solo";
            case GameType.TeamBattle: return "Team";
            case GameType.Duel: return "Duel";
            case GameType.Party: return "Party Solo";
            case GameType.TeamParty: return "Party Team";
        }
        return "";
    }
}

/// <summary>
/// Reward ids 1 to 8 are plain int constants; each has a case in GetSFSField.
/// </summary>
public class VipRewardList
{
    public const int CashbackMoneyEquipment = 1;
    public const int CashbackRubiesEquipment = 2;
    public const int CashbackMoneyAccessories = 3;
    public const int CashbackRubiesAccessories = 4;
    public const int CashbackMoneyUpgrades = 5;
    public const int CashbackRubiesUpgrades = 6;
    public const int BonusMoney = 7;
    public const int BonusRubies = 8;

    /// <summary>
    /// Maps a reward id to a fixed camelCase name string. For example, 5 gives
    /// "cashbackMoneyUpgrades". Ids outside 1 to 8 give an empty string.
    /// </summary>
    public static string GetSFSField(int vipRewardId)
    {
        switch (vipRewardId)
        {
            case CashbackMoneyEquipment: return "cashbackMoneyEquipment";
            case CashbackRubiesEquipment: return "cashbackRubiesEquipment";
            case CashbackMoneyAccessories: return "cashbackMoneyAccessories";
            case CashbackRubiesAccessories: return "cashbackRubiesAccessories";
            case CashbackMoneyUpgrades: return "cashbackMoneyUpgrades";
            case CashbackRubiesUpgrades: return "cashbackRubiesUpgrades";
            case BonusMoney: return "bonusMoney";
            case BonusRubies: return "bonusRubies";
        }
        return "";
    }
}

/*
 * Holds the client's in-memory copy of the logged-in player's profile, inventory and current-match
 * state, which InitProfileInfo fills from a SmartFox ISFSObject. InitProfileInfo clears and
 * refills most collections and creates the armor and accessory slot keys that the lookup, equip
 * and stat methods later index directly, so it has to run before those methods. The equip methods
 * keep each item's Active flag in step with the ActiveWeapon, ActiveArmor and ActiveAccessories
 * references. The stat methods combine the active weapon and armor values with ability percentages
 * from equipped accessories and from the server weapon definitions. Payment and mission tracking
 * change counters in place, while the gift checks only compare balances and purchase times.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;
using I2.Loc;

public class LoggedInUserData {
    // Profile Info
    public bool JustEnteredGame = false;
    public int UserId;
    public bool IsAdmin;
    public string Username;
    /// <summary>
    /// Rebuilt from the profile by InitProfileInfo; TrackIngameDailyMissionProgress raises Progress
    /// on these entries in place.
    /// </summary>
    public List<DailyMission> DailyMissions = new List<DailyMission>();
    /// <summary>
    /// Collects each mission type that TrackIngameDailyMissionProgress advanced; a set keeps each
    /// type once, and InitProfileInfo does not clear it.
    /// </summary>
    public HashSet<Constants.DailyMissionType> MissionsProgressedIngame = new HashSet<Constants.DailyMissionType>();
    public string PasswordHash;
    /// <summary>
    /// Set to an empty string when the profile object has no secretKey key.
    /// </summary>
    public string SecretKey;
    public bool ChangedUsername;
    public bool AcceptedLicense;
    public bool TutorialDone;
    public int DailyRewardsClaimed;
    public bool CanClaimDailyReward;
    public bool CanClaimDailyDiamondsSubscription;
    /// <summary>
    /// Filled from the profile key canSpinWheel as a count.
    /// </summary>
    public int FreeWheelSpins;
    public bool IsDiamondsSubscriptionActive;
    /// <summary>
    /// Flag and Avatar start at 1 and are overwritten by InitProfileInfo with flagIcon and
    /// avatarIcon.
    /// </summary>
    public int Flag = 1;
    public int Avatar = 1;
    /// <summary>
    /// A value above zero is what IsSquadMember treats as being in a squad.
    /// </summary>
    public int Squad;
    public int SquadRank;
    public string SquadName;
    public int SquadLevel;
    public int SquadMembers;
    public bool NewSquadInvites;
    public int Score;
    public int League;
    public int AchievementsObtained;
    public bool UnclaimedAchievements;
    public int GoldLegendCups;
    public int SilverLegendCups;
    public int BronzeLegendCups;
    public int GoldSquadCups;
    public int SilverSquadCups;
    public int BronzeSquadCups;
    public int EventRank;
    public int EventScore;
    public List<int> ClaimedEventRewards = new List<int>();
    public int SquadEventRank;
    public int SquadEventScore;
    public List<int> ClaimedSquadEventRewards = new List<int>();
    /// <summary>
    /// These two hold the server arrays as received (the legend and squadBattle entries of
    /// receivedEventRewards); they are not copied into lists like the claimed rewards above.
    /// </summary>
    public ISFSArray ReceivedEventRewards;
    public ISFSArray ReceivedSquadEventRewards;
    public int Energy;
    public int Money;
    public int Diamonds;
    public int Rank;
    public int RankProgress;
    public int Level;
    public int Experience;
    public int VipStatus;
    public int VipProgress;
    /// <summary>
    /// CanGiftCurrency reads these three LastPurchasedCurrency fields; InitProfileInfo assigns none
    /// of them.
    /// </summary>
    public int LastPurchasedCurrencyType;
    public int LastPurchasedCurrencyAmount;
    /// <summary>
    /// The gift checks subtract these dates from the current time in milliseconds since the Unix
    /// epoch, so they must be stored in that unit.
    /// </summary>
    public double LastPurchasedCurrencyDate;
    public int LastPurchasedMoneyAmount;
    public double LastPurchasedMoneyDate;
    public int LastPurchasedRubiesAmount;
    public double LastPurchasedRubiesDate;
    /// <summary>
    /// GetBoosterCount returns one of these three counts according to the booster type.
    /// </summary>
    public int BoosterAdrenaline;
    public int BoosterOneShotKill;
    public int BoosterTracker;

    public List<UserWeapon> Weapons = new List<UserWeapon>();
    /// <summary>
    /// Every owned armor piece, grouped by slot. InitProfileInfo creates lists for Face, Body,
    /// Head, Arms and Legs, and the lookups index this dictionary directly, so a slot without a
    /// list throws KeyNotFoundException.
    /// </summary>
    public Dictionary<Constants.ArmorSlot, List<UserArmor>> ArmorItems = new Dictionary<Constants.ArmorSlot, List<UserArmor>>();
    /// <summary>
    /// A slot has a key only when a piece is equipped there, so callers test ContainsKey first, as
    /// HasActiveHelmet does; GetTotalArmor indexes Body, Arms and Legs without that check.
    /// </summary>
    public Dictionary<Constants.ArmorSlot, UserArmor> ActiveArmor = new Dictionary<Constants.ArmorSlot, UserArmor>();
    /// <summary>
    /// Owned accessories grouped by slot, with lists for Charm, Bullets and Camouflage created on
    /// load; each entry has a Count that ReceiveAccessories and SpendEquippedAccessories change.
    /// </summary>
    public Dictionary<Constants.AccessorySlot, List<UserAccessory>> Accessories = new Dictionary<Constants.AccessorySlot, List<UserAccessory>>();
    /// <summary>
    /// Unlike ActiveArmor, every accessory slot has a key once loaded, and null means nothing is
    /// equipped; this lets EquipAccessory read the slot without ContainsKey.
    /// </summary>
    public Dictionary<Constants.AccessorySlot, UserAccessory> ActiveAccessories = new Dictionary<Constants.AccessorySlot, UserAccessory>();
    
    /// <summary>
    /// The stat, ability and accessory members use this without null checks, so they need a profile
    /// whose weapons include one flagged Active.
    /// </summary>
    public UserWeapon ActiveWeapon;
    /// <summary>
    /// Set on each load to the server weapon definition with key 1, separately from the owned
    /// ActiveWeapon.
    /// </summary>
    public Weapon ChosenWeapon;

    public int ModelHead;
    public int ModelBody;
    public int ModelArms;
    public int ModelLegs;

    public List<SquadRequest> SquadRequests = new List<SquadRequest>();
    public List<SquadInvite> SquadInvites = new List<SquadInvite>();
    public List<PlayerGift> Gifts = new List<PlayerGift>();
    public List<int> Avatars = new List<int>();
    public List<int> Emblems = new List<int>();
    public int SquadEmblem = 1;
    public List<int> OneTimePromos = new List<int>();
    public List<int> Friends = new List<int>();
    public int UnreadSquadChatMessages = 0;
    public int FreeMessages = 0;

    public bool TutorialActive = false;

    /// <summary>
    /// Read from the repeatDeclineTimeout long in the profile.
    /// </summary>
    public double RepeatDeclineInvitationTimeout = 0.0;

    // Battle-specific data
    public string CurrentGameRoomName;
    public Constants.GameType CurrentGameType;
    public Constants.PlayerTeam CurrentGamePlayerTeam;
    public GameRoom CurrentGameRoomData = new GameRoom();
    public int CurrentGamePlayerId = -1;
    public int CurrentGameKillerId = -1;
    public BattleStats BattleStats = new BattleStats();
    public bool RunningServerSideLogic = false;
    public bool JoiningGameInProgress = false;

    /// <summary>
    /// Returns true for an empty mission list, because the loop then has nothing to reject; the
    /// Completed flags come from the server, and the progress tracking here does not set them.
    /// </summary>
    public bool AllDailyMissionsComplete {
        get {
            foreach (DailyMission mission in DailyMissions) {
                if (!mission.Completed)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Example: 2 gold, 1 silver and 3 bronze cups give 6.
    /// </summary>
    public int LegendCupCount {
        get {
            return GoldLegendCups + SilverLegendCups + BronzeLegendCups;
        }
    }

    public int SquadCupCount {
        get {
            return GoldSquadCups + SilverSquadCups + BronzeSquadCups;
        }
    }

    public bool HasLegendCups {
        get {
            return GoldLegendCups > 0 || SilverLegendCups > 0 || BronzeLegendCups > 0;
        }
    }
    
    public bool HasSquadCups {
        get {
            return GoldSquadCups > 0 || SilverSquadCups > 0 || BronzeSquadCups > 0;
        }
    }

    /// <summary>
    /// A missing Head key means no helmet, because RemoveHelmet deletes the key rather than storing
    /// null.
    /// </summary>
    public bool HasActiveHelmet {
        get {
            return ActiveArmor.ContainsKey(Constants.ArmorSlot.Head);
        }
    }

    /// <summary>
    /// HasActiveHelmet is tested first, so the indexer is never reached for a missing Head key.
    /// </summary>
    public bool HelmetHidesHead {
        get {
            return HasActiveHelmet && ActiveArmor[Constants.ArmorSlot.Head].ArmorDefinition.HideHead;
        }
    }

    /// <summary>
    /// Builds a new list on each call in the order charm, bullets, camouflage, skipping slots set
    /// to -1. An equipped id the player holds no entry for adds null, so callers must skip nulls.
    /// </summary>
    public List<UserAccessory> ActiveWeaponAccessories {
        get {
            List<UserAccessory> activeAccessories = new List<UserAccessory>();
            if (ActiveWeapon.ActiveCharm > -1) {
                activeAccessories.Add(GetAccessoryById(Constants.AccessorySlot.Charm, ActiveWeapon.ActiveCharm));
            }
            if (ActiveWeapon.ActiveBullets > -1) {
                activeAccessories.Add(GetAccessoryById(Constants.AccessorySlot.Bullets, ActiveWeapon.ActiveBullets));
            }
            if (ActiveWeapon.ActiveCamouflage > -1) {
                activeAccessories.Add(GetAccessoryById(Constants.AccessorySlot.Camouflage, ActiveWeapon.ActiveCamouflage));
            }
            return activeAccessories;
        }
    }

    public bool IsPlayingDeathmatch {
        get {
            return CurrentGameType == Constants.GameType.Deathmatch;
        }
    }

    /// <summary>
    /// TeamParty counts as a team battle here, but TrackIngameDailyMissionProgress accepts only
    /// Deathmatch and TeamBattle.
    /// </summary>
    public bool IsPlayingTeamBattle {
        get {
            return CurrentGameType == Constants.GameType.TeamBattle || CurrentGameType == Constants.GameType.TeamParty;
        }
    }

    /// <summary>
    /// Resets only the name and password hash; inventory, currencies and match state keep their
    /// values until the next InitProfileInfo.
    /// </summary>
    public void Clear() {
        Username = "";
        PasswordHash = "";
    } 

    public bool IsSquadMember() {
        return Squad > 0;
    }

    public string GetPrintName() {
        // Wraps the squad name in a Unity rich-text color tag. For example, squad ABC and user Sam
        // give "<color=#0BC8F9FF>[ABC]</color> Sam", while a player outside a squad gets just
        // "Sam".
        string squadString = IsSquadMember() ? "<color=#0BC8F9FF>[" + SquadName + "]</color> " : "";

        return squadString + Username;
    }

    /// <summary>
    /// Takes the booster type as an int and compares it with the enum values cast to int; any other
    /// value returns 0.
    /// </summary>
    public int GetBoosterCount(int boosterType) {
        switch (boosterType) {
            case (int)Constants.BoosterType.Adrenaline:
                return BoosterAdrenaline;
            case (int)Constants.BoosterType.OneShotKill:
                return BoosterOneShotKill;
            case (int)Constants.BoosterType.Tracker:
                return BoosterTracker;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Deducts only when the balance covers the amount, and leaves the balance unchanged when it
    /// returns false. Example: with Money 100, an amount of 120 returns false and Money stays 100.
    /// </summary>
    public bool PayMoney(int amount) {
        if (Money >= amount) {
            Money -= amount;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same rule as PayMoney, applied to Diamonds.
    /// </summary>
    public bool PayDiamonds(int amount) {
        if (Diamonds >= amount) {
            Diamonds -= amount;
            return true;
        }
        return false;
    }

    public bool HasWeapon(int weaponId) {
        foreach (UserWeapon weapon in Weapons) {
            if (weapon.WeaponId == weaponId)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Indexes ArmorItems by slot, so the slot's list must exist; InitProfileInfo creates lists for
    /// its five slots.
    /// </summary>
    public bool HasArmor(Constants.ArmorSlot slot, int armorId) {
        foreach (UserArmor armor in ArmorItems[slot]) {
            if (armor.ArmorId == armorId)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the first owned weapon with this id, or null when none matches.
    /// </summary>
    public UserWeapon GetWeapon(int weaponId) {
        foreach (UserWeapon weapon in Weapons) {
            if (weapon.WeaponId == weaponId)
                return weapon;
        }
        return null;
    }

    public UserArmor GetArmor(Constants.ArmorSlot slot, int armorId) {
        foreach (UserArmor armor in ArmorItems[slot]) {
            if (armor.ArmorId == armorId)
                return armor;
        }
        return null;
    }

    /// <summary>
    /// Returns null when the slot holds no entry with this id; this is how an equipped but unowned
    /// id shows up as null in ActiveWeaponAccessories.
    /// </summary>
    public UserAccessory GetAccessoryById(Constants.AccessorySlot slot, int id) {
        foreach (UserAccessory accessory in Accessories[slot]) {
            if (accessory.AccessoryId == id)
                return accessory;
        }
        return null;
    }

    /// <summary>
    /// Finds the owned entry by the definition's Slot and AccessoryId; ReceiveAccessories uses the
    /// null result to decide whether to create an entry.
    /// </summary>
    public UserAccessory GetAccessory(Accessory accessory) {
        foreach (UserAccessory userAccessory in Accessories[accessory.Slot]) {
            if (userAccessory.AccessoryId == accessory.AccessoryId)
                return userAccessory;
        }
        return null;
    }

    /// <summary>
    /// Returns 0 when the player has no entry for the accessory, and otherwise the entry's Count,
    /// which can itself be 0 after spending.
    /// </summary>
    public int GetAccessoryCount(Accessory accessory) {
        foreach (UserAccessory userAccessory in Accessories[accessory.Slot]) {
            if (userAccessory.AccessoryId == accessory.AccessoryId)
                return userAccessory.Count;
        }
        return 0;
    }

    /// <summary>
    /// Reads the id stored on ActiveWeapon for the slot; -1 means an empty slot here and is also
    /// returned for any slot outside the three handled.
    /// </summary>
    public int GetActiveAccessoryForActiveWeapon(Constants.AccessorySlot slot) {
        switch (slot) {
            case Constants.AccessorySlot.Charm:
                return ActiveWeapon.ActiveCharm;
            case Constants.AccessorySlot.Camouflage:
                return ActiveWeapon.ActiveCamouflage;
            case Constants.AccessorySlot.Bullets:
                return ActiveWeapon.ActiveBullets;
            default:
                return -1;
        }
    }

    /// <summary>
    /// Adds count to an existing entry, or creates an entry holding exactly count. For example,
    /// holding 3 and receiving 2 leaves 5, while a first grant of 2 adds a new entry with Count 2.
    /// </summary>
    public void ReceiveAccessories(Accessory accessory, int count) {
        UserAccessory accessoryInventoryEntry = GetAccessory(accessory);
        if (accessoryInventoryEntry == null) {
            accessoryInventoryEntry = new UserAccessory(accessory);
            accessoryInventoryEntry.Count = count;
            Accessories[accessory.Slot].Add(accessoryInventoryEntry);
        } else {
            accessoryInventoryEntry.Count += count;
        }
    }

    /// <summary>
    /// Uses up one of each accessory on the active weapon; when a count reaches 0 or below, that
    /// slot on ActiveWeapon is cleared to -1. The inventory entry stays in Accessories with Count
    /// 0. ActiveWeaponAccessories builds its list before the loop, so clearing a slot mid-loop does
    /// not change what is iterated.
    /// </summary>
    public void SpendEquippedAccessories() {
        foreach (UserAccessory accessory in ActiveWeaponAccessories) {
            // An equipped id the player holds no entry for is null here, as in the ability loops.
            if (accessory == null) continue;
            accessory.Count -= 1;
            if (accessory.Count <= 0) {
                switch (accessory.Slot) {
                    case Constants.AccessorySlot.Charm:
                        ActiveWeapon.ActiveCharm = -1;
                        break;
                    case Constants.AccessorySlot.Bullets:
                        ActiveWeapon.ActiveBullets = -1;
                        break;
                    case Constants.AccessorySlot.Camouflage:
                        ActiveWeapon.ActiveCamouflage = -1;
                        break;
                }
            }
        }
    }
    
    /// <summary>
    /// Moves the Active flag from the current ActiveWeapon to the matching weapon and stops; an id
    /// not in Weapons leaves everything unchanged. The current ActiveWeapon is dereferenced, so one
    /// must already be set.
    /// </summary>
    public void EquipWeapon(int weaponId) {
        foreach (UserWeapon weapon in Weapons) {
            if (weapon.WeaponId == weaponId) {
                ActiveWeapon.Active = false;
                weapon.Active = true;
                ActiveWeapon = weapon;
                return;
            }
        }
    }

    /// <summary>
    /// An armorId that is not owned in this slot changes nothing, and the slot's list must exist.
    /// </summary>
    public void EquipArmor(Constants.ArmorSlot slot, int armorId) {
        foreach (UserArmor armor in ArmorItems[slot]) {
            if (armor.ArmorId == armorId) {
                // The old piece is deactivated first so only one item per slot carries Active.
                // The assignment after the if sets the slot either way.
                if (ActiveArmor.ContainsKey(slot)) {
                    ActiveArmor[slot].Active = false;
                } else {
                    ActiveArmor[slot] = armor;
                }
                armor.Active = true;
                ActiveArmor[slot] = armor;
                return;
            }
        }
    }

    /// <summary>
    /// The head slot can be emptied by removing its key, after which HasActiveHelmet turns false
    /// and GetTotalArmor skips the helmet.
    /// </summary>
    public void RemoveHelmet() {
        if (ActiveArmor.ContainsKey(Constants.ArmorSlot.Head)) {
            ActiveArmor[Constants.ArmorSlot.Head].Active = false;
            ActiveArmor.Remove(Constants.ArmorSlot.Head);
        }
    }

    /// <summary>
    /// First writes the id onto every owned weapon with this weaponId. It then clears the Active
    /// flag of the previous entry in ActiveAccessories, marks the matching inventory entry Active
    /// and stores it there. The null check on ActiveAccessories[slot] needs the key to exist, which
    /// InitProfileInfo ensures by seeding every slot with null.
    /// </summary>
    public void EquipAccessory(int weaponId, Constants.AccessorySlot slot, int accessoryId) {
        foreach (UserWeapon weapon in Weapons) {
            if (weapon.WeaponId == weaponId) {
                switch (slot) {
                    case Constants.AccessorySlot.Charm:
                        weapon.ActiveCharm = accessoryId;
                        break;
                    case Constants.AccessorySlot.Bullets:
                        weapon.ActiveBullets = accessoryId;
                        break;
                    case Constants.AccessorySlot.Camouflage:
                        weapon.ActiveCamouflage = accessoryId;
                        break;
                }
            }
        }
        foreach (UserAccessory accessory in Accessories[slot]) {
            if (accessory.AccessoryId == accessoryId) {
                if (ActiveAccessories[slot] != null) {
                    ActiveAccessories[slot].Active = false;
                } 
                accessory.Active = true;
                ActiveAccessories[slot] = accessory;
                return;
            }
        }
    }

    /// <summary>
    /// Passes -1, the value that ActiveWeaponAccessories and GetActiveAccessoryForActiveWeapon
    /// treat as an empty slot.
    /// </summary>
    public void UnequipAccessory(int weaponId, Constants.AccessorySlot slot) {
        EquipAccessory(weaponId, slot, -1);
    }

    /// <summary>
    /// Compares only SquadId, so any request for the same squad matches.
    /// </summary>
    public bool HasSquadRequest(int squadId) {
        foreach (SquadRequest request in SquadRequests) {
            if (request.SquadId == squadId) {
                return true;
            }
        }
        return false;
    }

    public bool HasSquadInvite(int squadId) {
        foreach (SquadInvite invite in SquadInvites) {
            if (invite.SquadId == squadId) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns false when Money is below the last purchased money amount; otherwise returns true
    /// only within the server's HoursToGiftCurrency window after the purchase. The current time is
    /// taken as milliseconds since the Unix epoch from UtcNow. Example: 24 hours gives a window of
    /// 24*60*60*1000 = 86,400,000 ms, so a purchase made 90,000,000 ms ago returns false.
    /// </summary>
    public bool CanGiftMoney() {
        if (Money < LastPurchasedMoneyAmount) {
            return false;
        }
        double currentTimestamp = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
        double offsetTimestamp = SmartFoxConnection.ServerData.HoursToGiftCurrency * 60 * 60 * 1000;
        return (currentTimestamp - LastPurchasedMoneyDate <= offsetTimestamp);
    }

    /// <summary>
    /// Same window as CanGiftMoney, using Diamonds against the last purchased rubies amount and
    /// date.
    /// </summary>
    public bool CanGiftRubies() {
        if (Diamonds < LastPurchasedRubiesAmount) {
            return false;
        }
        double currentTimestamp = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
        double offsetTimestamp = SmartFoxConnection.ServerData.HoursToGiftCurrency * 60 * 60 * 1000;
        return (currentTimestamp - LastPurchasedRubiesDate <= offsetTimestamp);
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so each currency type is checked against its own balance;
    /// any type other than Money or Diamonds skips the balance check and goes straight to the time
    /// window.
    /// </summary>
    public bool CanGiftCurrency() {
        if (LastPurchasedCurrencyType == (int)Constants.RewardType.Money && Money < LastPurchasedCurrencyAmount ||
            LastPurchasedCurrencyType == (int)Constants.RewardType.Diamonds && Diamonds < LastPurchasedCurrencyAmount ) {
            return false;
        }
        double currentTimestamp = (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
        double offsetTimestamp = SmartFoxConnection.ServerData.HoursToGiftCurrency * 60 * 60 * 1000;
        return (currentTimestamp - LastPurchasedCurrencyDate <= offsetTimestamp);
    }

    /// <summary>
    /// Adds the squad level's BonusDamage percent to the BonusDamage ability total, scales the
    /// active weapon's Damage stat by it and floors the result. The squad level is read from
    /// SmartFoxConnection.LoggedInUser, not from this object. Example: damage 33 with a squad bonus
    /// of 5 and an ability bonus of 5 gives 33 * 110 / 100 = 36.3, floored to 36.
    /// </summary>
    public int GetWeaponDamage() {
        int bonusFromSquad = SmartFoxConnection.ServerData.SquadLevels[SmartFoxConnection.LoggedInUser.SquadLevel].BonusDamage;
        int bonusDamagePercent = bonusFromSquad + GetTotalAbilityValue(Constants.AbilityType.BonusDamage);
        return Mathf.FloorToInt(ActiveWeapon.GetStatValue(Constants.WeaponUpgrade.Damage) * (100 + bonusDamagePercent) / 100f);
    }

    /// <summary>
    /// The clip bonus is a flat count added to the stat, not a percentage; for example, clip 30
    /// with an ability total of 5 gives 35.
    /// </summary>
    public int GetClipSize() {
        int bonusClip = GetTotalAbilityValue(Constants.AbilityType.BonusClip);
        return ActiveWeapon.GetStatValue(Constants.WeaponUpgrade.ClipSize) + bonusClip;
    }

    /// <summary>
    /// Sums the armor stat of the helmet, when present, and of the body, arms and legs pieces,
    /// which must all be equipped because they are indexed without a check; the face slot is not
    /// counted. The sum is then scaled by the BonusArmor percent and truncated. Example: 10 + 20 +
    /// 15 + 12 = 57, and 10 percent gives 62.7, cast to 62.
    /// </summary>
    public int GetTotalArmor() {
        int totalArmor = 0;
        if (HasActiveHelmet) {
            totalArmor += ActiveArmor[Constants.ArmorSlot.Head].GetStatValue(Constants.ArmorUpgrade.Armor);
        }
        totalArmor += ActiveArmor[Constants.ArmorSlot.Body].GetStatValue(Constants.ArmorUpgrade.Armor);
        totalArmor += ActiveArmor[Constants.ArmorSlot.Arms].GetStatValue(Constants.ArmorUpgrade.Armor);
        totalArmor += ActiveArmor[Constants.ArmorSlot.Legs].GetStatValue(Constants.ArmorUpgrade.Armor);

        int bonusArmorPercent = GetTotalAbilityValue(Constants.AbilityType.BonusArmor);
        totalArmor = (int) (totalArmor * (100f + bonusArmorPercent) / 100f);

        return totalArmor;
    }

    /// <summary>
    /// Returns 0 without a helmet; otherwise returns the helmet's Battery stat scaled by the
    /// BonusBattery percent and floored, so 50 with 15 percent gives 57.5, floored to 57.
    /// </summary>
    public int GetThermalVisionBattery() {
        if (HasActiveHelmet) {
            int battery = ActiveArmor[Constants.ArmorSlot.Head].GetStatValue(Constants.ArmorUpgrade.Battery);
            int bonusPercent = GetTotalAbilityValue(Constants.AbilityType.BonusBattery);
            return Mathf.FloorToInt(battery * (100f + bonusPercent) / 100f);
        }
        return 0;
    }

    /// <summary>
    /// Adds the Value of every ability of the given type, first from the accessories on the active
    /// weapon (skipping nulls), then from the server definition of the active weapon looked up by
    /// WeaponId. Two sources of 10 give 20, and no match gives 0.
    /// </summary>
    public int GetTotalAbilityValue(Constants.AbilityType type) {
        int totalValue = 0;

        foreach (UserAccessory accessory in ActiveWeaponAccessories) {
            if (accessory != null) {
                foreach (EquipmentAbility ability in accessory.AccessoryDefinition.Abilities) {
                    if (ability.Type == type) {
                        totalValue += ability.Value;
                    }
                }
            }
        }
        foreach (EquipmentAbility ability in SmartFoxConnection.ServerData.Weapons[ActiveWeapon.WeaponId].Abilities) {
            if (ability.Type == type) {
                totalValue += ability.Value;
            }
        }

        return totalValue;
    }

    /// <summary>
    /// Checks the same sources in the same order as GetTotalAbilityValue but stops at the first
    /// match instead of summing, so it also returns true for an ability whose Value is 0.
    /// </summary>
    public bool HasAbility(Constants.AbilityType type) {
        foreach (UserAccessory accessory in ActiveWeaponAccessories) {
            if (accessory != null) {
                foreach (EquipmentAbility ability in accessory.AccessoryDefinition.Abilities) {
                    if (ability.Type == type) {
                        return true;
                    }
                }
            }
        }
        foreach (EquipmentAbility ability in SmartFoxConnection.ServerData.Weapons[ActiveWeapon.WeaponId].Abilities) {
            if (ability.Type == type) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Does nothing outside Deathmatch and TeamBattle. A FastMission value above zero, read through
    /// ActiveWeapon.GetAbilityValue, triples the amount. Each mission of this type still below its
    /// goal is raised, capped at GoalAmount, and its type is recorded in MissionsProgressedIngame.
    /// Example: goal 10, progress 8 and amount 2 tripled to 6 give min(14, 10) = 10.
    /// </summary>
    public void TrackIngameDailyMissionProgress(Constants.DailyMissionType type, int amount) {
        if (CurrentGameType != Constants.GameType.Deathmatch && CurrentGameType != Constants.GameType.TeamBattle) {
            return;
        }

        if (ActiveWeapon.GetAbilityValue(Constants.AbilityType.FastMission) > 0) {
            amount *= 3;
        }

        for (int i = 0; i < DailyMissions.Count; i++) {
            DailyMission mission = DailyMissions[i];
            if (mission.MissionType == type && mission.Progress < mission.GoalAmount) {
                mission.Progress = Mathf.Min(mission.Progress + amount, mission.GoalAmount);
                if (!MissionsProgressedIngame.Contains(mission.MissionType)) {
                    MissionsProgressedIngame.Add(mission.MissionType);
                }
            }
        }
    }

    /// <summary>
    /// Copies the server profile into this object and into the local PlayerPrefs. Most keys are
    /// read without a presence check, so the profile must contain them; only secretKey, settings,
    /// squadName, squadEmblem and oneTimePromos are optional and get defaults or are skipped. A
    /// second call after a new login overwrites the scalar fields and clears each collection before
    /// refilling it.
    /// </summary>
    public void InitProfileInfo(ISFSObject profileObject) {
        UserId = profileObject.GetInt("id");
        IsAdmin = profileObject.GetBool("isAdmin");
        Username = profileObject.GetUtfString("name");
        if (profileObject.ContainsKey("secretKey")) {
            SecretKey = profileObject.GetUtfString("secretKey");
        } else {
            SecretKey = "";
        }
        ChangedUsername = profileObject.GetBool("changedUsername");
        AcceptedLicense = profileObject.GetBool("acceptedLicense");
        TutorialDone = profileObject.GetBool("tutorialDone");
        DailyRewardsClaimed = profileObject.GetInt("dailyRewardsClaimed");
        // Notifications is stored as a device preference rather than a field, and is saved at
        // once.
        PlayerPrefs.SetInt("Notifications", profileObject.GetInt("notifications"));
        PlayerPrefs.Save();

        // The settings are applied right away to PlayerPrefs, localization, volume and graphics.
        if (profileObject.ContainsKey("settings")) {
            InitUserSettingsFromSFS(profileObject.GetSFSObject("settings"));
        }

        CanClaimDailyReward = profileObject.GetBool("canClaimDailyReward");
        CanClaimDailyDiamondsSubscription = profileObject.GetBool("canClaimDailyDiamondsSubscription");
        FreeWheelSpins = profileObject.GetInt("canSpinWheel");
        IsDiamondsSubscriptionActive = profileObject.GetBool("isDiamondsSubscriptionActive");
        Flag = profileObject.GetInt("flagIcon");
        Avatar = profileObject.GetInt("avatarIcon");
        Squad = profileObject.GetInt("squad");
        SquadRank = profileObject.GetInt("squadRank");
        SquadName = profileObject.ContainsKey("squadName") ? profileObject.GetUtfString("squadName") : "";
        SquadEmblem = profileObject.ContainsKey("squadEmblem") ? profileObject.GetInt("squadEmblem") : 1;
        SquadLevel = profileObject.GetInt("squadLevel");
        SquadMembers = profileObject.GetInt("squadMembers");
        NewSquadInvites = profileObject.GetBool("newSquadInvites");
        Energy = profileObject.GetInt("energy");
        Score = profileObject.GetInt("score");
        League = profileObject.GetInt("league");
        AchievementsObtained = profileObject.GetInt("achievementsObtained");
        UnclaimedAchievements = profileObject.GetBool("unclaimedAchievements");
        // eventRanking and squadEventRanking are nested objects, each holding a rank and a score.
        EventRank = profileObject.GetSFSObject("eventRanking").GetInt("rank");
        EventScore = profileObject.GetSFSObject("eventRanking").GetInt("score");
        ClaimedEventRewards.Clear();
        foreach (int reward in profileObject.GetSFSArray("claimedEventRewards")) {
            ClaimedEventRewards.Add(reward);
        }
        ClaimedSquadEventRewards.Clear();
        foreach (int reward in profileObject.GetSFSArray("claimedSquadEventRewards")) {
            ClaimedSquadEventRewards.Add(reward);
        }
        SquadEventRank = profileObject.GetSFSObject("squadEventRanking").GetInt("rank");
        SquadEventScore = profileObject.GetSFSObject("squadEventRanking").GetInt("score");
        ReceivedEventRewards = profileObject.GetSFSObject("receivedEventRewards").GetSFSArray("legend");
        ReceivedSquadEventRewards = profileObject.GetSFSObject("receivedEventRewards").GetSFSArray("squadBattle");
        Money = profileObject.GetInt("money");
        Diamonds = profileObject.GetInt("diamonds");
        Rank = profileObject.GetInt("rank");
        RankProgress = profileObject.GetInt("rankProgress");
        Level = profileObject.GetInt("level");
        Experience = profileObject.GetInt("experience");
        GoldLegendCups = profileObject.GetInt("goldLegendCups");
        SilverLegendCups = profileObject.GetInt("silverLegendCups");
        BronzeLegendCups = profileObject.GetInt("bronzeLegendCups");
        GoldSquadCups = profileObject.GetInt("goldSquadCups");
        SilverSquadCups = profileObject.GetInt("silverSquadCups");
        BronzeSquadCups = profileObject.GetInt("bronzeSquadCups");
        VipStatus = profileObject.GetInt("vipStatus");
        VipProgress = profileObject.GetInt("vipProgress");
        LastPurchasedMoneyAmount = profileObject.GetInt("lastPurchasedMoneyAmount");
        // The purchase dates arrive as longs and are widened into the double fields that the gift
        // checks compare.
        LastPurchasedMoneyDate = profileObject.GetLong("lastPurchasedMoneyDate");
        LastPurchasedRubiesAmount = profileObject.GetInt("lastPurchasedRubiesAmount");
        LastPurchasedRubiesDate = profileObject.GetLong("lastPurchasedRubiesDate");
        BoosterAdrenaline = profileObject.GetInt("boosterAdrenaline");
        BoosterOneShotKill = profileObject.GetInt("boosterOneShotKill");
        BoosterTracker = profileObject.GetInt("boosterTracker");
        FreeMessages = profileObject.GetInt("freeMessages");


        // Clearing all lists so they aren't duplicated if user logs out and logs in again
        Weapons.Clear();
        // ActiveWeapon becomes the last weapon flagged Active; if none is flagged, it keeps the
        // reference it had before this call.
        foreach(ISFSObject sfsWeapon in profileObject.GetSFSArray("weapons")) {
            var weapon = new UserWeapon(sfsWeapon);
            Weapons.Add(weapon);
            if (weapon.Active) {
                ActiveWeapon = weapon;
            }
        }

        // The five slot lists are created before ReadArmorItems, which adds to
        // ArmorItems[armor.Slot] and would throw KeyNotFoundException for a slot without a list.
        // ActiveArmor is cleared so pieces from an earlier login do not stay equipped.
        ArmorItems.Clear();
        ArmorItems[Constants.ArmorSlot.Face] = new List<UserArmor>();
        ArmorItems[Constants.ArmorSlot.Body] = new List<UserArmor>();
        ArmorItems[Constants.ArmorSlot.Head] = new List<UserArmor>();
        ArmorItems[Constants.ArmorSlot.Arms] = new List<UserArmor>();
        ArmorItems[Constants.ArmorSlot.Legs] = new List<UserArmor>();
        ActiveArmor.Clear();
        ReadArmorItems(profileObject.GetSFSArray("armor"));

        Accessories.Clear();
        Accessories[Constants.AccessorySlot.Charm] = new List<UserAccessory>();
        Accessories[Constants.AccessorySlot.Bullets] = new List<UserAccessory>();
        Accessories[Constants.AccessorySlot.Camouflage] = new List<UserAccessory>();
        ActiveAccessories.Clear();
        // Seeding each slot with null keeps the key present for EquipAccessory's check, while
        // marking nothing as equipped until ReadAccessories finds an active entry.
        ActiveAccessories[Constants.AccessorySlot.Charm] = null;
        ActiveAccessories[Constants.AccessorySlot.Bullets] = null;
        ActiveAccessories[Constants.AccessorySlot.Camouflage] = null;
        ReadAccessories(profileObject.GetSFSArray("accessories"));

        DailyMissions.Clear();
        foreach (ISFSObject sfsMissionEntry in profileObject.GetSFSArray("dailyMissions")) {
            DailyMissions.Add(new DailyMission(sfsMissionEntry));
        }

        SquadRequests.Clear();
        foreach (ISFSObject sfsRequest in profileObject.GetSFSArray("squadRequests")) {
            // The server sends only a squadId for each request; UserId is filled with this
            // player's id.
            SquadRequest squadRequest = new SquadRequest();
            squadRequest.UserId = UserId;
            squadRequest.SquadId = sfsRequest.GetInt("squadId");
            SquadRequests.Add(squadRequest);
        }

        SquadInvites.Clear();
        foreach (ISFSObject sfsInvite in profileObject.GetSFSArray("squadInvites")) {
            SquadInvite squadInvite = new SquadInvite(sfsInvite);
            SquadInvites.Add(squadInvite);
        }

        Avatars.Clear();
        foreach (int avatar in profileObject.GetSFSArray("avatars")) {
           Avatars.Add(avatar);
        }

        Emblems.Clear();
        foreach (int emblem in profileObject.GetSFSArray("emblems")) {
           Emblems.Add(emblem);
        }

        OneTimePromos.Clear();
        // oneTimePromos is optional; when the key is absent, the list stays empty after the Clear.
        if (profileObject.ContainsKey("oneTimePromos")) {
            foreach (int promoId in profileObject.GetSFSArray("oneTimePromos")) {
               OneTimePromos.Add(promoId);
            }
        }

        Friends.Clear();
        foreach (int friendId in profileObject.GetSFSArray("friends")) {
           Friends.Add(friendId);
        }

        Gifts.Clear();
        foreach (ISFSObject sfsGift in profileObject.GetSFSArray("gifts")) {
            Gifts.Add(new PlayerGift(sfsGift));
        }

        RepeatDeclineInvitationTimeout = profileObject.GetLong("repeatDeclineTimeout");

        // The weapon definition with key 1 becomes ChosenWeapon, so ServerData.Weapons must
        // already be loaded with that key.
        ChosenWeapon = SmartFoxConnection.ServerData.Weapons[1]; // Set default chosen weapon

        // The FirstTimeSquad preference makes the analytics event fire only once per device, on
        // the first load that finds the player in a squad.
        if (Squad > 0 && !PlayerPrefs.HasKey("FirstTimeSquad")) {
            PlayerPrefs.SetInt("FirstTimeSquad", 1);
            PlayerPrefs.Save();
            AppMetrica.Instance.ReportEvent("FirstTimeSquad");
        }
    }

    /// <summary>
    /// Copies the server-side settings object into PlayerPrefs, storing booleans as 1 or 0 because
    /// PlayerPrefs has no bool type. VolumeControl.InitializeVolume runs after the three volume
    /// keys are written, SettingsController.SetupGraphicsQuality runs after GraphicsQuality, and a
    /// single Save at the end flushes everything.
    /// </summary>
    private void InitUserSettingsFromSFS(ISFSObject sfsObject) {
        PlayerPrefs.SetInt("ChatRegion", sfsObject.GetInt("chatRegion"));

        // The server sends a numeric language id, which Utils.GetLanguageByID converts before it
        // is assigned.
        LocalizationManager.CurrentLanguage = Utils.GetLanguageByID(sfsObject.GetInt("language"));
        PlayerPrefs.SetFloat("MusicVolume", sfsObject.GetFloat("volumeMusic"));
        PlayerPrefs.SetFloat("SoundEffectsVolume", sfsObject.GetFloat("volumeSound"));
        PlayerPrefs.SetFloat("AmbienceVolume", sfsObject.GetFloat("volumeAmbient"));
        VolumeControl.InitializeVolume();

        PlayerPrefs.SetInt("FPSLimit", sfsObject.GetBool("fpsLimit") ? 1 : 0);
        PlayerPrefs.SetInt("GraphicsQuality", sfsObject.GetInt("graphicsQuality"));
        SettingsController.SetupGraphicsQuality();

        PlayerPrefs.SetFloat("AimingZoom", sfsObject.GetFloat("aimingZoom"));
        PlayerPrefs.SetFloat("AimingNoZoom", sfsObject.GetFloat("aimingNoZoom"));
        PlayerPrefs.SetInt("MaxZoom", sfsObject.GetInt("maxZoom"));
        PlayerPrefs.SetInt("TwoFingerZoom", sfsObject.GetBool("twoFingerZoom") ? 1 : 0);

        PlayerPrefs.SetInt("KillMessages", sfsObject.GetBool("killMessages") ? 1 : 0);
        PlayerPrefs.SetInt("ScoringMessages", sfsObject.GetBool("scoringMessages") ? 1 : 0);
        PlayerPrefs.SetInt("Blood", sfsObject.GetBool("blood") ? 1 : 0);
        PlayerPrefs.SetInt("ButtonsOnTop", sfsObject.GetBool("buttonsOnTop") ? 1 : 0);
        PlayerPrefs.SetInt("VerticalZoomSlider", sfsObject.GetBool("verticalZoomSlider") ? 1 : 0);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Each piece goes into its slot's list. When several pieces of one slot are flagged Active,
    /// the last one read stays in ActiveArmor, and a slot with none has no key.
    /// </summary>
    private void ReadArmorItems(ISFSArray sfsArmorList) {
        foreach(ISFSObject sfsArmor in sfsArmorList) {
            UserArmor armor = new UserArmor(sfsArmor);
            ArmorItems[armor.Slot].Add(armor);
            if (armor.Active) {
                ActiveArmor[armor.Slot] = armor;
            }
        }
    }

    /// <summary>
    /// Works like ReadArmorItems, except that an accessory slot without an active entry keeps the
    /// null stored there beforehand.
    /// </summary>
    private void ReadAccessories(ISFSArray sfsAccessoryList) {
        foreach(ISFSObject sfsAccessory in sfsAccessoryList) {
            UserAccessory accessory = new UserAccessory(sfsAccessory);
            Accessories[accessory.Slot].Add(accessory);
            if (accessory.Active) {
                ActiveAccessories[accessory.Slot] = accessory;
            }
        }
    }
}

/// <summary>
/// One daily mission as sent by the server, with reqAmount stored as GoalAmount;
/// LoggedInUserData.TrackIngameDailyMissionProgress later raises Progress in place, while Completed
/// stays as loaded.
/// </summary>
public class DailyMission {
    public Constants.DailyMissionType MissionType;
    public int GoalAmount;
    public int Progress;
    public Constants.RewardType RewardType;
    public int Reward;
    public bool Completed;

    public DailyMission(ISFSObject sfsObject) {
        // The ints are cast straight to the enums, so an unknown number becomes an enum value with
        // no named member.
        MissionType = (Constants.DailyMissionType)sfsObject.GetInt("missionType");
        GoalAmount = sfsObject.GetInt("reqAmount");
        Progress = sfsObject.GetInt("progress");
        RewardType = (Constants.RewardType)sfsObject.GetInt("rewardType");
        Reward = sfsObject.GetInt("reward");
        Completed = sfsObject.GetBool("completed");
    }
}

/*
 * Tracks one weapon a user owns: its active flag, battle statistics, the accessory chosen in each
 * of three slots, a level per upgradable stat and the state of a pending upgrade delivery.
 * GetStatValue combines the Weapon definition from ServerData with the stat's level.
 * GetModifiedStatValue then adds bonuses that GetAbilityValue sums from the active accessories'
 * abilities. Upgrade raises one level and clears the delivery state.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using System;

public class UserWeapon
{
	public int WeaponId;
	public bool Active;
	public int Battles;
	public int Wins;
	public int Shots;
	public int ShotsHits;
	public int Headshots;
	public int Kills;
	public bool UpgradeDeliveryInProgress;
	public Constants.WeaponUpgrade DeliveredUpgradeType;
	public double DeliveredUpgradeDate;

	//Client-only
	public Weapon BaseWeapon
	{
		get
		{
			return SmartFoxConnection.ServerData.Weapons[this.WeaponId];
		}
	}

	public int AccuracyPercent
	{
		get
		{
			// With no shots the result is 0, which also keeps the division from running on zero.
			// Otherwise 37 hits from 50 shots give floor(74.0) = 74.
			if (Shots <= 0)
			{
				return 0;
			}

			return UnityEngine.Mathf.FloorToInt(ShotsHits * 100f / Shots);
		}
	}

	/// <summary>
	/// -1 means no accessory in that slot, and GetAbilityValue skips such a slot. Any other id must
	/// exist in ServerData.Accessories for that slot.
	/// </summary>
	public int ActiveCharm = -1;
	public int ActiveBullets = -1;
	public int ActiveCamouflage = -1;
	/// <summary>
	/// Levels start at 1, the level at which GetStatValue returns the base stat.
	/// </summary>
	public int Damage = 1;
	public int FireRate = 1;
	public int Accuracy = 1;
	public int Zoom = 1;
	public int ClipSize = 1;

	/// <summary>
	/// Keeps the defaults above: no accessories, every level at 1 and all statistics at zero.
	/// </summary>
	public UserWeapon(int weaponId)
	{
		this.WeaponId = weaponId;
	}

	public UserWeapon(ISFSObject sfsObject)
	{
		this.WeaponId = sfsObject.GetInt("weaponId");
		this.Active = sfsObject.GetBool("active");

		this.ActiveCharm = sfsObject.GetInt("activeCharm");
		this.ActiveBullets = sfsObject.GetInt("activeBullets");
		this.ActiveCamouflage = sfsObject.GetInt("activeCamouflage");

		this.Damage = sfsObject.GetInt("damage");
		this.FireRate = sfsObject.GetInt("fireRate");
		this.Accuracy = sfsObject.GetInt("accuracy");
		this.Zoom = sfsObject.GetInt("zoom");
		this.ClipSize = sfsObject.GetInt("clipSize");

		this.Battles = sfsObject.GetInt("battles");
		this.Wins = sfsObject.GetInt("wins");
		this.Shots = sfsObject.GetInt("shots");
		this.ShotsHits = sfsObject.GetInt("shotsHits");
		this.Kills = sfsObject.GetInt("kills");
		this.Headshots = sfsObject.GetInt("headshots");

		this.UpgradeDeliveryInProgress = sfsObject.GetBool("upgradeDeliveryInProgress");
		this.DeliveredUpgradeType = (Constants.WeaponUpgrade)sfsObject.GetInt("deliveredUpgradeType");
		this.DeliveredUpgradeDate = sfsObject.GetLong("deliveredUpgradeDate");
	}

	public bool IsAccessoryActive(Accessory accessory)
	{
		// The accessory's slot decides which active id is compared, so the same id in another slot
		// does not match.
		switch (accessory.Slot)
		{
			case Constants.AccessorySlot.Charm:
				return this.ActiveCharm == accessory.AccessoryId;
			case Constants.AccessorySlot.Bullets:
				return this.ActiveBullets == accessory.AccessoryId;
			case Constants.AccessorySlot.Camouflage:
				return this.ActiveCamouflage == accessory.AccessoryId;
		}

		return false;
	}

	public int GetAbilityValue(Constants.AbilityType type)
	{
		int value = 0;

		// Every matching ability entry is added, even two on one accessory. A charm giving
		// BonusDamage 10 with bullets giving BonusDamage 5 yields 15.
		if(this.ActiveCharm != -1)
		{
			List<EquipmentAbility> abilities = SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Charm][this.ActiveCharm].Abilities;

			foreach (EquipmentAbility ability in abilities)
			{
				if (ability.Type == type)
				{
					value += ability.Value;
				}
			}
		}

		if (this.ActiveBullets != -1)
		{
			List<EquipmentAbility> abilities = SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Bullets][this.ActiveBullets].Abilities;

			foreach (EquipmentAbility ability in abilities)
			{
				if (ability.Type == type)
				{
					value += ability.Value;
				}
			}
		}

		if (this.ActiveCamouflage != -1)
		{
			List<EquipmentAbility> abilities = SmartFoxConnection.ServerData.Accessories[Constants.AccessorySlot.Camouflage][this.ActiveCamouflage].Abilities;

			foreach (EquipmentAbility ability in abilities)
			{
				if (ability.Type == type)
				{
					value += ability.Value;
				}
			}
		}

		return value;
	}

	public int GetTotalUpgradeLevel()
	{
		// Adds up the levels above 1 for the five stats and adds one back: levels 3, 1, 2, 1 and 1
		// give 1 + 3 = 4.
		return  1 + ((this.Damage - 1) + (this.FireRate - 1) + (this.Accuracy - 1) + (this.Zoom - 1) + (this.ClipSize - 1));
	}

	public int GetUpgradeLevel(Constants.WeaponUpgrade upgrade)
	{
		switch (upgrade)
		{
			case Constants.WeaponUpgrade.Damage:
				return this.Damage;
			case Constants.WeaponUpgrade.FireRate:
				return this.FireRate;
			case Constants.WeaponUpgrade.Accuracy:
				return this.Accuracy;
			case Constants.WeaponUpgrade.Zoom:
				return this.Zoom;
			case Constants.WeaponUpgrade.ClipSize:
				return this.ClipSize;
		}

		return 0;
	}

	public int GetStatValue(Constants.WeaponUpgrade stat)
	{
		Weapon weapon = SmartFoxConnection.ServerData.Weapons[this.WeaponId];

		switch (stat)
		{
			case Constants.WeaponUpgrade.Damage:
				// Level 1 yields the base: Damage 20, DamageUpgrade 5 and level 3 give 20 + 5 * 2
				// = 30. Zoom uses ZoomMax and ZoomMaxUpgrade.
				return weapon.Damage + weapon.DamageUpgrade * (this.Damage - 1);
			case Constants.WeaponUpgrade.FireRate:
				return weapon.FireRate + weapon.FireRateUpgrade * (this.FireRate - 1);
			case Constants.WeaponUpgrade.Accuracy:
				return weapon.Accuracy + weapon.AccuracyUpgrade * (this.Accuracy - 1);
			case Constants.WeaponUpgrade.Zoom:
				return weapon.ZoomMax + weapon.ZoomMaxUpgrade * (this.Zoom - 1);
			case Constants.WeaponUpgrade.ClipSize:
				return weapon.ClipSize + weapon.ClipSizeUpgrade * (this.ClipSize - 1);
		}

		return 0;
	}

	public int GetModifiedStatValue(Constants.WeaponUpgrade stat)
	{
		int value = this.GetStatValue(stat);
		int modifier = 0;

		switch (stat)
		{
			case Constants.WeaponUpgrade.Accuracy:
				modifier = this.GetAbilityValue(Constants.AbilityType.BonusAccuracy);
				break;
			case Constants.WeaponUpgrade.FireRate:
				modifier = this.GetAbilityValue(Constants.AbilityType.BonusSpeed);
				break;
			case Constants.WeaponUpgrade.Damage:
				modifier = this.GetAbilityValue(Constants.AbilityType.BonusDamage);
				break;
			case Constants.WeaponUpgrade.ClipSize:
				// BonusClip is added as a flat amount, and the modifier stays 0, so the scaling
				// below keeps the sum: clip 10 with BonusClip 2 gives 12.
				value = value + this.GetAbilityValue(Constants.AbilityType.BonusClip); //not a %
				break;
		}

		// For the other bonuses the modifier is a percentage: damage 30 with BonusDamage 15 gives
		// floor(30 * 115 / 100f) = floor(34.5) = 34. Zoom gets no modifier and keeps its value.
		value = UnityEngine.Mathf.FloorToInt(value * (100f + modifier) / 100f);

		return value;
	}

	public bool ShouldHighlightCrosshairInZoom()
	{
		return true;
	}

	public void Upgrade(Constants.WeaponUpgrade upgrade)
	{
		switch (upgrade)
		{
			case Constants.WeaponUpgrade.Damage:
				this.Damage++;
				break;
			case Constants.WeaponUpgrade.FireRate:
				this.FireRate++;
				break;
			case Constants.WeaponUpgrade.Accuracy:
				this.Accuracy++;
				break;
			case Constants.WeaponUpgrade.Zoom:
				this.Zoom++;
				break;
			case Constants.WeaponUpgrade.ClipSize:
				this.ClipSize++;
				break;
		}

		// This runs after the switch for every value, so the delivery state is cleared even when
		// no level matched.
		this.UpgradeDeliveryInProgress = false;
		this.DeliveredUpgradeType = Constants.WeaponUpgrade.Damage;
		this.DeliveredUpgradeDate = 0;
	}
}

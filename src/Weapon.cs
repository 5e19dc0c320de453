/*
 * Describes one weapon as sent by the server: base stats, each with a gain per level, purchase
 * requirements, a list of purchasable upgrade steps for each of five stats, and the weapon's own
 * abilities. The constructor reads every field by key, fills Upgrades through InitUpgradeList and
 * wraps the abilities array. CanPurchase checks the logged-in user's rank and cup counts.
 * GetMaxWeaponStat and GetStatUpgradeValue give the ceiling and the step of each upgradable stat,
 * and the nested Upgrade prices each step with the user's squad level discount.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>
/// API data model for a weapon and its stats
/// </summary>
public class Weapon
{
	public int WeaponId;
	public string Name;
	public string PrefabName;
	public string SoundFire;

	public Constants.Rarity Rarity;
	public int Rank;
	public Constants.PurchaseRequirement ExtraRequirements;

	public int FireRate;
	public int FireRateUpgrade;
	public int Accuracy;
	public int AccuracyUpgrade;
	public int Damage;
	public int DamageUpgrade;
	public int ZoomMinFOV;
	public int ZoomMaxFOV;
	public int ZoomMaxFOVUpgrade;
	public int ZoomMax;
	public int ZoomMaxUpgrade;
	public float ZoomSpeed;
	public float ZoomSpeedUpgrade;
	public float AimSpeed;
	public float AimSpeedUpgrade;
	public float ZoomNoise;
	public float ZoomNoiseUpgrade;
	public float KickPower;
	public float KickPowerUpgrade;
	public float KickRecoverySpeed;
	public float KickRecoverySpeedUpgrade;
	public float SafeZoneWidth;
	public float SafeZoneWidthUpgrade;
	public int ClipSize;
	public int ClipSizeUpgrade;
	public float FireSpeed;
	public float FireSpeedUpgrade;
	public float ReloadSpeed;
	public float ReloadSpeedUpgrade;

	/// <summary>
	/// One list per upgradable stat. Count is how many times the stat can be raised above level 1,
	/// which GetMaxWeaponStat relies on.
	/// </summary>
	public Dictionary<Constants.WeaponUpgrade, List<Upgrade>> Upgrades = new Dictionary<Constants.WeaponUpgrade, List<Upgrade>>();
	public List<EquipmentAbility> Abilities = new List<EquipmentAbility>();

	public bool CanPurchase
	{
		get
		{
			// Rank is checked before the extra requirement, so a low rank alone refuses the
			// purchase.
			if (SmartFoxConnection.LoggedInUser.Rank < this.Rank)
			{
				return false;
			}

			switch (this.ExtraRequirements)
			{
				case Constants.PurchaseRequirement.LegendCup:
					if (!SmartFoxConnection.LoggedInUser.HasLegendCups)
					{
						return false;
					}
					break;

				case Constants.PurchaseRequirement.GoldLegendSquad:
					// Needs both at least 2 legend cups and at least 5 squad cups: 3 legend cups
					// with 4 squad cups still fail.
					if (SmartFoxConnection.LoggedInUser.LegendCupCount < 2 || SmartFoxConnection.LoggedInUser.SquadCupCount < 5)
					{
						return false;
					}
					break;
			}

			// Requirement values with no case above impose nothing beyond rank.
			return true;
		}
	}

	public Weapon(ISFSObject serverObject)
	{
		this.WeaponId = serverObject.GetInt("weaponId");
		this.Name = serverObject.GetUtfString("name");
		this.PrefabName = serverObject.GetUtfString("prefabName");
		this.SoundFire = serverObject.GetUtfString("soundFire");

		//Rarity and purchase requirement
		this.Rarity = (Constants.Rarity)serverObject.GetInt("rarity");
		this.Rank = serverObject.GetInt("rank");
		this.ExtraRequirements = (Constants.PurchaseRequirement)serverObject.GetInt("extraRequirements");

		//Weapon upgrade stats and costs
		this.FireRate = serverObject.GetInt("fireRate");
		this.FireRateUpgrade = serverObject.GetInt("fireRateUpgrade");

		this.Accuracy = serverObject.GetInt("accuracy");
		this.AccuracyUpgrade = serverObject.GetInt("accuracyUpgrade");

		this.Damage = serverObject.GetInt("damage");
		this.DamageUpgrade = serverObject.GetInt("damageUpgrade");

		this.ZoomMinFOV = serverObject.GetInt("zoomMinFov");
		this.ZoomMaxFOV = serverObject.GetInt("zoomMaxFov");
		this.ZoomMaxFOVUpgrade = serverObject.GetInt("zoomMaxFovUpgrade");

		this.ZoomMax = serverObject.GetInt("zoomMax");
		this.ZoomMaxUpgrade = serverObject.GetInt("zoomMaxUpgrade");

		this.ZoomSpeed = serverObject.GetFloat("zoomSpeed");
		this.ZoomSpeedUpgrade = serverObject.GetFloat("zoomSpeedUpgrade");

		this.AimSpeed = serverObject.GetFloat("aimSpeed");
		this.AimSpeedUpgrade = serverObject.GetFloat("aimSpeedUpgrade");

		this.ZoomNoise = serverObject.GetFloat("zoomNoise");
		this.ZoomNoiseUpgrade = serverObject.GetFloat("zoomNoiseUpgrade");

		this.KickPower = serverObject.GetFloat("kickPower");
		this.KickPowerUpgrade = serverObject.GetFloat("kickPowerUpgrade");

		this.KickRecoverySpeed = serverObject.GetFloat("kickRecoverySpeed");
		this.KickRecoverySpeedUpgrade = serverObject.GetFloat("kickRecoverySpeedUpgrade");

		// The integer values are widened to float when stored.
		this.SafeZoneWidth = serverObject.GetInt("safeZoneWidth");
		this.SafeZoneWidthUpgrade = serverObject.GetInt("safeZoneWidthUpgrade");

		this.ClipSize = serverObject.GetInt("clipSize");
		this.ClipSizeUpgrade = serverObject.GetInt("clipSizeUpgrade");

		this.FireSpeed = serverObject.GetFloat("fireSpeed");
		this.FireSpeedUpgrade = serverObject.GetFloat("fireSpeedUpgrade");

		this.ReloadSpeed = serverObject.GetFloat("reloadSpeed");
		this.ReloadSpeedUpgrade = serverObject.GetFloat("reloadSpeedUpgrade");

		//Upgrades
		this.InitUpgradeList(Constants.WeaponUpgrade.Damage, "upgradesDamage", serverObject);
		this.InitUpgradeList(Constants.WeaponUpgrade.FireRate, "upgradesFireRate", serverObject);
		this.InitUpgradeList(Constants.WeaponUpgrade.Accuracy, "upgradesAccuracy", serverObject);
		this.InitUpgradeList(Constants.WeaponUpgrade.Zoom, "upgradesZoom", serverObject);
		this.InitUpgradeList(Constants.WeaponUpgrade.ClipSize, "upgradesClipSize", serverObject);

		//Abilities
		ISFSArray abilities = serverObject.GetSFSArray("abilities");

		// The foreach casts each element to ISFSObject, and each one becomes one EquipmentAbility.
		foreach (ISFSObject ability in abilities)
		{
			this.Abilities.Add(new EquipmentAbility(ability));
		}
	}

	private void InitUpgradeList(Constants.WeaponUpgrade upgradeType, string fieldName, ISFSObject sfsObject)
	{
		List<Upgrade> upgrades = new List<Upgrade>();

		foreach (ISFSObject upgradeObject in sfsObject.GetSFSArray(fieldName))
		{
			upgrades.Add(new Upgrade(upgradeObject));
		}

		// Indexing replaces any list stored for the same stat, so a repeated call does not throw.
		Upgrades[upgradeType] = upgrades;
	}

	public int GetMaxWeaponStat(Constants.WeaponUpgrade stat)
	{
		switch (stat)
		{
			case Constants.WeaponUpgrade.Damage:
				// The ceiling is the stat after every step: Damage 20, DamageUpgrade 5 and four
				// steps give 40, which matches UserWeapon.GetStatValue at level 5.
				return Damage + this.DamageUpgrade * Upgrades[Constants.WeaponUpgrade.Damage].Count;
			case Constants.WeaponUpgrade.FireRate:
				return FireRate + this.FireRateUpgrade * Upgrades[Constants.WeaponUpgrade.FireRate].Count;
			case Constants.WeaponUpgrade.Accuracy:
				return Accuracy + this.AccuracyUpgrade * Upgrades[Constants.WeaponUpgrade.Accuracy].Count;
			case Constants.WeaponUpgrade.Zoom:
				// Zoom is measured by ZoomMax and ZoomMaxUpgrade, not by the field of view values.
				return ZoomMax + this.ZoomMaxUpgrade * Upgrades[Constants.WeaponUpgrade.Zoom].Count;
			case Constants.WeaponUpgrade.ClipSize:
				return ClipSize + this.ClipSizeUpgrade * Upgrades[Constants.WeaponUpgrade.ClipSize].Count;
		}

		return 0;
	}

	public int GetStatUpgradeValue(Constants.WeaponUpgrade stat)
	{
		switch (stat)
		{
			case Constants.WeaponUpgrade.Damage:
				return this.DamageUpgrade;
			case Constants.WeaponUpgrade.FireRate:
				return this.FireRateUpgrade;
			case Constants.WeaponUpgrade.Accuracy:
				return this.AccuracyUpgrade;
			case Constants.WeaponUpgrade.Zoom:
				// Returns the gain added per level; Zoom again maps to ZoomMaxUpgrade.
				return this.ZoomMaxUpgrade;
			case Constants.WeaponUpgrade.ClipSize:
				return this.ClipSizeUpgrade;
		}

		return 0;
	}

	public class Upgrade
	{
		public int PurchaseCost;
		public float Delay;
		public int SkipDelayCost;

		public long DelayMilliseconds
		{
			// Delay is in minutes: 2 gives 120000 ms, and the long cast drops any fraction of a
			// millisecond.
			get
			{
				//delay is given in minutes
				return (long)(this.Delay * 60f * 1000f);
			}
		}

		public int DiscountedPurchaseCost
		{
			get
			{
				// PurchaseCost 400 with a squad discount of 25 gives floor(400 * 75 / 100f) = 300.
				// The product is computed in int before the float division.
				int squadLevelDiscount = SmartFoxConnection.ServerData.SquadLevels[SmartFoxConnection.LoggedInUser.SquadLevel].BonusWeaponUpgradeDiscount;
				return Mathf.FloorToInt(this.PurchaseCost * (100 - squadLevelDiscount) / 100f);
			}
		}

		public int DiscountedSkipDelayCost
		{
			get
			{
				int squadLevelDiscount = SmartFoxConnection.ServerData.SquadLevels[SmartFoxConnection.LoggedInUser.SquadLevel].BonusWeaponUpgradeDiscount;
				int adjustedSkipCost = Mathf.FloorToInt(this.SkipDelayCost * (100 - squadLevelDiscount) / 100f);

				// The skip cost is kept at 1 or more, so a small cost or a full discount never
				// makes skipping free. SkipDelayCost 3 at a discount of 70 floors 0.9 to 0, and 1
				// is returned.
				if (adjustedSkipCost <= 0)
				{
					return 1;
				}

				return adjustedSkipCost;
			}
		}

		public Upgrade(ISFSObject sfsObject)
		{
			this.PurchaseCost = sfsObject.GetInt("purchaseCost");
			this.Delay = sfsObject.GetFloat("delay");
			this.SkipDelayCost = sfsObject.GetInt("skipDelayCost");
		}
	}
}

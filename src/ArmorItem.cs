/*
 * Describes one armor piece as sent by the server: base stats, the gain per level for each stat,
 * and for each of four stats a list of purchasable upgrade steps. The constructor reads the fields
 * and fills Upgrades through InitUpgradeList. It then derives mesh and material resource paths
 * from ModelName and loads them through Unity Resources. GetMaxArmorStat combines a stat's base,
 * its gain per level and its number of upgrade steps, and the nested Upgrade prices each step with
 * the logged-in user's squad level discount.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

public class ArmorItem
{
	public Constants.ArmorSlot Slot;
	public int ArmorId;
	public string Name;
	public string ModelName;
	public string MeshPath;
	public string MeshLodPath;
	public string MaterialPath;
	public string MaterialEnemyPath;
	public string PrefabName;
	public bool HideHead;

	public Constants.Rarity Rarity;
	public int Rank;
	public int Armor;
	public int ArmorUpgrade;
	public int Camouflage;
	public int CamouflageUpgrade;
	public int Battery;
	public int BatteryUpgrade;
	public int Searching;
	public int SearchingUpgrade;
	public int CurrencyType;
	public int Cost;

	/// <summary>
	/// Holds one list per stat. Each entry is one step above the starting level, so Count is how
	/// many times that stat can be raised.
	/// </summary>
	public Dictionary<Constants.ArmorUpgrade, List<Upgrade>> Upgrades = new Dictionary<Constants.ArmorUpgrade, List<Upgrade>>();

	public bool CanPurchase
	{
		get
		{
			// Only rank is checked; armor carries no extra purchase requirement.
			if (SmartFoxConnection.LoggedInUser.Rank < this.Rank)
			{
				return false;
			}
			
			return true;
		}
	}

	public ArmorItem(ISFSObject sfsObject, Constants.ArmorSlot slot)
	{
		this.Slot = slot;
		this.ArmorId = sfsObject.GetInt("armorId");
		this.Name = sfsObject.GetUtfString("name");
		this.ModelName = sfsObject.GetUtfString("modelName");
		this.PrefabName = sfsObject.GetUtfString("prefabName");
		this.HideHead = sfsObject.GetBool("hideHead");

		this.Rarity = (Constants.Rarity)sfsObject.GetInt("rarity");
		this.Rank = sfsObject.GetInt("rank");
		this.Armor = sfsObject.GetInt("armor");
		this.ArmorUpgrade = sfsObject.GetInt("armorUpgrade");
		this.Camouflage = sfsObject.GetInt("camouflage");
		this.CamouflageUpgrade = sfsObject.GetInt("camouflageUpgrade");
		this.Battery = sfsObject.GetInt("battery");
		this.BatteryUpgrade = sfsObject.GetInt("batteryUpgrade");
		this.Searching = sfsObject.GetInt("searching");
		this.SearchingUpgrade = sfsObject.GetInt("searchingUpgrade");
		this.CurrencyType = sfsObject.GetInt("currencyType");
		this.Cost = sfsObject.GetInt("cost");

		this.InitUpgradeList(Constants.ArmorUpgrade.Armor, "upgradesArmor", sfsObject);
		this.InitUpgradeList(Constants.ArmorUpgrade.Camouflage, "upgradesCamouflage", sfsObject);
		this.InitUpgradeList(Constants.ArmorUpgrade.Battery, "upgradesBattery", sfsObject);
		this.InitUpgradeList(Constants.ArmorUpgrade.Searching, "upgradesSearching", sfsObject);

		//Get the asset paths
		this.MeshPath = "Prefabs/CharacterParts/" + this.ModelName + "_mesh";
		// With ModelName "vest" the mesh path is "Prefabs/CharacterParts/vest_mesh", this LOD path
		// is "Prefabs/CharacterParts/vest_mesh_LOD" and the enemy material path is
		// "Materials/CharacterBodyParts/vest_enemy".
		this.MeshLodPath =  "Prefabs/CharacterParts/" + this.ModelName + "_mesh_LOD";
		this.MaterialPath = "Materials/CharacterBodyParts/" + this.ModelName;
		this.MaterialEnemyPath = "Materials/CharacterBodyParts/" + this.ModelName + "_enemy";
		Resources.Load<GameObject>(this.MeshPath);
		Resources.Load<Mesh>(this.MeshLodPath);
		Resources.Load<Material>(this.MaterialEnemyPath);
		Resources.Load<Material>(this.MaterialPath);
	}

	private void InitUpgradeList(Constants.ArmorUpgrade upgradeType, string fieldName, ISFSObject sfsObject)
	{
		List<Upgrade> upgrades = new List<Upgrade>();
		
		foreach (ISFSObject upgradeObject in sfsObject.GetSFSArray(fieldName))
		{
			upgrades.Add(new ArmorItem.Upgrade(upgradeObject));
		}

		// Assigning by index replaces any list already stored for the stat, where Add would throw
		// on a duplicate key.
		this.Upgrades[upgradeType] = upgrades;
	}

	public int GetMaxArmorStat(Constants.ArmorUpgrade stat)
	{
		switch (stat)
		{
			case Constants.ArmorUpgrade.Armor:
				// Every upgrade step adds the gain once to the base: Armor 10, ArmorUpgrade 2 and
				// three steps give 16, the same value UserArmor.GetStatValue reaches at level 4.
				return this.Armor + this.ArmorUpgrade * this.Upgrades[stat].Count;
			case Constants.ArmorUpgrade.Camouflage:
				return this.Camouflage + this.CamouflageUpgrade * this.Upgrades[stat].Count;
			case Constants.ArmorUpgrade.Battery:
				return this.Battery + this.BatteryUpgrade * this.Upgrades[stat].Count;
			case Constants.ArmorUpgrade.Searching:
				return this.Searching + this.SearchingUpgrade * this.Upgrades[stat].Count;
		}

		return 0;
	}

	public int GetStatUpgradeValue(Constants.ArmorUpgrade stat)
	{
		switch (stat)
		{
			case Constants.ArmorUpgrade.Armor:
				return this.ArmorUpgrade;
			case Constants.ArmorUpgrade.Camouflage:
				return this.CamouflageUpgrade;
			case Constants.ArmorUpgrade.Battery:
				return this.BatteryUpgrade;
			case Constants.ArmorUpgrade.Searching:
				return this.SearchingUpgrade;
		}

		return 0;
	}

	public bool HasBattery()
	{
		// Either a positive base or a positive gain per level counts, so a piece whose battery
		// starts at zero but grows with upgrades still has one.
		return this.Battery > 0 || this.BatteryUpgrade > 0;
	}

	

	public class Upgrade
	{
		public int PurchaseCost;
		public float Delay;
		public int SkipDelayCost;

		public long DelayMilliseconds
		{
			// A Delay of 1.5 gives 90000 ms; the long cast drops any fraction of a millisecond.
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
				// The discount is a percentage from the squad level entry at the user's
				// SquadLevel, the same BonusWeaponUpgradeDiscount that weapon upgrades read.
				// PurchaseCost 250 with a discount of 10 gives floor(22500 / 100f) = 225.
				int squadLevelDiscount = SmartFoxConnection.ServerData.SquadLevels[SmartFoxConnection.LoggedInUser.SquadLevel].BonusWeaponUpgradeDiscount;
				return UnityEngine.Mathf.FloorToInt(this.PurchaseCost * (100 - squadLevelDiscount) / 100f);
			}
		}

		public int DiscountedSkipDelayCost
		{
			get
			{
				int squadLevelDiscount = SmartFoxConnection.ServerData.SquadLevels[SmartFoxConnection.LoggedInUser.SquadLevel].BonusWeaponUpgradeDiscount;
				int adjustedSkipCost = UnityEngine.Mathf.FloorToInt(this.SkipDelayCost * (100 - squadLevelDiscount) / 100f);

				// The skip cost never drops below 1: SkipDelayCost 1 with a 50 percent discount
				// floors 0.5 to 0, and 1 is returned.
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

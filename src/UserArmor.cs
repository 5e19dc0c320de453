/*
 * Tracks one armor piece a user owns: slot, id, active flag, a level per stat and the state of a
 * pending upgrade delivery. Stats come from the ArmorItem found in ServerData by slot and id, plus
 * its gain per level for each level above 1. GetModifiedStatValue then applies a percentage bonus
 * from the logged-in user's total ability values, and Upgrade raises one level and clears the
 * delivery state.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;

public class UserArmor
{
	public Constants.ArmorSlot Slot;
	public int ArmorId;
	public bool Active;
	public bool UpgradeDeliveryInProgress;
	public Constants.ArmorUpgrade DeliveredUpgradeType;
	public double DeliveredUpgradeDate;

	//Client only
	public ArmorItem ArmorDefinition
	{
		get
		{
			return SmartFoxConnection.ServerData.ArmorItems[this.Slot][this.ArmorId];
		}
	}

	/// <summary>
	/// The initializer runs before either constructor body, so both constructors can write into the
	/// dictionary. The slot-and-id constructor sets every stat to level 1.
	/// </summary>
	public Dictionary<Constants.ArmorUpgrade, int> UpgradeLevels = new Dictionary<Constants.ArmorUpgrade, int>();

	public UserArmor(Constants.ArmorSlot slot, int armorId)
	{
		this.Slot = slot;
		this.ArmorId = armorId;

		this.UpgradeLevels[Constants.ArmorUpgrade.Armor] = 1;
		this.UpgradeLevels[Constants.ArmorUpgrade.Camouflage] = 1;
		this.UpgradeLevels[Constants.ArmorUpgrade.Battery] = 1;
		this.UpgradeLevels[Constants.ArmorUpgrade.Searching] = 1;
	}

	public UserArmor(ISFSObject sfsObject)
	{
		this.Slot = (Constants.ArmorSlot)sfsObject.GetInt("armorSlot");
		this.ArmorId = sfsObject.GetInt("armorId");
		this.Active = sfsObject.GetBool("active");

		this.UpgradeLevels[Constants.ArmorUpgrade.Armor] = sfsObject.GetInt("upgArmor");
		this.UpgradeLevels[Constants.ArmorUpgrade.Camouflage] = sfsObject.GetInt("upgCamouflage");
		this.UpgradeLevels[Constants.ArmorUpgrade.Battery] = sfsObject.GetInt("upgBattery");
		this.UpgradeLevels[Constants.ArmorUpgrade.Searching] = sfsObject.GetInt("upgSearching");
		this.UpgradeDeliveryInProgress = sfsObject.GetBool("upgradeDeliveryInProgress");
		this.DeliveredUpgradeType = (Constants.ArmorUpgrade)sfsObject.GetInt("deliveredUpgradeType");
		this.DeliveredUpgradeDate = sfsObject.GetLong("deliveredUpgradeDate");
	}

	public int GetModifiedStatValue(Constants.ArmorUpgrade stat)
	{
		int value = this.GetStatValue(stat);
		int modifier = 0;

		switch (stat)
		{
			case Constants.ArmorUpgrade.Armor:
				modifier = SmartFoxConnection.LoggedInUser.GetTotalAbilityValue(Constants.AbilityType.BonusArmor);
				break;
			case Constants.ArmorUpgrade.Battery:
				modifier = SmartFoxConnection.LoggedInUser.GetTotalAbilityValue(Constants.AbilityType.BonusBattery);
				break;
			case Constants.ArmorUpgrade.Searching:
				break;
		}

		// The modifier is a percentage: a stat of 14 with a BonusArmor total of 10 gives floor(14
		// * 110 / 100) = floor(15.4) = 15. Camouflage and Searching keep a modifier of 0, so their
		// values pass through unchanged.
		value = UnityEngine.Mathf.FloorToInt(value * (100f + modifier) / 100);

		return value;
	}

	public int GetStatValue(Constants.ArmorUpgrade stat)
	{
		switch (stat)
		{
			case Constants.ArmorUpgrade.Armor:
				// Level 1 yields the base value: Armor 10, ArmorUpgrade 2 and level 3 give 10 + 2
				// * 2 = 14.
				return this.ArmorDefinition.Armor + this.ArmorDefinition.ArmorUpgrade * (this.UpgradeLevels[stat] - 1);
			case Constants.ArmorUpgrade.Battery:
				return this.ArmorDefinition.Battery + this.ArmorDefinition.BatteryUpgrade * (this.UpgradeLevels[stat] - 1);
			case Constants.ArmorUpgrade.Camouflage:
				return this.ArmorDefinition.Camouflage + this.ArmorDefinition.CamouflageUpgrade * (this.UpgradeLevels[stat] - 1);
			case Constants.ArmorUpgrade.Searching:
				return this.ArmorDefinition.Searching + this.ArmorDefinition.SearchingUpgrade * (this.UpgradeLevels[stat] - 1);
		}

		return 0;
	}

	public int GetTotalUpgradeLevel()
	{
		// Adds up the levels above 1 for the four stats and adds one back, so levels 2, 1, 3 and 1
		// give 1 + (1 + 0 + 2 + 0) = 4.
		return 1 + ((this.UpgradeLevels[Constants.ArmorUpgrade.Armor] - 1) + (this.UpgradeLevels[Constants.ArmorUpgrade.Camouflage] - 1) + (this.UpgradeLevels[Constants.ArmorUpgrade.Battery] - 1) + (this.UpgradeLevels[Constants.ArmorUpgrade.Searching] - 1));
	}

	public void Upgrade(Constants.ArmorUpgrade upgrade)
	{
		this.UpgradeLevels[upgrade]++;

		// After the level rises, the delivery fields go back to their idle values: not in
		// progress, type Armor and date 0.
		this.UpgradeDeliveryInProgress = false;
		this.DeliveredUpgradeType = Constants.ArmorUpgrade.Armor;
		this.DeliveredUpgradeDate = 0;
	}
}

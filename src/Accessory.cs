/*
 * Builds one accessory definition from a server object and decides whether the logged-in user may
 * buy it. The constructor copies each field by key and wraps every element of the abilities array
 * in an EquipmentAbility. CanPurchase reads the user's rank and legend cup counts from
 * SmartFoxConnection.LoggedInUser each time it is read.
 */
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

public class Accessory
{
	public Constants.AccessorySlot Slot;
	public int AccessoryId;
	public string Name;
	public string IconName;
	public string ModelName;
	public string MaterialName;
	public string TextureName;

	public Constants.Rarity Rarity;
	public int Rank;
	public Constants.PurchaseRequirement ExtraRequirements;
	public string Description;
	public int CurrencyType;
	public int Cost;

	public List<EquipmentAbility> Abilities = new List<EquipmentAbility>();

	public bool CanPurchase
	{
		get
		{
			// The rank check runs first, so a user below Rank is refused whatever the extra
			// requirement is.
			if (SmartFoxConnection.LoggedInUser.Rank < this.Rank)
			{
				return false;
			}

			switch (this.ExtraRequirements)
			{
				case Constants.PurchaseRequirement.LegendCup:
					if(!SmartFoxConnection.LoggedInUser.HasLegendCups)
					{
						return false;
					}
					break;
				case Constants.PurchaseRequirement.LegendCupTriple:
					// The triple and quad cases add gold, silver and bronze cups together: 1 gold,
					// 0 silver and 2 bronze make 3, which is enough here but not for the quad
					// case.
					if (SmartFoxConnection.LoggedInUser.GoldLegendCups + SmartFoxConnection.LoggedInUser.SilverLegendCups + SmartFoxConnection.LoggedInUser.BronzeLegendCups < 3)
					{
						return false;
					}
					break;
				case Constants.PurchaseRequirement.LegendCupQuad:
					if (SmartFoxConnection.LoggedInUser.GoldLegendCups + SmartFoxConnection.LoggedInUser.SilverLegendCups + SmartFoxConnection.LoggedInUser.BronzeLegendCups < 4)
					{
						return false;
					}
					break;
			}

			// Requirement values with no case above add no condition beyond rank.
			return true;
		}
	}

	public Accessory(ISFSObject sfsObject, Constants.AccessorySlot slot)
	{
		this.Slot = slot;
		this.AccessoryId = sfsObject.GetInt("accessoryId");
		this.Name = sfsObject.GetUtfString("name");
		this.IconName = sfsObject.GetUtfString("iconName");
		this.ModelName = sfsObject.GetUtfString("modelName");
		this.MaterialName = sfsObject.GetUtfString("materialName");
		this.TextureName = sfsObject.GetUtfString("textureName");

		this.Rarity = (Constants.Rarity)sfsObject.GetInt("rarity");
		this.Rank = sfsObject.GetInt("rank");
		this.ExtraRequirements = (Constants.PurchaseRequirement)sfsObject.GetInt("extraRequirements");
		this.Description = sfsObject.GetUtfString("description");

		ISFSArray abilities = sfsObject.GetSFSArray("abilities");

		// The foreach casts each array element to ISFSObject, so every element must be an object.
		foreach (ISFSObject ability in abilities)
		{
			this.Abilities.Add(new EquipmentAbility(ability));
		}

		this.CurrencyType = sfsObject.GetInt("currencyType");
		this.Cost = sfsObject.GetInt("cost");
	}
}

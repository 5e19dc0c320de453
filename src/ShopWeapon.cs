/*
 * Holds one shop listing for a weapon: its weapon id, plus the currency type and cost read from a
 * server object.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class ShopWeapon
{
    public int WeaponId;
    public int CurrencyType;
    public int Cost;

    public ShopWeapon(ISFSObject sfsObject)
    {
        this.WeaponId = sfsObject.GetInt("weaponId");
        this.CurrencyType = sfsObject.GetInt("currencyType");
        this.Cost = sfsObject.GetInt("cost");
    }
}

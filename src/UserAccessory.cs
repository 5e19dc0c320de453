/*
 * Records an accessory the user owns by slot and id, and finds its full definition in
 * ServerData.Accessories, keyed first by slot and then by id.
 */
using Sfs2X.Entities.Data;

public class UserAccessory
{
	public Constants.AccessorySlot Slot;
	public int AccessoryId;
	public bool Active;
	public int Count;

	public Accessory AccessoryDefinition
	{
		get
		{
			return SmartFoxConnection.ServerData.Accessories[this.Slot][this.AccessoryId];
		}
	}

	public UserAccessory(ISFSObject sfsObject)
	{
		this.Slot = (Constants.AccessorySlot)sfsObject.GetInt("accessorySlot");
		this.AccessoryId = sfsObject.GetInt("accessoryId");
		this.Active = sfsObject.GetBool("active");
		this.Count = sfsObject.GetInt("count");
	}

	/// <summary>
	/// Active stays false and Count stays 0 with this constructor.
	/// </summary>
	public UserAccessory(Accessory accessory)
	{
		this.Slot = accessory.Slot;
		this.AccessoryId = accessory.AccessoryId;
	}
}

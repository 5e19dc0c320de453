/*
 * Holds one ability bonus, a type and its integer value, read from a server object.
 */
using Sfs2X.Entities.Data;

public class EquipmentAbility
{
	public Constants.AbilityType Type;
	public int Value;

	public EquipmentAbility(ISFSObject sfsObject)
	{
		this.Type = (Constants.AbilityType)sfsObject.GetInt("type");
		this.Value = sfsObject.GetInt("value");
	}
}

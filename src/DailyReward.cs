/*
 * Reads one daily reward's type, rarity and value from a server object, casting the integer type
 * and rarity to their enums.
 */
using Sfs2X.Entities.Data;

public class DailyReward
{
	public int Day;
	public Constants.RewardType Type;
	public Constants.Rarity Rarity;
	public int Value;
	
	public DailyReward(ISFSObject sfsObject)
	{
		this.Type = (Constants.RewardType)sfsObject.GetInt("type");
		this.Rarity = (Constants.Rarity)sfsObject.GetInt("rarity");
		this.Value = sfsObject.GetInt("value");
	}
}

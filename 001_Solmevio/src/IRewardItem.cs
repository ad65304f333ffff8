/// <summary>
/// Something that rewards the player: a gift, a level reached, a mission won.
/// </summary>
public interface IRewardItem
{
	ITEM_TYPE GetRewardType();
	string GetRewardName();
	int GetRewardQuantity();
}

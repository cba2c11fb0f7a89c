namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// A skin that has a rarity.
	/// </summary>
	public interface IRarityClassifiable
	{
		SkinRarity GetRarity();
	}
}

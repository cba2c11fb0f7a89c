namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// Rarity tiers of skins (and bosses), from the lowest to the highest.
	/// Some callers spell the tiers in capitals: both names are the same value.
	/// </summary>
	public enum SkinRarity
	{
		Default = 0,
		Common = 1,
		COMMON = Common,
		Rare = 2,
		RARE = Rare,
		Epic = 3,
		EPIC = Epic,
		Legendary = 4,
		Secret = 5
	}
}

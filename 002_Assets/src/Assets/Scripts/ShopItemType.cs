namespace TORDATRA.TelbetorStarterKit
{
    /// <summary>
    /// The kind of a coin shop tile. A coin bag is called Currency by some callers: both names are the same value.
    /// </summary>
    public enum ShopItemType
    {
        RewardedVideo,
        Currency,
        CoinBag = Currency,
        NoAds
    }
}

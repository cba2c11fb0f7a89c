namespace TORDATRA.TelbetorStarterKit.InApp
{
  /// <summary>
  /// How a product can be had: bought in-app, by watching videos, or with currency.
  /// </summary>
  public enum BuyType
  {
    Iap,
    Video,
    Currency
  }
}

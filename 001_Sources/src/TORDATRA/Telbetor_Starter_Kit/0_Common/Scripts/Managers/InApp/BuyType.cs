namespace TORDATRA.TelbetorStarterKit.InApp
{
  /// <summary>
  /// How a product can be had: bought in-app.
  /// </summary>
  public enum BuyType
  {
    Iap
  }
}

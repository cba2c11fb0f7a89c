namespace TORDATRA.TelbetorStarterKit.InApp
{
  /// <summary>
  /// The kind of an in-app product.
  /// </summary>
  public enum IapType
  {
    Unknown
  }
}

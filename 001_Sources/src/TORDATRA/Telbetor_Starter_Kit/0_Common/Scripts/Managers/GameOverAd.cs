namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// The ad of the last game over: a rewarded video (the save-me continue), else an interstitial or the cross promo.
  /// </summary>
  public enum GameOverAd
  {
    Interstitial = 0,
    Reward = 1,
    Cross = 2,
    CrossPromo = Cross,
  }
}

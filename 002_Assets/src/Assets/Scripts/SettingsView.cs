/*
 * Settings screen that, while open, hides the score and currency views and shows the background;
 * on close, it shows currency and hides the background again.
 */
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
public class SettingsView : View
{
  [SerializeField] private GameObject _shareButton;
  [SerializeField] private GameObject _restorePurchaseBtn;
  [SerializeField] private GameObject _noAdsButton;

  protected override void OnOpen()
  {
    _viewController.Close<ScoreView>();
    _viewController.Close<CurrencyView>();
    _viewController.Open<BackgroundView>();
  }

  protected override void OnClose()
  {
    _viewController.Open<CurrencyView>();
    _viewController.Close<BackgroundView>();
  }


  public void OnShareButton()
  {
    ViralityManager.instance.Share(StatsManager.instance.currentScore);
  }

  public override void OnBackButton()
  {
    Close();
  }
}
}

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
    base._viewController.Close<global::ScoreView>();
    base._viewController.Close<global::CurrencyView>();
    base._viewController.Open<global::BackgroundView>();
  }

  protected override void OnClose()
  {
    base._viewController.Open<global::CurrencyView>();
    base._viewController.Close<global::BackgroundView>();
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

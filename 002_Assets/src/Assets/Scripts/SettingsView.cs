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
    base.viewManager.Close<global::ScoreView>();
    base.viewManager.Close<global::CurrencyView>();
    base.viewManager.Open<global::BackgroundView>();
  }

  protected override void OnClose()
  {
    base.viewManager.Open<global::CurrencyView>();
    base.viewManager.Close<global::BackgroundView>();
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

using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit.InApp;

namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// Shows the ads through the ad SDK (IronSource): rewarded videos, and interstitials at most once per interval
  /// of play time. Buying No-Ads (the in-app product named by _noAdsProductId) stops the interstitials for good.
  /// </summary>
  public class AdsManager : SingletonMB<AdsManager>
  {
    const string NO_ADS_KEY = "no_ads";

    public event Action onAdsDisabled;
    public event Action onRewardedVideoShown;

    [SerializeField]
    int _rewardedVideoCurrency;
    [SerializeField]
    [Tooltip("Seconds from the start of a play before an interstitial may be shown, and between two interstitials.")]
    float _interstitialInterval;
    [SerializeField]
    string _noAdsProductId;
    [SerializeField]
    LocalizationKey _videoErrorTextId;
    [SerializeField]
    LocalizationKey _videoErrorButtonTextId;

    Action<bool> _rewardedVideoCallback;
    bool _isRewardedVideoWatched;
    bool _isInterstitialTimerRunning;
    float _interstitialTimer;

    public int rewardedVideoCurrency
    {
      get { return _rewardedVideoCurrency; }
    }

    public bool hasBoughtNoAds
    {
      get { return PlayerPrefs.GetInt(NO_ADS_KEY, 0) != 0; }
    }

    protected override void OnAwake()
    {
      IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoRewarded;
      IronSourceEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoClosed;
    }

    void Start()
    {
      IapManager.instance.onPurchased += OnProductPurchased;
      IapManager.instance.onRestored += OnProductRestored;
    }

    void OnDestroy()
    {
      IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnRewardedVideoRewarded;
      IronSourceEvents.onRewardedVideoAdClosedEvent -= OnRewardedVideoClosed;
    }

    void Update()
    {
      if (_isInterstitialTimerRunning)
      {
        _interstitialTimer += Time.unscaledDeltaTime;
      }
    }

    public bool IsAdsDisabled()
    {
      return hasBoughtNoAds;
    }

    #region Rewarded videos

    /// <summary>
    /// Shows a rewarded video; onComplete tells whether it was watched to the end.
    /// Returns false if no video can be shown.
    /// </summary>
    public bool ShowRewardedVideo(Action<bool> onComplete)
    {
      if (!IronSource.Agent.isRewardedVideoAvailable())
      {
        return false;
      }

      _rewardedVideoCallback = onComplete;
      _isRewardedVideoWatched = false;

      IronSource.Agent.showRewardedVideo();

      return true;
    }

    /// <summary>
    /// Shows a rewarded video that gives rewardedVideoCurrency coins once watched.
    /// </summary>
    public void ShowCurrencyRewardedVideo(Action<bool> onComplete)
    {
      bool isShown = ShowRewardedVideo(result =>
      {
        if (result)
        {
          StatsManager.instance.AddCurrency(_rewardedVideoCurrency, false);
        }

        onComplete(result);
      });

      if (!isShown)
      {
        ShowVideoErrorPopup();
        onComplete(false);
      }
    }

    public void ShowVideoErrorPopup()
    {
      var popup = PopupView.GetPopup<SimplePopup>();

      popup.SetTexts(null,
        LocalizationManager.instance.HardGetLocalizedString(_videoErrorTextId),
        LocalizationManager.instance.HardGetLocalizedString(_videoErrorButtonTextId),
        null);

      PopupView.ShowPopup<SimplePopup>();
    }

    void OnRewardedVideoRewarded(IronSourcePlacement placement)
    {
      _isRewardedVideoWatched = true;
    }

    void OnRewardedVideoClosed()
    {
      Action<bool> callback = _rewardedVideoCallback;
      bool isWatched = _isRewardedVideoWatched;

      _rewardedVideoCallback = null;
      _isRewardedVideoWatched = false;

      if (isWatched && onRewardedVideoShown != null)
      {
        onRewardedVideoShown();
      }

      if (callback != null)
      {
        callback(isWatched);
      }
    }

    #endregion

    #region Interstitials

    /// <summary>
    /// Starts counting the play time before the next interstitial.
    /// With onlyIfStopped, a count already running goes on.
    /// </summary>
    public void ResetTimerInterstitial(bool onlyIfStopped)
    {
      if (onlyIfStopped && _isInterstitialTimerRunning)
      {
        return;
      }

      _interstitialTimer = 0;
      _isInterstitialTimerRunning = true;
    }

    /// <summary>
    /// Shows an interstitial if ads are not disabled and the interval has passed since the count started;
    /// the count then stops until the next ResetTimerInterstitial.
    /// </summary>
    public void ShowInterstitialIfPossible()
    {
      if (IsAdsDisabled() || !_isInterstitialTimerRunning || _interstitialTimer < _interstitialInterval)
      {
        return;
      }

      _isInterstitialTimerRunning = false;

      IronSource.Agent.showInterstitial();
    }

    #endregion

    #region No-Ads

    void OnProductPurchased(bool result, string productName, string error)
    {
      if (result && productName == _noAdsProductId)
      {
        DisableAds();
      }
    }

    void OnProductRestored(string productName)
    {
      if (productName == _noAdsProductId)
      {
        DisableAds();
      }
    }

    void DisableAds()
    {
      PlayerPrefs.SetInt(NO_ADS_KEY, 1);
      PlayerPrefs.Save();

      if (onAdsDisabled != null)
      {
        onAdsDisabled();
      }
    }

    #endregion
  }
}

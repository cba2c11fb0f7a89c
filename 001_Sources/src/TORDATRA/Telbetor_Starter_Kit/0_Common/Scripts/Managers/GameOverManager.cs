using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// Counts the game overs, and runs the "save me" offer: a countdown with a continue button that plays a rewarded
  /// video; a watched video saves the run, the end of the countdown (or a video not watched) ends it.
  /// </summary>
  public class GameOverManager : SingletonMB<GameOverManager>
  {
    const string GAME_OVER_COUNT_KEY = "GameOverCount";

    public static event Action onSaveMeUsed;

    [SerializeField]
    GameObject _saveMeRoot;
    [SerializeField]
    Button _continueButton;
    [SerializeField]
    Text _countdownText;
    [SerializeField]
    float _saveMeDuration = 5f;

    Action _onSave;
    Action _onEnd;
    Coroutine _countdownCoroutine;

    public GameOverAd lastAd { get; private set; }

    public bool isDisplayingSaveMe { get; private set; }

    public static int GetNumberOfGameOvers()
    {
      return PlayerPrefs.GetInt(GAME_OVER_COUNT_KEY, 0);
    }

    public static void AddGameOver(int currentCount)
    {
      PlayerPrefs.SetInt(GAME_OVER_COUNT_KEY, currentCount + 1);
    }

    protected override void OnAwake()
    {
      _continueButton.onClick.AddListener(OnContinueButton);
      _saveMeRoot.SetActive(false);
    }

    public bool ShouldSaveMe(Func<bool> condition)
    {
      lastAd = GameOverAd.Interstitial;
      return condition();
    }

    public void StartSaveMeTimer(Action onSave, Action onEnd)
    {
      _onSave = onSave;
      _onEnd = onEnd;
      isDisplayingSaveMe = true;
      _saveMeRoot.SetActive(true);
      _countdownCoroutine = StartCoroutine(Countdown());
    }

    // Real time: the game is frozen (time scale 0) while the offer shows.
    IEnumerator Countdown()
    {
      for (float t = _saveMeDuration; t > 0f; t -= Time.unscaledDeltaTime)
      {
        _countdownText.text = Mathf.CeilToInt(t).ToString();
        yield return null;
      }

      HideSaveMe();
      _onEnd();
    }

    void OnContinueButton()
    {
      StopCoroutine(_countdownCoroutine);
      if (!AdsManager.instance.ShowRewardedVideo(OnRewardedVideo))
      {
        OnRewardedVideo(false);
      }
    }

    void OnRewardedVideo(bool watched)
    {
      HideSaveMe();
      if (watched)
      {
        lastAd = GameOverAd.Reward;
        if (onSaveMeUsed != null)
        {
          onSaveMeUsed();
        }
        _onSave();
      }
      else
      {
        _onEnd();
      }
    }

    void HideSaveMe()
    {
      isDisplayingSaveMe = false;
      _saveMeRoot.SetActive(false);
    }
  }
}

/*
 * Keeps score, best score, stage and currency on one singleton, with best score and currency
 * persisted in PlayerPrefs and loaded in OnAwake. Every score change goes through UpdateBestScore
 * before the static score event fires. Currency changes raise their own event and are saved on
 * pause or through SaveCurrency.
 */
using UnityEngine;
using System;

namespace TORDATRA.TelbetorStarterKit
{
  public class StatsManager : SingletonMB<StatsManager>
  {
    public int currentScore;
    public int bestScore;
    public int currentLevelsTmp;
    public bool preventDisplayUpdate;
    [SerializeField]
    private int _startCurrencyAmount = 380;

    public static event Action<int> onScoreChanged;
    public static event Action<int> onCurrencyChanged;

    public void SaveScores()
    {
      saveBestScore = bestScore;
    }

    public void RetreiveScores()
    {
      bestScore = saveBestScore;
    }

    /// <summary>
    /// Each read and write goes straight to PlayerPrefs under the "bestScore" key.
    /// </summary>
    int saveBestScore
    {
      get { return PlayerPrefs.GetInt("bestScore", 0); }
      set { PlayerPrefs.SetInt("bestScore", value); }
    }

    int _currentStage = 1;
    public int currentStage
    {
      get { return _currentStage; }
      // Every assignment also reports the value to the "ReachStage" mission.
      set
      {
        _currentStage = value;
        ProgressionManager.instance.SetMissionProgression("ReachStage", value);
      }
    }
    public int currency { get; private set; }
    protected override void OnAwake()
    {
      currency = PlayerPrefs.GetInt("currency", _startCurrencyAmount);
      RetreiveScores();
    }

    public void SaveCurrency()
    {
      PlayerPrefs.SetInt("currency", currency);
      PlayerPrefs.Save();
    }

    public void ResetCurrentScore()
    {
      currentScore = 0;
      InvokeScoreEvent(0);
    }

    public void AddScore(int score = 1)
    {
      currentScore += score;
      InvokeScoreEvent(currentScore);
    }

    public void SetScore(int score)
    {
      currentScore = score;
      InvokeScoreEvent(currentScore);
    }

    public void AddCurrency(int amount = 1, bool shouldPreventUpdateDisplay = false)
    {
      // The flag keeps this value until the next AddCurrency call.
      preventDisplayUpdate = shouldPreventUpdateDisplay;
      currency += amount;
      InvokeCurrencyEvent(currency);
    }

    /// <summary>
    /// Strictly greater: with best 10, a current score of 10 returns false and saves nothing.
    /// </summary>
    public bool UpdateBestScore()
    {
      if (currentScore > bestScore)
      {
        bestScore = currentScore;
        SaveScores();
        return true;
      }
      return false;
    }

    public void AddBossBeaten()
    {
      // Read, increment and write straight from PlayerPrefs, with no field kept in memory.
      PlayerPrefs.SetInt("NumberBossesBeaten", GetBossBeatenNumber() + 1);
    }

    public int GetBossBeatenNumber()
    {
      return PlayerPrefs.GetInt("NumberBossesBeaten", 0);
    }

    /// <summary>
    /// The best score is updated before listeners run, so handlers read the new value.
    /// </summary>
    void InvokeScoreEvent(int newScore)
    {
      UpdateBestScore();
      if (onScoreChanged != null)
        onScoreChanged(newScore);
    }

    void InvokeCurrencyEvent(int newCurrency)
    {
      if (onCurrencyChanged != null)
        onCurrencyChanged(newCurrency);
    }

    /// <summary>
    /// Saves on both pause and resume, since the flag is ignored.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
      SaveCurrency();
    }
  }
}

using System;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// A mode that plays a run each time it is entered: the score starts at 0, OnPlay then onPlay.
  /// A run can be paused and continued. A game over request may offer a "save me" (GameOverManager) once a run:
  /// saved, the run goes on; otherwise it ends, with onGameOver(whether the run beat the best score held when it began).
  /// </summary>
  public abstract class GameMode<T> : Mode where T : GameMode<T>
  {
    #region Events
    public static event Action onPlay;
    public static event Action onPause;
    public static event Action onContinue;
    public static event Action<bool> onGameOver;
    #endregion

    protected MainProcess _process;
    protected bool _isCheckingGameOver;

    bool _hasBeenSaved;
    int _bestScoreAtStart;

    public bool isPaused { get; private set; }

    public override void Initialize(MainProcess process)
    {
      _process = process;
      OnInitialize();
    }

    public override void Enter()
    {
      _isCheckingGameOver = false;
      _hasBeenSaved = false;
      isPaused = false;

      StatsManager stats = StatsManager.instance;
      stats.ResetCurrentScore();
      _bestScoreAtStart = stats.bestScore;

      OnPlay();
      if (onPlay != null)
      {
        onPlay();
      }
    }

    public void Pause()
    {
      isPaused = true;
      OnPause();
      if (onPause != null)
      {
        onPause();
      }
    }

    public void Continue()
    {
      isPaused = false;
      OnContinue();
      if (onContinue != null)
      {
        onContinue();
      }
    }

    protected virtual void RequestGameOver()
    {
      if (_isCheckingGameOver)
      {
        return;
      }
      _isCheckingGameOver = true;

      GameOverManager gameOverManager = GameOverManager.instance;
      if (gameOverManager.ShouldSaveMe(ShouldSaveMe))
      {
        gameOverManager.StartSaveMeTimer(Save, End);
        OnSaveMePrompted();
      }
      else
      {
        End();
      }
    }

    protected virtual bool ShouldSaveMe()
    {
      return !_hasBeenSaved;
    }

    protected void Save()
    {
      _hasBeenSaved = true;
      _isCheckingGameOver = false;
      OnSaved();
    }

    protected void End()
    {
      bool isNewBestScore = StatsManager.instance.currentScore > _bestScoreAtStart;

      OnGameOver(isNewBestScore);
      if (onGameOver != null)
      {
        onGameOver(isNewBestScore);
      }
    }

    #region Overridables
    protected virtual void OnInitialize()
    {
    }

    protected virtual void OnPlay()
    {
    }

    protected virtual void OnPause()
    {
      Time.timeScale = 0f;
    }

    protected virtual void OnContinue()
    {
      Time.timeScale = 1f;
    }

    protected virtual void OnSaveMePrompted()
    {
    }

    protected virtual void OnSaved()
    {
    }

    protected virtual void OnGameOver(bool isNewBestScore)
    {
    }
    #endregion
  }
}

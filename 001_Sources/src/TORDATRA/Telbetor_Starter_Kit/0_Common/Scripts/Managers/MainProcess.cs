using System;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// Holds the Mode assets by id and switches between them: setting a mode raises onModeChanged(new, previous) and
  /// enters the new mode. It starts in the Initialisation mode, initializes every mode once, then sets the menu.
  /// The modes (ScriptableObjects) run their coroutines on it.
  /// </summary>
  public class MainProcess : SingletonMB<MainProcess>
  {
    public enum MainProcessMode
    {
      MENU = (int)CoreMode.Home,
    }

    public static event Action<Mode, Mode> onModeChanged;

    [SerializeField]
    Mode[] _modes;

    Mode _currentMode;

    protected override void OnAwake()
    {
      _currentMode = GetMode<Mode>((int)CoreMode.Initialisation);
    }

    void Start()
    {
      foreach (Mode mode in _modes)
      {
        mode.Initialize(this);
      }

      SetMode(MainProcessMode.MENU);
    }

    public Mode currentMode()
    {
      return _currentMode;
    }

    public void SetMode(MainProcessMode mode)
    {
      SetMode((int)mode);
    }

    public void SetMode(int id)
    {
      Mode previousMode = _currentMode;
      _currentMode = GetMode<Mode>(id);

      if (onModeChanged != null)
      {
        onModeChanged(_currentMode, previousMode);
      }

      _currentMode.Enter();
    }

    public T GetMode<T>() where T : Mode
    {
      foreach (Mode mode in _modes)
      {
        if (mode is T)
        {
          return (T)mode;
        }
      }
      return null;
    }

    public T GetMode<T>(int id) where T : Mode
    {
      foreach (Mode mode in _modes)
      {
        if (mode.id == id)
        {
          return mode as T;
        }
      }
      return null;
    }

    public List<T> GetAllModes<T>() where T : Mode
    {
      List<T> modes = new List<T>();
      foreach (Mode mode in _modes)
      {
        if (mode is T)
        {
          modes.Add((T)mode);
        }
      }
      return modes;
    }
  }
}

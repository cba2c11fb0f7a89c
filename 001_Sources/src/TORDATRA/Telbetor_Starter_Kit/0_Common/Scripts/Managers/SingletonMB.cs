using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// Base of the scene's managers: one instance, reached through the static instance (found in the scene if it has
  /// not awoken yet). Awake registers the instance, then calls OnAwake.
  /// </summary>
  public abstract class SingletonMB<T> : MonoBehaviour where T : SingletonMB<T>
  {
    static T _instance;

    public static T instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = FindObjectOfType<T>();
        }
        return _instance;
      }
    }

    void Awake()
    {
      _instance = (T)this;
      OnAwake();
    }

    protected virtual void OnAwake()
    {
    }
  }
}

using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// A state of the game (home, gameplay, shop...), held by MainProcess under its id (see CoreMode).
  /// MainProcess initializes every mode once, and enters a mode each time it is set.
  /// </summary>
  [CreateAssetMenu(fileName = "Mode", menuName = "TelbetorStarterKit/Mode", order = 0)]
  public class Mode : ScriptableObject
  {
    public enum ModeID
    {
      NORMAL = (int)CoreMode.Gameplay,
    }

    [SerializeField]
    int _id;

    public int id
    {
      get { return _id; }
    }

    public virtual void Initialize(MainProcess process)
    {
    }

    public virtual void Enter()
    {
    }
  }
}

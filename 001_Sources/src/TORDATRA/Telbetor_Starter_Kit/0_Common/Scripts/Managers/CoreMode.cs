namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// The ids of the Mode assets held by MainProcess.
  /// </summary>
  public enum CoreMode
  {
    Home = 0,
    Gameplay = 1,
    Shop = 2,
    GameOver = 3,
    Initialisation = 4,
    PauseSettings = 5,
    BossSelect = 6,
  }
}

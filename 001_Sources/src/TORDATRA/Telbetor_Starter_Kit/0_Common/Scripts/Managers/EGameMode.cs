namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// The menu and play mode ids (the same ids as CoreMode's Home and Gameplay).
  /// </summary>
  public enum EGameMode
  {
    Menu = (int)CoreMode.Home,
    Play = (int)CoreMode.Gameplay,
  }
}

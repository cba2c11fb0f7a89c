namespace TORDATRA.TelbetorStarterKit
{
  /// <summary>
  /// The menu and store mode ids (CoreMode's Home and Shop): the store view (SGStoreView) opens in Play, the mode of
  /// the store page where StageStaging shows the gun, and the in-game view closes in Menu.
  /// </summary>
  public enum EGameMode
  {
    Menu = (int)CoreMode.Home,
    Play = (int)CoreMode.Shop,
  }
}

namespace TORDATRA.TelbetorStarterKit.InApp
{
  /// <summary>
  /// How purchases are simulated in the editor.
  /// </summary>
  public enum SimulationMode
  {
    ReturnSuccess
  }
}

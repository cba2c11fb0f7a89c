using TORDATRA.TelbetorStarterKit;

/// <summary>
/// The starter kit's currency bar (its content is the scene's); SettingsView hides it while the settings show.
/// </summary>
public class CurrencyView : View
{
}

using TORDATRA.TelbetorStarterKit;

/// <summary>
/// The starter kit's full-screen background (its content is the scene's); SettingsView shows it behind the settings.
/// </summary>
public class BackgroundView : View
{
}

/*
 * Toggle button mirroring the global vibration setting and flipping it on each toggle.
 */
namespace TORDATRA.TelbetorStarterKit
{
	public class ToggleVibrationButton : ToggleButton
	{
		#region implemented abstract & virtual members

		protected override bool GetValue()
		{
			return Vibration.isEnabled;
		}

		protected override void OnToggle()
		{
			Vibration.Toggle();
		}

		#endregion
	}
}

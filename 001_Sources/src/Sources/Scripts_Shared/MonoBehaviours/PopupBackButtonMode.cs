namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// What the device back key does to a popup: press its main button, press its additional button, or nothing.
	/// </summary>
	public enum PopupBackButtonMode
	{
		MainButton = 0,
		AdditionalButton = 1,
		None = 2,
	}
}

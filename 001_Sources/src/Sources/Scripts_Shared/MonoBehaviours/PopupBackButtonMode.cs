namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// What the device back key does to a popup: press its main button or its additional button.
	/// </summary>
	public enum PopupBackButtonMode
	{
		MainButton = 0,
		AdditionalButton = 1,
	}
}

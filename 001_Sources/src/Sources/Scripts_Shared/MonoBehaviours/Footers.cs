namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The footer buttons, by index (the index of their page in the PageView).
	/// </summary>
	public enum Footers
	{
		Start = 0,
	}
}

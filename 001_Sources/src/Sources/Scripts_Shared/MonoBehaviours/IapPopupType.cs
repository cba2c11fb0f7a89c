namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// What the in-app purchase popup tells: a purchase done, purchases restored, an error, a failed restore.
	/// </summary>
	public enum IapPopupType
	{
		Purchase,
		Restore,
		Error,
		RestoreFailed
	}
}

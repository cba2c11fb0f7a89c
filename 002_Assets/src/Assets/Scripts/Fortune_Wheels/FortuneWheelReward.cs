using System;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// A slice of a fortune wheel: what the player gets when the wheel stops on it.
	/// </summary>
	[Serializable]
	public abstract class FortuneWheelReward
	{
		public abstract void Claim();
	}
}

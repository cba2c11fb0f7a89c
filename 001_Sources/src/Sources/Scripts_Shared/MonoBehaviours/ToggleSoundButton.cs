using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public class ToggleSoundButton : ToggleButton
	{
		[SerializeField]
		protected SoundManager.Sounds soundType = SoundManager.Sounds.Both;

		#region implemented abstract & virtual members

		protected override bool GetValue()
		{
			switch (soundType)
			{
				case SoundManager.Sounds.SFX:
					return !SingletonMB<SoundManager>.instance.isSfxMuted;
				case SoundManager.Sounds.Music:
					return !SingletonMB<SoundManager>.instance.isMusicMuted;
				default:
				case SoundManager.Sounds.Both:
					return !SingletonMB<SoundManager>.instance.isMuted;
			}
		}

		protected override void OnToggle()
		{
			switch (soundType)
			{
				case SoundManager.Sounds.SFX:
					SingletonMB<SoundManager>.instance.ToggleSfx();
					break;
				case SoundManager.Sounds.Music:
					SingletonMB<SoundManager>.instance.ToggleMusic();
					break;
				default:
				case SoundManager.Sounds.Both:
					SingletonMB<SoundManager>.instance.ToggleSound();
					break;
			}
		}

		#endregion
	}
}

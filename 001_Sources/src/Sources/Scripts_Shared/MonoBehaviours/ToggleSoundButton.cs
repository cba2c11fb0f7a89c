/*
 * Toggle button bound to one sound channel. GetValue reports on when the chosen channel is not
 * muted, and OnToggle flips that channel through SoundManager; Both stands for all sound.
 */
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
					return !SoundManager.instance.isSfxMuted;
				case SoundManager.Sounds.Music:
					return !SoundManager.instance.isMusicMuted;
				// The default label shares the Both branch, so any value not listed acts like
				// Both.
				default:
				case SoundManager.Sounds.Both:
					return !SoundManager.instance.isMuted;
			}
		}

		protected override void OnToggle()
		{
			switch (soundType)
			{
				case SoundManager.Sounds.SFX:
					SoundManager.instance.ToggleSfx();
					break;
				case SoundManager.Sounds.Music:
					SoundManager.instance.ToggleMusic();
					break;
				default:
				case SoundManager.Sounds.Both:
					SoundManager.instance.ToggleSound();
					break;
			}
		}

		#endregion
	}
}

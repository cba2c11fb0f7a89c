/*
 * Base class for popups that animate a gacha roll. SetParameters, which must come before Show,
 * picks a tick count and gets a skin iterator from SkinManager. OnShow then runs a coroutine that
 * advances the iterator that many times and selects the skin it stops on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORDATRA.TelbetorStarterKit
{
	public abstract class GachaPopup : Popup
	{
		protected IEnumerator<SkinData> _skinterator;
		protected int _currentTicks;

		[SerializeField]
		protected int _minTicks = 17;
		[SerializeField]
		protected int _maxTicks = 17;

		protected List<SkinData> _cachedGachaList = new List<SkinData>();

		public virtual void SetParameters(SkinData unlockedSkin)
		{
			// Random.Range with ints excludes the upper bound, so the +1 makes _maxTicks
			// reachable; with both at 17, every roll uses 17 ticks.
			_currentTicks = Random.Range(_minTicks, _maxTicks + 1);
			_skinterator = SkinManager.instance.RollGacha(unlockedSkin, _currentTicks, _cachedGachaList);
		}

		#region implemented abstract & virtual members

		protected override void OnShow()
		{
			Canvas.ForceUpdateCanvases();
			StartCoroutine(GachaAnim(_skinterator, _currentTicks));
		}

		#endregion

		protected virtual IEnumerator GachaAnim(IEnumerator<SkinData> skinIterator, int ticks)
		{
			//roll the skins until last tick
			for (int i = 0; i < ticks; i++)
			{
				// The base loop advances every tick within a single frame; the method is virtual,
				// so subclasses can pace it instead.
				skinIterator.MoveNext();
			}

			//Set the final result
			SkinManager.instance.SetSelectedSkin(skinIterator.Current);
			_skinterator = null;

			yield return null;
		}
	}
}

/*
 * FillRewards must run first: it keeps the reward list and labels the texts. LaunchSpinAnimation
 * looks the reward up in that list and eases the wheel from its current angle to that slice plus
 * whole turns, then calls onComplete; CanSpin is false meanwhile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
	/// <summary>
	/// The wheel on screen. Its slices are laid clockwise from the pointer at the top: slice i is under the pointer
	/// when the wheel is turned by i * 360 / count degrees.
	/// </summary>
	public class FortuneWheelObject : MonoBehaviour
	{
		[SerializeField] private Transform _wheel;
		[SerializeField] private Text[] _rewardTexts;
		[SerializeField] private float _spinDuration = 4f;
		[SerializeField] private int _spinTurns = 5;

		private IList<FortuneWheelReward> _rewards;
		private float _angle;
		private bool _isSpinning;

		public void FillRewards(IList<FortuneWheelReward> rewards)
		{
			_rewards = rewards;

			for (int i = 0; i < _rewardTexts.Length; i++)
			{
				// Extra texts are hidden; rewards past the text count get no label.
				_rewardTexts[i].gameObject.SetActive(i < rewards.Count);

				if (i < rewards.Count)
				{
					_rewardTexts[i].text = rewards[i].ToString();
				}
			}
		}

		public void LaunchSpinAnimation(FortuneWheelReward reward, Action onComplete)
		{
			StartCoroutine(SpinAnimation(_rewards.IndexOf(reward), onComplete));
		}

		public bool CanSpin()
		{
			return !_isSpinning;
		}

		private IEnumerator SpinAnimation(int rewardIndex, Action onComplete)
		{
			_isSpinning = true;

			float startAngle = _angle % 360f;
			// Example: 8 rewards, index 3, 5 turns gives 135 + 1800 = 1935 degrees.
			float endAngle = rewardIndex * 360f / _rewards.Count + 360f * _spinTurns;

			for (float t = 0f; t < 1f; t += Time.unscaledDeltaTime / _spinDuration)
			{
				// Cubic ease-out: fast start, slowing to a stop.
				float easedT = 1f - (1f - t) * (1f - t) * (1f - t);
				SetAngle(Mathf.Lerp(startAngle, endAngle, easedT));
				yield return null;
			}

			// Wrapped back, e.g. 1935 to 135, so the next spin starts below 360.
			SetAngle(endAngle % 360f);
			_isSpinning = false;
			onComplete();
		}

		private void SetAngle(float angle)
		{
			_angle = angle;
			_wheel.localRotation = Quaternion.Euler(0f, 0f, angle);
		}
	}
}

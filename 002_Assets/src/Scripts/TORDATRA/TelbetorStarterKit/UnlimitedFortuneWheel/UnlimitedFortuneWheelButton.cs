/*
 * A button that opens a fortune wheel and shows a badge while a free spin is available. Awake
 * registers its wheel container for notification reminders. It also makes clicks raise a static
 * event carrying that container, which UnlimitedFortuneWheelPopup listens to. OnEnable sets the
 * badge and, if no free spin is ready, starts a coroutine that checks again once the wait is over.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace TORDATRA.TelbetorStarterKit
{
	public class UnlimitedFortuneWheelButton : ButtonController
	{
        //--------------------------------------------------------------------------------------------------------------
        #region VARIABLES
        //--------------------------------------------------------------------------------------------------------------

        public static event Action<UnlimitedFortuneWheelContainer> onFortuneWheelButtonPressed;

		[SerializeField] protected UnlimitedFortuneWheelContainer _fortuneWheelContainer;

		[SerializeField] protected GameObject _badge;

        #endregion
        //--------------------------------------------------------------------------------------------------------------



        //--------------------------------------------------------------------------------------------------------------
        #region METHODS
        //--------------------------------------------------------------------------------------------------------------

        protected override void Awake()
        {
			base.Awake();

			// This overwrites a static slot, so the last button to wake supplies the wheel used
			// for reminders.
			LocalNotificationManager.SetDataShrinkingWheel(_fortuneWheelContainer);

            _button.onClick.AddListener(() => {
                onFortuneWheelButtonPressed?.Invoke(_fortuneWheelContainer);
            });
        }

		protected virtual void OnEnable()
		{
			if (_badge != null)
			{
				bool freeSpinAvailable = _fortuneWheelContainer.IsFreeSpinAvailable();

				_badge.SetActive(freeSpinAvailable);

				if (freeSpinAvailable == false)
				{
					TimeSpan remainingTime = _fortuneWheelContainer.GetRemainingTimeUntilNextFreeSpin();

                    // Seconds are truncated to an int and DelayedRefresh adds one, so 59.8 s
                    // becomes a 60 s wait and the check lands after the spin is free.
                    StartCoroutine(DelayedRefresh((int)remainingTime.TotalSeconds));
                }
			}
		}

		protected virtual IEnumerator DelayedRefresh(float delay)
		{
			yield return new WaitForSecondsRealtime(delay + 1);

            // Deactivating the GameObject stops this coroutine; OnEnable starts a new check when
            // it comes back.
            _badge.SetActive(_fortuneWheelContainer.IsFreeSpinAvailable());
		}

        #endregion
        //--------------------------------------------------------------------------------------------------------------
    }
}

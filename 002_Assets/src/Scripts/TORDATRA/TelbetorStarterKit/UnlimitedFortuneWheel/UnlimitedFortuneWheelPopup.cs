/*
 * A popup that shows a fortune wheel, spins it for free when the container allows, or otherwise
 * offers a spin after a rewarded video, with a countdown to the next free spin. Any
 * UnlimitedFortuneWheelButton click passes its container here through a static event. The popup
 * stores the container, clears the wheel and shows itself. OnShow then fills the rewards and calls
 * Refresh. Refresh alone picks the button state (free spin, rewarded spin or no spin) and, while
 * the view is open, starts the countdown. When the countdown reaches zero, the wheel is cleared,
 * refilled and refreshed.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace TORDATRA.TelbetorStarterKit
{
    public class UnlimitedFortuneWheelPopup : Popup
    {
        //--------------------------------------------------------------------------------------------------------------
        #region VARIABLES
        //--------------------------------------------------------------------------------------------------------------

        [SerializeField] private FortuneWheelObject _fortuneWheelObject;

        [SerializeField] private Button _spinbutton;

        [SerializeField] private GameObject _spinUIElementsButton;

        [SerializeField] private GameObject _rewardedSpinUIElementsButton;

        [SerializeField] private CanvasGroup _timer;

        [SerializeField] private Text _timerText;

		[SerializeField] private LocalizationKey _titleLocalizationKey;

		[SerializeField] private bool _autoSpinAfterRewardedAds;

		/// <summary>
		/// Set by the button event before the popup shows; every method below assumes it is not
		/// null.
		/// </summary>
		protected UnlimitedFortuneWheelContainer _fortuneWheelContainer;

		/// <summary>
		/// Only one countdown runs at a time, because StopTimer is called before each restart.
		/// </summary>
		protected Coroutine _currentTimerCoroutine;

		/// <summary>
		/// Buttons are hidden by setting alpha to 0 and making them non-interactable, not by
		/// deactivating their objects.
		/// </summary>
		private CanvasGroup _spinBtnCanvasGroup;
		private CanvasGroup _mainBtnCanvasGroup;

		#endregion
		//--------------------------------------------------------------------------------------------------------------



		//--------------------------------------------------------------------------------------------------------------
		#region METHODS
		//--------------------------------------------------------------------------------------------------------------

		protected override void OnInitialize()
        {
			// The handler is fixed to this base type, so a press always shows
			// UnlimitedFortuneWheelPopup through PopupView.
			UnlimitedFortuneWheelButton.onFortuneWheelButtonPressed += OnFortuneWheelButtonPressed<UnlimitedFortuneWheelPopup>;

            _spinbutton.onClick.AddListener(OnSpinButtonPressed);

			_spinBtnCanvasGroup = _spinbutton.GetComponent<CanvasGroup>();
			// The close button's CanvasGroup sits on its parent, not on the button.
			_mainBtnCanvasGroup = _mainButton.transform.parent.GetComponent<CanvasGroup>();
		}

		protected virtual void OnFortuneWheelButtonPressed<T>(UnlimitedFortuneWheelContainer fortuneWheelContainer) where T : UnlimitedFortuneWheelPopup
		{
            _fortuneWheelContainer = fortuneWheelContainer;

            // The wheel is cleared before showing so that OnShow fills it again from
            // GetAvailableRewards.
            _fortuneWheelContainer.wheel.Clear();

            PopupView.ShowPopup<T>();
        }

        protected override void OnShow()
        {
			LocalizationManager.instance.SetStringToText(_titleLocalizationKey, _titleTextUI);

			LocalizationManager.instance.SetStringToText(LocalizationKey.LOC_STRING_CONTINUE, _mainBtnText);

			_fortuneWheelObject.gameObject.SetActive(true);

            _fortuneWheelObject.FillRewards(_fortuneWheelContainer.wheel.GetAvailableRewards());

            _spinbutton.gameObject.SetActive(true);

			SetSpinButtonDisplay(true);

            _timer.gameObject.SetActive(true);

            Refresh();

			SetUIElementsActive(true, false, true, false);
        }

        private void OnSpinButtonPressed()
        {
            // During a free spin both buttons are hidden, so the player can neither spin again nor
            // close mid-animation; OnSpinComplete restores them.
            if (_fortuneWheelContainer.IsFreeSpinAvailable())
			{
				SetSpinButtonDisplay(false);

				SetCloseButtonDisplay(false);

				_fortuneWheelObject.LaunchSpinAnimation(_fortuneWheelContainer.Spin(), OnSpinComplete);
			}
			else 
			{
				// A false return means the video could not start: an error is shown, the wheel is
				// cleared and this popup is queued again.
				if (!_fortuneWheelContainer.WatchRewardedVideo(OnWatchedVideo))
				{
					AdsManager.instance.ShowVideoErrorPopup();
					_fortuneWheelContainer.wheel.Clear();
					PopupView.QueuePopup(this);
				}
			}
        }

		private void OnSpinComplete()
        {
			SetSpinButtonDisplay(true);

			SetCloseButtonDisplay(true);

			Refresh();
        }

		private void OnWatchedVideo(bool result)
		{
			if (!result)
			{
				AdsManager.instance.ShowVideoErrorPopup();
				_fortuneWheelContainer.wheel.Clear();
				PopupView.QueuePopup(this);
			}
			else if (_autoSpinAfterRewardedAds)
			{
				// Re-enters the spin handler. It spins only if the container now reports a free
				// spin; otherwise it asks for another video.
				OnSpinButtonPressed();
			}
			else
			{
				Refresh();
			}
		}

		public override void OnClose()
        {
            StopTimer();

            // The close button is made visible on close so a reopened popup does not start with it
            // hidden.
            SetCloseButtonDisplay(true);
        }

        private void StopTimer()
        {
            if (_currentTimerCoroutine != null)
			{
                StopCoroutine(_currentTimerCoroutine);
            }

            // Nulled even when nothing ran, so the field is null whenever no countdown is active.
            _currentTimerCoroutine = null;
        }

		private void SetSpinButtonDisplay(bool display)
		{
			_spinbutton.interactable = display;
			_spinBtnCanvasGroup.alpha = display ? 1 : 0;
		}

		private void SetCloseButtonDisplay(bool display)
		{
			_mainButton.interactable = display;
			_mainBtnCanvasGroup.alpha = display ? 1 : 0;
		}

		private void Refresh()
        {
            // A free spin needs both the container's permission and a wheel able to spin; this
            // branch hides the timer and stops any countdown.
            if (_fortuneWheelContainer.IsFreeSpinAvailable() && _fortuneWheelObject.CanSpin())
			{
                SetSpinButtonDisplay(true);

				_spinUIElementsButton.SetActive(true);

				_rewardedSpinUIElementsButton.SetActive(false);

                _timer.alpha = 0;

                StopTimer();
            }
			else
			{
				// Without a free spin, a wheel that can spin offers the rewarded-video variant,
				// and otherwise spinning is disabled; the timer shows in both cases.
				if (_fortuneWheelObject.CanSpin())
				{
					SetSpinButtonDisplay(true);

					_spinUIElementsButton.SetActive(false);

					_rewardedSpinUIElementsButton.SetActive(true);
				}
				else
				{
					SetSpinButtonDisplay(false);
				}

				_timer.alpha = 1;

				// The countdown starts only while the popup view is open; otherwise the timer is
				// shown without ticking.
				if (popupView.isOpen)
                {
                    StopTimer();
                    _currentTimerCoroutine = StartCoroutine(UpdateTimer());
                }
            }

			SetCloseButtonDisplay(true);
        }

		private IEnumerator UpdateTimer()
        {
            // The remaining time is read once and counted down locally; 1 h 2 min 5 s shows as
            // 01:02:05 and drops by one each second.
            TimeSpan remainingTime = _fortuneWheelContainer.GetRemainingTimeUntilNextFreeSpin();
            TimeSpan oneSecond = TimeSpan.FromSeconds(1);

            while (remainingTime.TotalSeconds > 0)
            {
                _timerText.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);

                // Real-time waits keep the countdown running when Time.timeScale is 0.
                yield return new WaitForSecondsRealtime(1);

                remainingTime = remainingTime.Subtract(oneSecond);
            }

            // Half a second after zero, the wheel is rebuilt for the new free spin.
            yield return new WaitForSecondsRealtime(0.5f);

            _fortuneWheelContainer.wheel.Clear();

            _fortuneWheelObject.FillRewards(_fortuneWheelContainer.wheel.GetAvailableRewards());

            Refresh();
        }

        /// <summary>
        /// Calls to this method are removed from builds that define neither symbol. It forces the
        /// same clear, refill and refresh as a finished countdown.
        /// </summary>
        [Conditional("UNITY_EDITOR"), Conditional("DEVELOPMENT_BUILD")]
        public void DebugWheel()
        {
            _fortuneWheelContainer.wheel.Clear();

            _fortuneWheelObject.FillRewards(_fortuneWheelContainer.wheel.GetAvailableRewards());

            Refresh();
        }
        #endregion
        //--------------------------------------------------------------------------------------------------------------
    }
}

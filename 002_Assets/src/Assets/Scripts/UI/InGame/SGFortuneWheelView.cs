/*
 * Runs the fortune wheel screen: one free spin, an optional second spin unlocked by a rewarded
 * video, then claiming the last reward. OnOpen resets the buttons and fills the wheel. A spin asks
 * the game mode for a reward and plays the animation, and OnSpinComplete uses _spinFlag to tell
 * the first spin from the second. The view closes on claim, on the next-stage button, or when the
 * game leaves normal mode; the last two paths re-enable both cameras.
 */
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;
using System;

/// <summary>
/// View used to manage the fortune wheel lifecycle.
/// </summary>
public class SGFortuneWheelView : View
{
	public static event Action<int> onClaim = null;

	public FortuneWheelObject fortuneWheelUi;
	public Text claimButtonText;
	public Button spinButton;
	public Button videoButton;
	public Button claimButton;
	public Animator claimButtonAnimator;
	public ParticleSystem[] smallWheelCoinsFx;
	public ParticleSystem[] bigWheelCoinsFx;
	[SerializeField] private Button _buttonNextStage;

	private Camera _camera;
	private Camera _gunCamera;
	private SpinnyGunMode _mode;
	private FortuneWheelReward _lastReward;
	/// <summary>
	/// False until the first spin completes; after that, a completed spin is treated as the
	/// video-earned second spin.
	/// </summary>
	private bool _spinFlag = false;

	protected override void OnInitialize()
	{
		_mode = MainProcess.instance.GetMode<SpinnyGunMode>();

		spinButton.onClick.AddListener(OnSpinButtonPressed);
		videoButton.onClick.AddListener(OnVideoButtonPressed);
		claimButton.onClick.AddListener(OnClaimButtonPressed);

		MainProcess.onModeChanged += OnModeChanged;
		_camera = Camera.main;
		// The gun camera is found as a child named GunCamera under the main camera's parent.
		_gunCamera = _camera.transform.parent.Find("GunCamera").GetComponent<Camera>();
		_buttonNextStage.onClick.AddListener(OnButtonNewStageClicked);
	}

	public void OnButtonNewStageClicked()
	{
		MainProcess.instance.SetMode((int)Mode.ModeID.NORMAL);
		_camera.enabled = true;
		_gunCamera.enabled = true;
		SGBossView bossView = _viewController.GetView<SGBossView>();
		bossView.isClosing = false;
		_viewController.Close(bossView);
		Close();
	}

	protected override void OnOpen()
	{
		_buttonNextStage.gameObject.SetActive(false);
		_lastReward = null;
		fortuneWheelUi.FillRewards(_mode.fortuneWheel.GetAvailableRewards());
		spinButton.gameObject.SetActive(true);
		videoButton.gameObject.SetActive(false);
		claimButtonAnimator.SetBool("ShouldBeat", false);
		claimButton.gameObject.SetActive(false);
		_spinFlag = false;
		// Keeps the currency counter open alongside the wheel.
		_viewController.Open<SGCurrencyView>();

	}

	private void OnSpinButtonPressed()
	{
		spinButton.gameObject.SetActive(false);
		// The mode picks the reward; the wheel only animates it and calls OnSpinComplete when
		// done.
		_lastReward = _mode.SpinFortuneWheel();
		fortuneWheelUi.LaunchSpinAnimation(_lastReward, OnSpinComplete);
	}

	private void OnClaimButtonPressed()
	{
		_lastReward.Claim();
		Close();
		claimButton.gameObject.SetActive(false);
		videoButton.gameObject.SetActive(false);
		spinButton.gameObject.SetActive(false);
	}

	private void OnModeChanged(Mode newMode, Mode previousMode)
	{
		if (isOpen)
		{
			if (newMode.id != (int)Mode.ModeID.NORMAL && previousMode.id == (int)Mode.ModeID.NORMAL)
			{
				_camera.enabled = true;
				_gunCamera.enabled = true;
				Close();
			}
		}
	}

	private void OnVideoButtonPressed()
	{
		// Set before the ad is shown, and cleared either on immediate failure or in
		// OnVideoComplete.
		SGBossView.hackFlagNoPauseInterstitial = true;
		if (AdsManager.instance.ShowRewardedVideo(OnVideoComplete))
		{
			videoButton.gameObject.SetActive(false);
			claimButton.gameObject.SetActive(false);
		}
		else
		{
			SGBossView.hackFlagNoPauseInterstitial = false;
			AdsManager.instance.ShowVideoErrorPopup();
		}
	}

	private void OnSpinComplete()
	{
		// The claim label is filled with the totalAmount of the reward read as a
		// MultipliableCurrencyWheelReward.
		LocalizationManager.instance.SetStringToText(LocalizationKey.FORTUNE_WHEEL_CLAIM, claimButtonText, new object[] { (_lastReward as MultipliableCurrencyWheelReward).totalAmount });
		claimButton.gameObject.SetActive(true);
		if (_spinFlag)
		{
			foreach (ParticleSystem fx in bigWheelCoinsFx)
			{
				fx.Play();
			}
			claimButtonAnimator.SetBool("ShouldBeat", true);
		}
		else
		{
			foreach (ParticleSystem fx in smallWheelCoinsFx)
			{
				fx.Play();
			}
		}
		// Only the first spin offers the video; after the second spin, only claiming remains.
		if (!_spinFlag)
		{
			videoButton.gameObject.SetActive(true);
		}
		_spinFlag = true;
	}

	private void OnVideoComplete(bool result)
	{
		SGBossView.hackFlagNoPauseInterstitial = false;
		if (result)
		{
			// A watched video grants one more spin, while a failed video restores the choice
			// between watching and claiming.
			spinButton.gameObject.SetActive(true);
		}
		else
		{
			AdsManager.instance.ShowVideoErrorPopup();
			videoButton.gameObject.SetActive(true);
			claimButton.gameObject.SetActive(true);
		}
	}
}

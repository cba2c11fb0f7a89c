/*
 * Shows the player's currency count and animates coin sprites flying from reward sources into that
 * counter. Awake subscribes to game, progression, popup and shop events. Each reward handler finds
 * a start position and calls SpawnAndMoveCoins, which runs SpawnThenMoveCoins to spawn coins one
 * at a time, each moved by its own MoveCoin coroutine. A landing coin may add its value to the
 * counter through SetTextDisplayed, which records _currentDisplayed and clears StatsManager's
 * preventDisplayUpdate flag. OnDestroy removes every subscription Awake added, and OnDisable
 * destroys any coins still in flight.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using TORDATRA.TelbetorStarterKit;

/// <summary>
/// View used to manage the gold notification UI.
/// </summary>
public sealed class SGCurrencyView : View
{
	[SerializeField] private float _coinMoveSpeed = 1f;
	/// <summary>
	/// Maximum number of coins spawned for one reward; larger rewards are split across this many
	/// coins.
	/// </summary>
	[SerializeField] private int _capNbrCoins = 20;
	[Space]
	[SerializeField] private Text _currencyText = null;
	[Space]
	[SerializeField] private RectTransform _coinCanvas = null;
	[SerializeField] private RectTransform _coinPrefab = null;
	[Space]
	[SerializeField] private Animator _countAnimator = null;
	[SerializeField] private AnimationCurve _initialTrajectory = null;
	[Space]
	[SerializeField] private float _initialTrajectoryDuration = 0.5f;
	[SerializeField] private float _initialTrajectoryRandomRadius = 25.0f;
	[SerializeField] private float _initialTrajectoryHeight = 100.0f;
	[SerializeField] private float _initialTrajectoryOffset = 100.0f;

	private SGMissionPage _missionPage;
	private SGAchievementsPage _achievementPage;
	/// <summary>
	/// Delay in seconds before each coin of a reward appears, so a capped reward of 20 coins takes
	/// about one second to spawn.
	/// </summary>
	private float _numbersecondsBetweenCoinsSpawn = 0.05f;
	/// <summary>
	/// Last value passed to SetTextDisplayed, kept uncapped; landing coins add their value to it.
	/// </summary>
	private int _currentDisplayed = -1;
	private SpinnyGunMode _mode;
	private Vector3 _cameraPosition;
	/// <summary>
	/// Factor that turns world units relative to the camera into canvas anchored units; it is set
	/// once in Awake.
	/// </summary>
	private float _worldToCanvas;
	private bool _bossFlag = false;
	[SerializeField] private Button _coinButton = null;
	[SerializeField] private GameObject _cadreGameObject = null;
	[SerializeField] private GameObject _crossGameObject = null;
	/// <summary>
	/// Number of coins currently inside MoveCoin, used to fire the counter animation only when the
	/// last one lands.
	/// </summary>
	private int _numberCurrentCoins = 0;

	private void Awake()
	{
		SetTextDisplayed(StatsManager.instance.currency);
		StatsManager.onCurrencyChanged += SetCurrency;
		SpinnyGunMode.onStreak += SpinnyGunMode_onStreak;
		SpinnyGunMode.onStageChanged += OnStageChanged;

		SpinnyGunMode.onGameOver += OnGameOver;
		SpinnyGunMode.onPlay += OnPlay;
		SpinnyGunMode.onBossRewardEnd += OnGameOver;

		ProgressionManager.onGlobalMissionClaimed += MissionPage_onClaimGlobalReward;
		ProgressionManager.onMissionClaimed += MissionPage_onClaimMission;
		ProgressionManager.onPlayerLevelUp += OnPlayerLevelUp;

		SGDailyGiftPopup.onReward += SGDailyGiftPopup_onReward;
		SGAchievementsPage.onClaim += SGAchievementsPage_onClaim;

		SGShopPopup.onCoinsBought += SGShopPopup_OnCoinsBought;
		_coinButton.onClick.AddListener(OpenPopup);

		// With an orthographic size of 5 this gives 192 canvas units per world unit. The camera
		// position is cached here once, so later camera movement is not taken into account.
		_worldToCanvas = 960 / Camera.main.orthographicSize;
		_cameraPosition = Camera.main.transform.position;
		_mode = MainProcess.instance.GetMode<SpinnyGunMode>((int)Mode.ModeID.NORMAL);
		// Starts with the shop button usable and the frame and cross shown, the same state as
		// after a game over.
		OnGameOver(false);
	}

	private void OnDestroy()
	{
		StatsManager.onCurrencyChanged -= SetCurrency;
		SpinnyGunMode.onStreak -= SpinnyGunMode_onStreak;
		SpinnyGunMode.onStageChanged -= OnStageChanged;

		SpinnyGunMode.onGameOver -= OnGameOver;
		SpinnyGunMode.onPlay -= OnPlay;
		SpinnyGunMode.onBossRewardEnd -= OnGameOver;

		ProgressionManager.onGlobalMissionClaimed -= MissionPage_onClaimGlobalReward;
		ProgressionManager.onMissionClaimed -= MissionPage_onClaimMission;
		ProgressionManager.onPlayerLevelUp -= OnPlayerLevelUp;

		SGDailyGiftPopup.onReward -= SGDailyGiftPopup_onReward;
		SGAchievementsPage.onClaim -= SGAchievementsPage_onClaim;

		SGShopPopup.onCoinsBought -= SGShopPopup_OnCoinsBought;
	}

	// The coins' coroutines stop with the view: the coins they move are removed.
	private void OnDisable()
	{
		foreach (Transform coin in _coinCanvas)
		{
			Destroy(coin.gameObject);
		}

		// The counter is reset here because the halted MoveCoin coroutines never reach their
		// decrement.
		_numberCurrentCoins = 0;
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
	}

	private void SGDailyGiftPopup_onReward(SGDailyGiftItem item)
	{
		int amount = item.GetCurrencyReward();
		Vector3 initialPosition = item.GetCoinPosition();
		SpawnAndMoveCoins(amount, initialPosition);
	}

	private void OnStageChanged(int stage, bool isBoss, int neededHit, bool isBossHard, bool isFirstStage)
	{
		_bossFlag = isBoss;
	}

	/// <summary>
	/// Spawns at most _capNbrCoins coins, with a delay before each one; an amount of zero or less
	/// spawns nothing.
	/// </summary>
	public IEnumerator SpawnThenMoveCoins(int amount, Vector3 initialPostion, bool useCamera = false)
	{
		// We don't want to display the change made by the coin, because it will cause a little jump when the animation is complete
		bool updateDisplay = StatsManager.instance.preventDisplayUpdate;

		// If the number of coins to spawn is highter than the cap, we launch a certain number of coins and add the remaining amount of rewar to the last one
		if (amount <= _capNbrCoins)
		{
			// Each coin here is worth one, which is MoveCoin's default.
			for (int i = 0; i < amount; i++)
			{
				yield return new WaitForSeconds(_numbersecondsBetweenCoinsSpawn);
				RectTransform coin = SpawnCoin(initialPostion, useCamera);
				StartCoroutine(MoveCoin(coin, updateDisplay));
			}
		}
		else
		{
			int nbrCoin = _capNbrCoins;
			for (int i = 0; i < _capNbrCoins; i++)
			{
				yield return new WaitForSeconds(_numbersecondsBetweenCoinsSpawn);
				// The remaining amount is divided by the coins still to spawn, and the last coin,
				// with nbrCoin at 1, takes the whole rest, so the coin values always add up to the
				// reward. For example, 45 with a cap of 20 gives fifteen coins worth 2 followed by
				// five worth 3.
				int coinValue = amount / nbrCoin;

				RectTransform coin = SpawnCoin(initialPostion, useCamera);
				StartCoroutine(MoveCoin(coin, updateDisplay, coinValue));
				nbrCoin--;
				amount -= coinValue;
			}
		}
	}
	/// <summary>
	/// Spawn and move a certain amount of coins.
	/// </summary>
	/// <param name="amount">The number of coin/coins to spawn.</param>
	/// <param name="initialPosition">The world spawn position.</param>
	/// <param name="useCamera">Should the camera's position be substracted from the world position.</param>
	public void SpawnAndMoveCoins(int amount, Vector3 initialPostion, bool useCamera = false)
	{
		// A coroutine can't start on an inactive object, so rewards that arrive while the view is
		// hidden produce no coins.
		if (gameObject.activeSelf)
		{
			StartCoroutine(SpawnThenMoveCoins(amount, initialPostion, useCamera));
		}
	}

	private void MissionPage_onClaimMission(AchievementData mission)
	{
		if (_missionPage == null)
		{
			// The page is looked up on the first claim and cached for later claims.
			_missionPage = (SGMissionPage)FindObjectOfType(typeof(SGMissionPage));
		}

		int level  = ProgressionManager.instance.GetMissionLevel(mission);
		int amount = mission.Levels[level].Reward;
		Vector3 initialPosition = _missionPage.GetMissionPosition(mission);
		SpawnAndMoveCoins(amount, initialPosition);
	}

	private void MissionPage_onClaimGlobalReward(GlobalMissionReward missionReward)
	{
		if (_missionPage == null)
		{
			_missionPage = (SGMissionPage)FindObjectOfType(typeof(SGMissionPage));
		}

		Vector3 initialPosition = _missionPage.GetGlobalRewardCoinPosition();
		// Only the first reward entry's currency is animated.
		SpawnAndMoveCoins(missionReward.Rewards[0].CurrencyReward, initialPosition);
	}

	private void SGAchievementsPage_onClaim(ProgressionReward reward)
	{
		if (_achievementPage == null)
		{
			_achievementPage = (SGAchievementsPage)FindObjectOfType(typeof(SGAchievementsPage));
		}

		Vector3 initialPosition = _achievementPage.GetCoinOriginalPosition();
		SpawnAndMoveCoins(reward.CurrencyReward, initialPosition);
	}

	void SpinnyGunMode_onStreak(int streakCount, HitTargetInfo target)
	{
		if (target == null)
			return;

		// Outside boss stages, a streak of two or more earns one coin from the hit target. During
		// a boss stage, coins come only when the target's hp reaches zero, in the amount of the
		// mode's boss reward.
		if (!_bossFlag && streakCount > 1)
		{
			SpawnAndMoveCoins(1, target.position, true);
		}
		if (_bossFlag && target.hp == 0)
		{
			SpawnAndMoveCoins(_mode.bossReward, target.position, true);
		}
	}

	private RectTransform SpawnCoin(Vector3 targetPosition, bool useCamera = false)
	{
		// The coin is created under this view so that anchoredPosition is set relative to it, then
		// reparented to the coin canvas with its world position kept.
		RectTransform coin = Instantiate(_coinPrefab, this.transform);

		Vector3 worldPosition = targetPosition - (useCamera ? _cameraPosition : Vector3.zero);
		// For example, a world offset of (1, 2) with a factor of 192 lands at (192, 384); the z
		// component is dropped by the conversion to Vector2.
		coin.anchoredPosition = worldPosition * _worldToCanvas;
		coin.SetParent(_coinCanvas, true);

		return coin;
	}

	private IEnumerator MoveCoin(RectTransform coin, bool shouldIncreaseCount, int amountPerCoin = 1)
	{
		_numberCurrentCoins++;

		float duration = _initialTrajectoryDuration;
		Vector2 position = coin.anchoredPosition;
		Vector2 initialPosition = position;

		Vector2 randomOffset = Random.insideUnitCircle * _initialTrajectoryRandomRadius;
		// The arc heads toward the centre: a coin right of the origin moves left by
		// _initialTrajectoryOffset, otherwise right. Random jitter within
		// _initialTrajectoryRandomRadius shifts the end x and changes the arc height.
		float dstX = initialPosition.x + (position.x > 0 ? -1.0f : 1.0f) * _initialTrajectoryOffset + randomOffset.x;
		float height = _initialTrajectoryHeight + randomOffset.y;

		// t advances by frame time divided by duration, so the arc lasts about
		// _initialTrajectoryDuration seconds; the loop also ends if the view becomes inactive.
		for (float t = 0.0f; t <= 1.0f && gameObject.activeInHierarchy; t += Time.deltaTime / duration)
		{
			position.x = Mathf.Lerp(initialPosition.x, dstX, t);
			position.y = initialPosition.y + _initialTrajectory.Evaluate(t) * height;
			coin.anchoredPosition = position;

			yield return null;
		}

		// The second leg flies straight to the anchor origin at a constant speed in canvas units
		// per second, so farther coins take longer: 300 units at a speed of 600 takes half a
		// second.
		duration = coin.anchoredPosition.magnitude / _coinMoveSpeed;
		Vector2 src = coin.anchoredPosition;
		Vector2 dst = Vector2.zero;
		for (float t = 0.0f; t <= duration && gameObject.activeInHierarchy; t += Time.deltaTime)
		{
			coin.anchoredPosition = Vector2.Lerp(src, dst, t / duration);

			yield return null;
		}

		Destroy(coin.gameObject);

		// We force an update of the amount displayed after all animations are complete.
		if (shouldIncreaseCount)
		{
			// The value is added on top of the last displayed value rather than read from the
			// stats, so the counter climbs coin by coin.
			SetTextDisplayed(_currentDisplayed + amountPerCoin);
		}

		// Only the coin that lands while no other coin is moving triggers the counter animation.
		if (_numberCurrentCoins == 1)
		{
			_countAnimator.SetTrigger("OnChanged");
		}

		_numberCurrentCoins--;
	}

	/// <summary>
	/// Set the amount of currency displayed to the given currency. This increase the currency counter.
	/// </summary>
	/// <param name="currency">The new amount of currency.</param>
	public void SetCurrency(int currency)
	{
		// While the flag is set, landing coins update the text instead.
		if (!StatsManager.instance.preventDisplayUpdate)
		{
			SetTextDisplayed(currency);
		}
	}

	private void SetTextDisplayed(int currency)
	{
		// The text is capped at 99999, but _currentDisplayed keeps the real value so later coin
		// increments stay correct.
		if (currency <= 99999)
		{
			_currencyText.text = currency.ToString();
		}
		else
		{
			_currencyText.text = "99999";
		}
		_currentDisplayed = currency;
		// The flag is cleared on every display update, so the first coin to land re-enables direct
		// SetCurrency updates.
		StatsManager.instance.preventDisplayUpdate = false;
	}

	public void OpenPopup()
	{
		PopupView.ShowPopup<SGShopPopup>();
	}

	private void SGShopPopup_OnCoinsBought(int amount)
	{
		// With useCamera true, the view's own position is treated as a world point and the cached
		// camera position is subtracted from it.
		SpawnAndMoveCoins(amount, transform.position, true);
	}

	private void OnPlay()
	{
		_coinButton.interactable = false;
		_cadreGameObject.SetActive(false);
		_crossGameObject.SetActive(false);
	}

	private void OnGameOver(bool isBestScore)
	{
		// Also runs when the boss reward ends.
		_coinButton.interactable = true;
		_cadreGameObject.SetActive(true);
		_crossGameObject.SetActive(true);
	}

	private void OnPlayerLevelUp(int level)
	{
		// No coins are shown for a level-up reached during play.
		if (MainProcess.instance.GetMode<SpinnyGunMode>().isPlaying)
		{
			return;
		}

		SpawnAndMoveCoins(ProgressionManager.instance.Data.CurrencyRewardPerLevel, transform.position, true);
	}
}

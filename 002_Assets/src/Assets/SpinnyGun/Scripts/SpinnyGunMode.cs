/*
 * Runs one play session of the spinning-gun game: it builds each stage from weighted stage pools,
 * spawns its targets on the track, counts hits and misses, and decides when a stage is won or the
 * run is lost. Gun fire events raise a pending-result counter and bullet collision events lower
 * it, so the end of a stage is only judged once every bullet in flight has landed. Hits feed the
 * streak, fever mode, score, currency and achievements. Every fifth mini-stage by default is a
 * boss stage, driven by a looping coroutine of speed phases. Beaten bosses advance the run, count
 * towards the fortune wheel and can unlock guns.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "SpinnyGunMode", menuName = "SG/DefaultMode", order = 1)]
public class SpinnyGunMode : GameMode<SpinnyGunMode>{
	
	#region Events
	/// <summary>
	/// Raised at the end of SetNextStage; neededHit is the target count for the stage (the boss HP
	/// on boss stages) and firstStage is true only for the opening stage of a run.
	/// </summary>
	public delegate void OnStageChanged(int stage,bool isBoss,int neededHit = 0,bool isBossHard = false,bool firstStage = false);
	public static event OnStageChanged onStageChanged;

	/// <summary>
	/// Raised on every target hit with the streak value after it has been incremented.
	/// </summary>
	public delegate void OnStreak(int streakCount,HitTargetInfo target);
	public static event OnStreak onStreak;

	public static event Action onPlayInitialization;
	/// <summary>
	/// Fever events carry the streak count; enter fires on every hit once the streak reaches the
	/// cap, not just once.
	/// </summary>
	public static event Action<int> onEnterFieverMode;
	public static event Action<int> onExitFieverMode;
	public static event Action<float> onBeforeSaveMeTimer;
	public static event Action<int> onMissLifeUpdated;
	public static event Action<bool> onBossRewardEnd;

	public static event Action onNextstage;
    #endregion

    /// <summary>
    /// Values are ordered by severity: ResolveStageEnd ignores any resolution that is not greater
    /// than the one already pending, so WrongTarget or MaxBulletMissed can still replace a pending
    /// StageComplete, but NoAmmo cannot.
    /// </summary>
    public enum StageEndResolution
    {
        None = 0,
        NoAmmo = 1,
        StageComplete = 2,
        WrongTarget = 3,
        MaxBulletMissed = 4,
    }

    #region Fortune Wheel
    /// <summary>
    /// PlayerPrefs key holding how many bosses have been beaten since the wheel last came up; it
    /// persists across runs.
    /// </summary>
    private const string MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY = "fortuneWheelBossCount";

    public int numberBossToGetFortuneWheel { get { return _numberBossToGetFortuneWheel; } }

    [SerializeField]
    private int _numberBossToGetFortuneWheel = 4;

    [SerializeField]
    private MultipliedCurrencyWheel _fortuneWheel;

    public MultipliedCurrencyWheel fortuneWheel { get { return _fortuneWheel; } }
    #endregion

    /// <summary>
    /// Length in seconds of the blend towards the next boss phase's speed at the end of each timed
    /// phase.
    /// </summary>
    private const float SPEED_RAMPING_DURATION = 0.5f;

    [SerializeField]
	private AudioClip _music;

	[SerializeField]
	private StagePool[] _stagePools;
    [SerializeField]
    private List<StagePool> _firstGamesLevelsPools;
    [SerializeField]
    private List<StagePool> _firstGamesPostTutoLevelsPools;
    [SerializeField]
	private StagePool[] _bossPools;
    /// <summary>
    /// One fixed pool per early boss, indexed by bossCount - 1 until the list is exhausted.
    /// </summary>
    [SerializeField]
    private List<StagePool> _firstGamesBossPools;

    [SerializeField]
    private int _bossStageInterval = 5;

    [SerializeField]
    private int _bossReward = 5;

    [SerializeField]
    private int _saveMeMinLevels = 4;

    [SerializeField]
    private int _maximumMissableBullets = 3;

	public int maximumMissableBullets{
		get{
			return _maximumMissableBullets;
		}
	}

	/// <summary>
	/// Backing value for currentMissableBullets; write through the property so listeners get
	/// onMissLifeUpdated.
	/// </summary>
	private int _currentMissableBullets;

    public BossSecretStage[] GetSecretBossPools()
    {
        return _superSecretBossPools;
    }

    public StagePool[] GetBossPools()
    {
        return _bossPools;
    }

	/// <summary>
	/// Handle of the running ApplyBossPhases coroutine, kept so SetNextStage can stop it before
	/// building the next stage.
	/// </summary>
	private Coroutine _bossPhaseCoroutine;
	private BossStage _currentBoss;

	[SerializeField]
	private EmoteBoss _emoteBossPrefab;

	/// <summary>
	/// Cleared at the start of each run, but not otherwise read or written here.
	/// </summary>
	private HashSet<int> _pickedStages = new HashSet<int>();
	private HashSet<int> _pickedBossStages = new HashSet<int>();
    private HashSet<Stage> _pickedBossStagesOverriding = new HashSet<Stage>();

    /// <summary>
    /// Found by the "Player" tag in OnInitialize; most gameplay calls assume it is set.
    /// </summary>
    private Gun _player;
	private Track _track;
	private int _miniStageCount;

	private int _stagePoolIndex;
	private int _bossPoolIndex;
	
	private int _currentHitCount;
	private int _currentTargetCount;
	private int _streakCount;

	[SerializeField]
	private float _streakshotInvulnerabilityDuration = 2f;
	/// <summary>
	/// Counts down in StreakshotInvulnerabilityCoroutine; a new hit while active resets it to the
	/// full duration.
	/// </summary>
	private float _streakshotInvulnerabilityTimer = 2f;
	/// <summary>
	/// While true, a miss from a non-single-shot gun does not break the streak.
	/// </summary>
	private bool _streakshotInvulnerability;

	private int _currentGunCapacity;

    /// <summary>
    /// Bullets fired but not yet resolved: +1 per Gun.onInGameFire, -1 per Bullet.onCollision.
    /// ResolveStageEndCoroutine waits for this to reach zero.
    /// </summary>
    private int _expectedHitResults;

	/// <summary>
	/// Static so GetTarget and GetRandomTarget can be called without an instance; it refers to the
	/// same List object as availableTargets, not a copy.
	/// </summary>
	private static List<Target> staticAvailableTargets = new List<Target>();

	// Level settings
	[SerializeField]
	private int _bossRewardScore = 20;

	[SerializeField]
	private int _fieverModeEnterCap = 3; // Number of targets that need to be hit in a row in normal stage for a feverMode

    [SerializeField]
    private int _maxShotstreakScoreReward = 10; // Max score reward for one shot

    [SerializeField]
    private float _probabilityPercentSecretBoss = 5.0f;  

    [SerializeField]
    private float _probabilityPercentFirstDiscoverSecretBoss = 40.0f;

    public List<Target> availableTargets = new List<Target>();
	private StageEndResolution _currentResolutionCheck = StageEndResolution.None;

	public StageEndResolution currentResolutionCheck { get { return _currentResolutionCheck; } }

	public bool hasBeenSavedWithSaveMe { get; private set; }

	public int streakCount{
		get{ return _streakCount; }
	}

	private bool _isBossStage;
	private bool _musicFlag;
	private bool _isSpeedInversed;
	private bool _bossHitFlag;
	private bool _isInFeverMode;
    //  Super secret bosses

    [Header("Super secret bosses")]
    [SerializeField]
    BossSecretStage[] _superSecretBossPools;
    /// <summary>
    /// Secret bosses still eligible this run; rebuilt from _superSecretBossPools on the first stage
    /// and shrunk each time one is picked.
    /// </summary>
    List<BossSecretStage> superSecretBossPoolsAvailable;

	private const string _mission_playedGunsKey = "Mission_PlayedGunsKey";

	public bool isInFeverMode{
		get{ return _isInFeverMode; }
	}

	public static List<Target> GetAvailableTargets(){
		return staticAvailableTargets;
	}

	public int bossRewardScore{
		get{ return _bossRewardScore; }
	}

	public int fieverModeEnterCap{
		get{ return _fieverModeEnterCap; }
	}

    public int maxShotstreakScoreReward{
        get{ return _maxShotstreakScoreReward; }
    }

	/// <summary>
	/// Unity calls this when the asset is loaded or edited in the inspector, keeping the static
	/// target list pointed at this asset's list.
	/// </summary>
	private void OnValidate()
	{
		InitListAvailableTargets();
	}

	/// <summary>
	/// Lazy fallback used by the static lookups when the shared list is null or empty; does nothing
	/// if MainProcess.instance is null.
	/// </summary>
	public static void StaticInitListAvailableTargets()
	{
		MainProcess mainProcess = MainProcess.instance;

		if (mainProcess != null)
		{
			mainProcess.GetMode<SpinnyGunMode>().InitListAvailableTargets();
		}
	}

	public void InitListAvailableTargets()
	{
		staticAvailableTargets = availableTargets;
	}
	/// <summary>
	/// RANDOM_BALL delegates to a random pick by size; any other type returns the first list entry
	/// whose type matches, or logs and returns null when none does.
	/// </summary>
	public static Target GetTarget(Target.TargetType type, Target.TargetSize size)
	{
		if (type == Target.TargetType.RANDOM_BALL)
		{
			return GetRandomTarget(size);
		}
		if (staticAvailableTargets == null || staticAvailableTargets.Count == 0)
			StaticInitListAvailableTargets();

		foreach (Target t in staticAvailableTargets)
		{
			if (t.GetTypeThisTarget() == type)
			{
				return t;
			}
		}
		Debug.LogError("Error " + staticAvailableTargets.Count);
		return null;
	}

	/// <summary>
	/// Builds the candidate list (every target for RANDOM, otherwise only those of the requested
	/// size) and picks one uniformly with Random.Range, whose integer upper bound is exclusive.
	/// </summary>
	public static Target GetRandomTarget(Target.TargetSize sizeRandom)
	{
		if (staticAvailableTargets == null || staticAvailableTargets.Count == 0)
			StaticInitListAvailableTargets();


		if (staticAvailableTargets == null || staticAvailableTargets.Count == 0)
		{
            Debug.LogError("Target problem " + ((staticAvailableTargets== null) ? "null":staticAvailableTargets.Count.ToString()));
			return null;
		}

		Target target = null;
		List<Target> targetsPossible = new List<Target>();


		if (sizeRandom == Target.TargetSize.RANDOM)
		{
			targetsPossible.AddRange(staticAvailableTargets);
		}
		else
		{
			for (int i = 0; i < staticAvailableTargets.Count; i++)
			{
				if (staticAvailableTargets[i].GetSizeThisTarget() == sizeRandom)
				{
					targetsPossible.Add(staticAvailableTargets[i]);
				}
			}
		}

		int random = Random.Range(0,targetsPossible.Count);
		target = targetsPossible[random];

		if(target == null)Debug.LogError("Null target");
		return target;
	}
    public int bossStageInterval{
        get{ return _bossStageInterval; }
    }

    /// <summary>
    /// Setting this always fires onMissLifeUpdated, even when the value is unchanged, so the UI
    /// stays in step with refills and decrements.
    /// </summary>
    int currentMissableBullets{
        get{ return _currentMissableBullets; }
        set{ 
            _currentMissableBullets = value;
            if(onMissLifeUpdated != null)
                onMissLifeUpdated(_currentMissableBullets);
        
        }
    }

    /// <summary>
    /// Stored in PlayerPrefs so the boss last fought is not drawn twice in a row, even across
    /// sessions; "NOTHING" before any boss.
    /// </summary>
    string lastBoss{
        get { return PlayerPrefs.GetString("LAST_BOSS_FOUGHT", "NOTHING"); }
        set { PlayerPrefs.SetString("LAST_BOSS_FOUGHT",value); }
    }
    string lastStage
    {
        get { return PlayerPrefs.GetString("LAST_STAGE_FOUGHT", "NOTHING"); }
        set { PlayerPrefs.SetString("LAST_STAGE_FOUGHT", value); }
    }

    public List<Target> spawnedTargets { get; private set; }

    /// <summary>
    /// Reads StatsManager.currentStage, which OnPlay sets to 1 and which rises by one per boss
    /// beaten, so it is the number of the boss about to be met.
    /// </summary>
    public int bossCount
    {
        get
        {
            return StatsManager.instance.currentStage;
        }
    }

    public bool isPlaying { get; private set; }

    public int bossReward {
        get { return _bossReward; }
    }

    public StagePool[] Editor_GetBossPool()
    {
        return _bossPools;
    }
    public void Editor_SetBossPool(StagePool[] bosses)
    {
        _bossPools = bosses;
    }

	#region DEBUG
	/// <summary>
	/// Only fires the exit event and zeroes the streak; _isInFeverMode is left unchanged.
	/// </summary>
	public void ForceExitFeverMode()
	{
		_streakCount = 0;
		if (onExitFieverMode != null)
			onExitFieverMode(_streakCount);
	}

	/// <summary>
	/// Restarts the spin and replays the enter and streak events for streak values 1..streak with a
	/// null target, without changing _streakCount or _isInFeverMode.
	/// </summary>
	public void ForceEnterFeverMode(int streak)
	{
		_player.StopSpin(false);
		_player.StartSpin();
		for (int i = 1; i <= streak; i++)
		{
			if (onEnterFieverMode != null) onEnterFieverMode(i);
			if (onStreak != null) onStreak(i, null);
		}
	}
	#endregion

	protected override void OnInitialize(){
		// Only fills the static list if nothing has done so yet, so an earlier assignment through
		// InitListAvailableTargets is kept.
		if (staticAvailableTargets == null || staticAvailableTargets.Count == 0)
		{
			Debug.Log("Setting targets");
			staticAvailableTargets = availableTargets;
		}
		Bullet.onCollision += Bullet_onCollision;

		Gun.onInGameFire += Gun_onFire;
		MainProcess.onModeChanged += MainProcess_onModeChanged;

		Target.onHit += Target_onHit;

		_track = GameObject.FindObjectOfType<Track>();
		_player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();

        spawnedTargets = new List<Target>();

		GetPlayedGunsPref();

        // Replaces the serialized reference with a runtime clone, so Clear and Spin act on the
        // copy and not on the assigned asset.
        _fortuneWheel = Instantiate(_fortuneWheel);
    }

    /// <summary>
    /// Each boss hit flips the direction flag and raises a flag that ApplyBossPhases consumes to
    /// reapply the speed at once; two hits restore the original direction.
    /// </summary>
    private void Target_onHit(Target target)
	{
		if (target.isBoss)
		{
			_bossHitFlag = true;
			_isSpeedInversed = !_isSpeedInversed;
		}
	}

	protected override void OnSaveMePrompted()
	{
		// Freezes the game while the save-me prompt is shown; OnSaved and OnGameOver set it back
		// to 1.
		Time.timeScale = 0;
	}

	/// <summary>
	/// A save refills the miss allowance, reloads the gun and re-enables firing so the current
	/// stage can go on.
	/// </summary>
	protected override void OnSaved()
	{
		Time.timeScale = 1;

		currentMissableBullets = _maximumMissableBullets;
		_player.Reload(0);
		_player.canFire(true);
	}

    private void MainProcess_onModeChanged(Mode newMode, Mode previousMode)
    {
        // Clears the gun only on the transition away from this mode; entering it resets the streak
        // invulnerability, whose coroutine may have been cut short.
        if (newMode != this && previousMode == this)
        {
            _player.Clear();
        }
        
        if (newMode == this)
        {
            _streakshotInvulnerability = false;
        }
    }

    private void Gun_onFire(int bulletId)
    {

        _expectedHitResults++;
        if (_player != null && _player.equippedGun != null && _player.equippedGun.useBullets)
        {
            SGAchievements.Increment(SGAchievements.AchievementType.Bullets, 1);
        }
    }

    protected override bool ShouldSaveMe()
	{
		// A multi-pellet gun that ends the stage on an ally gets no save-me offer.
		if (_player.equippedGun.pellets > 1 && _currentResolutionCheck == StageEndResolution.WrongTarget)
			return false;

		int bossBeatenNumber = StatsManager.instance.GetBossBeatenNumber();
		// Virtual level number: levels of the current boss cycle plus (interval - 1) normal levels
		// for each boss already passed. With interval 5, currentStage 2 and currentLevelsTmp 1
		// this is 1 + 4 = 5, which meets the default minimum of 4.
		int virtualCurrentLevelTitleId = StatsManager.instance.currentLevelsTmp + (StatsManager.instance.currentStage - 1) * (bossStageInterval - 1); // bossstage - 1 : because last level of the boss stage is the boss

        // Also requires the base check to pass and the stage to be unfinished.
        return base.ShouldSaveMe() && _currentHitCount < _currentTargetCount && (virtualCurrentLevelTitleId >= _saveMeMinLevels);
	}

	/// <summary>
	/// First resolution starts the coroutine and blocks firing; later, more severe resolutions only
	/// replace the pending value, which the coroutine reads once it runs.
	/// </summary>
	void ResolveStageEnd(StageEndResolution resolution){
		if (resolution <= currentResolutionCheck)
			return;

		_player.canFire(false);
		if (currentResolutionCheck == StageEndResolution.None)
		{
			_currentResolutionCheck = resolution;
			_process.StartCoroutine(ResolveStageEndCoroutine());
		}
		else
			_currentResolutionCheck = resolution;
	}

	IEnumerator ResolveStageEndCoroutine()
	{
		// Waits for all bullets in flight to report so a late hit can still complete the stage, or
		// a late ally hit can still turn it into WrongTarget.
		while (_expectedHitResults > 0)
		{
			yield return null;
		}

		if (currentResolutionCheck != StageEndResolution.StageComplete)
		{
			RequestGameOver();
		}
		else
		{
			
			if (_isBossStage)
			{
                // A beaten boss starts a new cycle of normal levels, which feeds the virtual level
                // numbers used for pool selection and save-me.
                StatsManager.instance.currentLevelsTmp = 0;
                if (_currentBoss != null)
                {
                    BossManager.instance.SetBossAsFought(_currentBoss, true);
                    CheckFortuneWheel();
                    BossManager bossManager = BossManager.instance;
                    // The unlock check uses the beaten-boss count, which the Target hit branch of
                    // Bullet_onCollision already raised when the boss HP reached zero.
                    if (!bossManager.HasUnlockedAllGuns() && bossManager.ComputeCurrentProgression(StatsManager.instance.GetBossBeatenNumber()) >= bossManager.currentBossCountToUnlock)
                        bossManager.UnlockCurrentGun();
                }
                else
                    Debug.LogError("No boss but boss stage ?");

                StatsManager.instance.AddScore(_bossRewardScore);
                SGAchievements.Increment(SGAchievements.AchievementType.ReachScore, _bossRewardScore);
                // Advances bossCount before SetNextStage so the next boss pool index and the pool
                // weights use the new stage.
                StatsManager.instance.currentStage++;
                _process.StartCoroutine(BossRewardEndCoroutine());
			}
            
            _player.StopSpin(false);
            if (onNextstage != null) onNextstage();
			SetNextStage(false);
		}
		// Reset after SetNextStage so the following stage starts with no pending resolution.
		_currentResolutionCheck = StageEndResolution.None;
	}

	// The boss reward ends with the boss view's outro (its XP, the fortune wheel), which the next stage starts
	IEnumerator BossRewardEndCoroutine()
	{
		// Skips a frame so the boss view has time to start closing before its isClosing flag is
		// polled.
		yield return null;
		SGBossView bossView = ViewManager.instance.GetView<SGBossView>();
		while (bossView.isClosing)
			yield return null;
		// Reports whether the score now equals the best score.
		if (onBossRewardEnd != null) onBossRewardEnd(StatsManager.instance.currentScore == StatsManager.instance.bestScore);
	}


	protected override void RequestGameOver()
	{
		// Guards against a second request while the save-me decision is in progress; the flag is
		// set right after.
		if (_isCheckingGameOver)
			return;
		
		_player.canFire(false);
		_isCheckingGameOver = true;

		if (GameOverManager.instance.ShouldSaveMe(ShouldSaveMe) == true)
		{
			hasBeenSavedWithSaveMe = true;
			// Leaves 1.6 seconds before the save-me prompt appears; onBeforeSaveMeTimer announces
			// that delay.
			_process.StartCoroutine(DelayedSaveMeTimer(1.6f));
		}
		else
		{
			hasBeenSavedWithSaveMe = false;
			End();
		}
	}

	IEnumerator DelayedSaveMeTimer(float waitTime)
	{
		if (onBeforeSaveMeTimer != null)
		{
			onBeforeSaveMeTimer(waitTime);
		}

		float t = 0.0f;
		// Counted with scaled deltaTime, which still advances because OnSaveMePrompted, which sets
		// timeScale to 0, runs only after the wait.
		while (t < waitTime)
		{
			t += Time.deltaTime;
			yield return null;
		}

		// The save-me timer is given Save and End as its outcomes; time is frozen only after it
		// starts.
		GameOverManager.instance.StartSaveMeTimer(Save, End);
		OnSaveMePrompted();
	}
	
	IEnumerator StreakshotInvulnerabilityCoroutine()
	{
		// Ends only when the timer runs out; hits in the meantime push the timer back instead of
		// starting another coroutine.
		_streakshotInvulnerabilityTimer = _streakshotInvulnerabilityDuration;
		while (_streakshotInvulnerabilityTimer > 0f)
		{
			_streakshotInvulnerabilityTimer -= Time.deltaTime;
			yield return null;
		}
		_streakshotInvulnerability = false;
	}

	void Bullet_onCollision(Bullet.HitType hitType,HitTargetInfo target){

        // Every collision resolves one pending shot, whatever it hit.
        _expectedHitResults--;

        switch(hitType){
		case Bullet.HitType.Ally:
			if (onExitFieverMode != null) onExitFieverMode(_streakCount);
			_streakCount = 0;
			_isInFeverMode = false;
            // An ally hit ends the stage at once: pending results are dropped so the resolution
            // coroutine does not wait for other bullets.
            _expectedHitResults = 0;
            ResolveStageEnd(StageEndResolution.WrongTarget);
			break;
		case Bullet.HitType.NoTarget:
			// Guns with rpm -1 always lose the streak on a miss; other guns lose it only when no
			// streak invulnerability is running.
			if (_player.equippedGun.rpm == -1)
			{
				if (onExitFieverMode != null) onExitFieverMode(_streakCount);
				_isInFeverMode = false;
				_streakCount = 0;
				ProgressionManager.instance.ResetMissionIfObjectiveNotReached("ReachShotstreak");
			}
			else if (!_streakshotInvulnerability)
			{
				if (onExitFieverMode != null) onExitFieverMode(_streakCount);
				_isInFeverMode = false;
				_streakCount = 0;
				ProgressionManager.instance.ResetMissionIfObjectiveNotReached("ReachShotstreak");
			}

            // Any miss breaks the no-miss mission, even when the streak survives.
            ProgressionManager.instance.ResetMissionIfObjectiveNotReached("FinishStagesInARowWithoutMissingAShot");

            Vibration.Haptic(Haptic.FeedbackMode.VERY_SIMPLE, false);
            // Every miss uses one allowed miss. With the default of 3, the third miss ends the
            // stage unless the gun is out of ammo first, which takes precedence as NoAmmo.
            currentMissableBullets--;
            if (_player.ammo == 0 || currentMissableBullets == 0) {
				if (onExitFieverMode != null) onExitFieverMode(_streakCount);
				_isInFeverMode = false;
				_streakCount = 0;
                ProgressionManager.instance.ResetMissionIfObjectiveNotReached("ReachShotstreak");
                if (_player.ammo == 0)
                {
                    ResolveStageEnd(StageEndResolution.NoAmmo);
                }
                else if (currentMissableBullets == 0)
                    ResolveStageEnd(StageEndResolution.MaxBulletMissed);                    
			}
			break;
		case Bullet.HitType.Target:
			_currentHitCount++;
			_streakCount++;

			// For guns other than rpm -1, each hit opens or extends the short window in which
			// misses keep the streak.
			if (_player.equippedGun.rpm != -1)
			{
                if (!_streakshotInvulnerability)
                {
                    _streakshotInvulnerability = true;
                    MainProcess.instance.StartCoroutine(StreakshotInvulnerabilityCoroutine());
                }
                else
                {
                    _streakshotInvulnerabilityTimer = _streakshotInvulnerabilityDuration;
                }
			}
            ProgressionManager.instance.SetAchievementProgression("ReachShotstreak", _streakCount);
            if (_streakCount == 2)
		    {
            	SGAchievements.Increment(SGAchievements.AchievementType.DoShotstreak, 1);
		    }

			// Fever starts once the streak reaches the cap (3 by default), and the enter event
			// repeats on every later hit.
			if (_streakCount >= _fieverModeEnterCap){
				_isInFeverMode = true;

				if (onEnterFieverMode != null) onEnterFieverMode(_streakCount);
			}

            // Score per hit equals the streak, capped: with the default cap of 10, a streak of 12
            // scores 10.
            int addscore = (_streakCount > _maxShotstreakScoreReward) ? _maxShotstreakScoreReward : _streakCount;

            StatsManager.instance.AddScore(addscore);
            SGAchievements.Increment(SGAchievements.AchievementType.ReachScore, addscore);
            SGAchievements.Increment(SGAchievements.AchievementType.ReachShotstreak, 1);
            // Normal stages grant one coin per hit from the second consecutive hit onwards.
            if (_streakCount > 1 && !_isBossStage) {
				StatsManager.instance.AddCurrency(1,true);
		    	SGAchievements.Increment(SGAchievements.AchievementType.Coins, 1);
		    }

			if(!_isBossStage){
		    	SGAchievements.Increment(SGAchievements.AchievementType.EnemyTargets, 1);
			}
			else if (target.hp == 0)
			{
				StatsManager.instance.AddCurrency(_bossReward, true);
		    	SGAchievements.Increment(SGAchievements.AchievementType.Coins, _bossReward);
		    	SGAchievements.Increment(SGAchievements.AchievementType.Bosses, 1);
				StatsManager.instance.AddBossBeaten();
				
			}

			if(onStreak != null){
				onStreak(_streakCount,target);
			}			

			// On boss stages the target count is the boss HP, so each boss hit counts towards
			// completion.
			if (_currentHitCount == _currentTargetCount){
				ResolveStageEnd(StageEndResolution.StageComplete);
			}else if (_player.ammo == 0){
				if (onExitFieverMode != null) onExitFieverMode(_streakCount);
				_isInFeverMode = false;
				_streakCount = 0;
				ResolveStageEnd(StageEndResolution.NoAmmo);
			}
			break;
		}
	}

	public void Clear(bool isInstantReplay = false){
		_player.Clear();

		// Instant replay resets the gun rotation and goes straight back to gameplay; otherwise it
		// returns to the home mode.
		if(isInstantReplay){
			_player.transform.localRotation = Quaternion.Euler(new Vector3(0,0,90));
			MainProcess.instance.SetMode((int)CoreMode.Gameplay);
		}else{
			MainProcess.instance.SetMode((int)CoreMode.Home);
		}
	}

	protected override void OnPlay() {
		this.isPlaying = true;
        _streakCount = 0;
        
        // Each run starts at boss number 1; ResolveStageEndCoroutine raises this after every boss.
        StatsManager.instance.currentStage = 1;
		if (onPlayInitialization != null) onPlayInitialization();

		_miniStageCount = _stagePoolIndex = _bossPoolIndex = 0;
		_isBossStage = false;

		_pickedStages.Clear();
		_pickedBossStages.Clear();
        _pickedBossStagesOverriding.Clear();

		_currentResolutionCheck = StageEndResolution.None;

		_player.gameObject.SetActive(true);

		// SetNextStage(true) also rebuilds the secret boss list and resets the per-cycle level
		// counter.
		SetNextStage(true);
        InitialMissionProgression();

        AdsManager.instance.ResetTimerInterstitial(true);

        // A wheel earned in a previous run cannot be spun in a new run.
        isFortuneWheelAvailable = false;
    }

    /// <summary>
    /// Call after SetNextStage has chosen the stage; on boss stages this starts the phase loop for
    /// _currentBoss.
    /// </summary>
    public void StartStage() {
        _player.StartSpin();

        if (_isBossStage){
            _bossPhaseCoroutine = _process.StartCoroutine(ApplyBossPhases(_currentBoss));
        }
    }

    void SetNextStage(bool firstStage){
        if(firstStage){
            superSecretBossPoolsAvailable = _superSecretBossPools.ToList();
            StatsManager.instance.currentLevelsTmp = 0;
        }

		// Stops the previous boss's phase loop; it would otherwise keep driving the track speed.
		if(_bossPhaseCoroutine != null)
			_process.StopCoroutine(_bossPhaseCoroutine);
        _isSpeedInversed = false;
        _bossHitFlag = false;
        _currentHitCount = 0;

		for (int i = 0; i < spawnedTargets.Count; i++)
		{
			if(spawnedTargets[i] != null)
            Destroy(spawnedTargets[i].gameObject);    
		}
       
        spawnedTargets.Clear();
        _expectedHitResults = 0;

		_player.Reload(0);

		currentMissableBullets = _maximumMissableBullets;
		// Forces a garbage collection between stages, after the old targets are destroyed.
		GC.Collect();
		_miniStageCount++;
        SGAchievements.Increment(SGAchievements.AchievementType.Stages, 1);
		// The counter is raised first, so with interval 5 the 5th, 10th, 15th stage of a run are
		// boss stages.
		_isBossStage = (_miniStageCount % _bossStageInterval) == 0;
        bool isBossOverride = false;
        bool isOverrideStage = false;
        Stage currentStage = null;
		StagePool[] usableStagePool = null;
        if (_isBossStage){
			//Boss stage
            if (bossCount - 1 < _firstGamesBossPools.Count) { //the fixed boss at the beginning
                // Early bosses are fixed: with bossCount 1 the first entry of _firstGamesBossPools
                // is used.
                usableStagePool = new StagePool[] { _firstGamesBossPools[bossCount - 1] };
            }
            else
            {
                SGSkinData equippedSkin = SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData;
                
                bool isOneStageOk = false;
                List<BossSecretStage> potentialBosses = new List<BossSecretStage>();
                foreach (BossSecretStage bossToMeet in superSecretBossPoolsAvailable) {
                    // First chance: only secret bosses not yet beaten and meetable with the
                    // equipped gun skin.
                    if (!BossManager.instance.GetIfBossHasBeenBeaten(bossToMeet.id) && bossToMeet.IsThisBossMeetable(equippedSkin)) {
                        potentialBosses.Add(bossToMeet);                          
                        isOneStageOk = true;
                    }
                }
                //Is it the first time we discover a boss : We select it
                if (isOneStageOk && _probabilityPercentFirstDiscoverSecretBoss > Random.Range(0.0f, 100.0f))
                {  
                    isOverrideStage = true;
                    int intRand = Random.Range(0, potentialBosses.Count);
                    currentStage = potentialBosses[intRand];
				    // A picked secret boss cannot come back for the rest of the run.
				    superSecretBossPoolsAvailable.Remove(potentialBosses[intRand]);  
                } 
                //Or Is It the second time (random to select a super secret boss)
                if (!isOverrideStage && _probabilityPercentSecretBoss > Random.Range(0.0f, 100.0f))
                {
                    List<BossSecretStage> potentialBossesOverriding = new List<BossSecretStage>();
                    foreach (BossSecretStage bossToMeet in superSecretBossPoolsAvailable)
                    {            
                        if (BossManager.instance.GetIfBossHasBeenBeaten(bossToMeet.id) || bossToMeet.IsThisBossMeetable(equippedSkin))
                        {                                                    
                            potentialBossesOverriding.Add(bossToMeet); 
                        }
                    }
                    if(potentialBossesOverriding.Count > 0)
                    {
                        isOverrideStage = true;
                        int intRand = Random.Range(0, potentialBossesOverriding.Count);
                        currentStage = potentialBossesOverriding[intRand];
				        superSecretBossPoolsAvailable.Remove(potentialBossesOverriding[intRand]); 
                    }
                }

                //We default to standard stage pool if we didnt enter any override
                if (!isOverrideStage)
                {
                    usableStagePool = _bossPools;
                }
            }

		}else{

            int bossBeatenNumber = StatsManager.instance.GetBossBeatenNumber();
            // Tutorial index: levels of this cycle plus (interval - 1) per boss beaten overall.
            // With interval 5, 3 bosses beaten and currentLevelsTmp 2 this gives 14, so a tutorial
            // list of 10 pools is past.
            int virtualCurrentLevelTitleId = StatsManager.instance.currentLevelsTmp + bossBeatenNumber * (bossStageInterval - 1); // bossstage - 1 : because last level of the boss stage is the boss
            bool isInFirstGamesLevelsPools = virtualCurrentLevelTitleId < _firstGamesLevelsPools.Count;

            int virtualCurrentLevelTitleIdPostTuto = -1;
            bool isInFirstGamesPostTutoLevelsPools = false;
            if (!isInFirstGamesLevelsPools)
            {
                // Post-tutorial index counts the bosses of this run instead: currentLevelsTmp 2 at
                // currentStage 1 gives 2.
                virtualCurrentLevelTitleIdPostTuto = StatsManager.instance.currentLevelsTmp + (StatsManager.instance.currentStage - 1) * (bossStageInterval - 1); // bossstage - 1 : because last level of the boss stage is the boss
                isInFirstGamesPostTutoLevelsPools = virtualCurrentLevelTitleIdPostTuto < _firstGamesPostTutoLevelsPools.Count;
            }            
            if (isInFirstGamesLevelsPools) //the tutorial levels
            {
                usableStagePool = new StagePool[] { _firstGamesLevelsPools[virtualCurrentLevelTitleId] };
            }
            else if (isInFirstGamesPostTutoLevelsPools) //the first titles after the tutorial
            {
                usableStagePool = new StagePool[] { _firstGamesPostTutoLevelsPools[virtualCurrentLevelTitleIdPostTuto] };              
            }
            else // the normal levels after the "first level chain"
            {
                usableStagePool = _stagePools;
            }
            // Counts normal levels since the last boss; ResolveStageEndCoroutine resets it after a
            // boss stage is completed.
            StatsManager.instance.currentLevelsTmp++;
        }

		if(!isOverrideStage){
			// Pool weights are indexed by boss number minus one, so deeper runs can favour
			// different pools.
			StagePool stagePool = GetPoolFromProba(usableStagePool,StatsManager.instance.currentStage - 1);
			stagePool.SetStagesAvailable();
			int limiter = 0;

			if(stagePool.GetAvailableStages().Count == 1)
			{
				currentStage = stagePool.GetAvailableStages()[0];
			}
			else
			{
				// Draws until it finds a stage not named the same as the last one; a repeat is
				// removed from the available list so it is not drawn again.
				while (currentStage == null)
				{
					int rand = Random.Range(0, stagePool.GetAvailableStages().Count);

					Stage candidate = stagePool.GetAvailableStages()[rand];
					if (_isBossStage)
					{
						if(candidate.name == lastBoss){
							stagePool.GetAvailableStages().RemoveAt(rand);
						}else{
							currentStage = candidate;
							lastBoss = candidate.name;
						}
					}
					else
					{
						if(candidate.name == lastStage){
							stagePool.GetAvailableStages().RemoveAt(rand);
						}else{
							currentStage = candidate;
							lastStage = candidate.name;
						}
					}

					// After 1000 draws the method logs and returns early, leaving the stage
					// without targets or an onStageChanged event.
					if(limiter == 1000){
						Debug.LogError("Infinite loop "+ lastStage + " " + lastBoss);
						return;
					}
					limiter++;
				}
			}

			stagePool.UseStage(currentStage);

		}

		if (_isBossStage)
        {

            // The cast yields null when the stage is not a BossStage.
            _currentBoss = currentStage as BossStage;
            if (_currentBoss != null)
            {
                _currentBoss.UpdateBossInfo();
            }
        }
		else
			_currentBoss = null;
		
		_track.gameObject.SetActive(true);

        if (currentStage == null)
        {
            Debug.LogError("Error track " + isOverrideStage + " " + _currentBoss);
        }
        else
        {
            _track.SpawnTargets(currentStage, spawnedTargets);
        }

        _currentTargetCount = 0;
		if (_isBossStage)
		{
			// Boss stages need one hit per point of boss HP; normal stages need one hit per
			// non-ally target.
			_currentTargetCount = _currentBoss.bossHp;
		}

        bool isEmotePut = false;
        for(int i = 0; i < spawnedTargets.Count; i++){
			if(!_isBossStage && !spawnedTargets[i].isAlly)
				_currentTargetCount++;

            // Only the first boss target gets the emote prefab; every other target has it cleared.
            if (!isEmotePut && spawnedTargets[i].isBoss)
            {
                spawnedTargets[i]._emotePrefab = _emoteBossPrefab;
                isEmotePut = true;
            }
            else
            {
                spawnedTargets[i]._emotePrefab = null;
            }
		}

		if(onStageChanged != null){
			onStageChanged(_miniStageCount,_isBossStage,_currentTargetCount,isBossOverride,firstStage);
		}

	}

	/// <summary>
	/// Weighted pick of a pool. Each pool's weight is its proba entry at indexProba, clamped to the
	/// last entry; pools with no entries weigh 0. With weights 3 and 1, a roll of 2.5 returns the
	/// first pool and a roll of 3.5 returns the second (3.5 - 3 = 0.5 ≤ 1).
	/// </summary>
	StagePool GetPoolFromProba(StagePool[] pools,int indexProba)
	{
		if (pools.Length == 0)
		{
			Debug.LogError("no pools");
			return default(StagePool);
		}
		else if (pools.Length == 1)
			return pools[0];
		else
		{
			float totalProba = 0;

			//Get the total 
			foreach (StagePool pool in pools)
			{
				if (pool.proba.Count != 0)
				{
					if (indexProba < pool.proba.Count)
						totalProba += pool.proba[indexProba];
					else
						totalProba += pool.proba[pool.proba.Count - 1];
				}
			}
			float roll = Random.Range(0f, totalProba);

			foreach (StagePool pool in pools)
			{
				float value = 0;
				if (pool.proba.Count != 0)
				{
					if (indexProba < pool.proba.Count)
						value = pool.proba[indexProba];
					else
						value = pool.proba[pool.proba.Count - 1];
				}

				if (roll <= value)
					return pool;
				else
					roll -= value;
            }
            


            Debug.LogError("Proba bug " + roll + " / " + totalProba + " " + pools.Length);
			return default(StagePool);
		}
	}

	IEnumerator ApplyBossPhases(BossStage bossStage)
	{
		if (bossStage.phases == null || bossStage.phases.Length == 0)
		{
			// Writes a default 1–2 second phase at the stage's own speed back onto the stage, so
			// later fights reuse it.
			bossStage.phases = new BossPhase[] { new BossPhase() { minDuration = 1f, maxDuration = 2f, speed = bossStage.speed } };
		}

		int index = 0;

		// Runs until SetNextStage stops it; _isBossStage stays true for the whole boss stage.
		while (_isBossStage)
		{
			BossPhase phase = bossStage.phases[index];

			// With inverseOnHit, each boss hit flips the direction of the current speed.
			float speed = _isSpeedInversed && bossStage.inverseOnHit ? -phase.speed : phase.speed;

			_track.ApplySpeedToTargets(speed);

			if (phase.shouldTurnAround)
			{
				_track.BeginTurnAroundPhase(phase);
			}
			else
			{
				_track.ClearTurnAroundPhase();
			}

			if (phase.tp)
			{
				_track.BeginTpPhaseToTargets(phase);

				float duration = phase.tpDatas.tpInTime + phase.tpDatas.tpDuration + phase.tpDatas.tpOutTime;

				float t = duration;
				// Teleport phases last exactly in + hold + out time, and hits during them are not
				// reapplied until the next phase.
				while (t >= 0f)
				{
					yield return null;
					t -= Time.deltaTime;
				}
			}
			else
			{
				_track.ClearTpPhaseToTargets();
				float duration = phase.GetDuration();

				float t = duration;

				while (t >= 0f)
				{
					// A hit reapplies the phase speed with the new direction right away.
					if (_bossHitFlag)
					{
						_bossHitFlag = false;
						speed = _isSpeedInversed && bossStage.inverseOnHit ? -phase.speed : phase.speed;
						_track.ApplySpeedToTargets(speed);
					}
					else if (t <= SPEED_RAMPING_DURATION)
					{
						float nextPhaseSpeed = (index + 1) >= bossStage.phases.Length ? bossStage.phases[0].speed : bossStage.phases[index + 1].speed;

						if (_isSpeedInversed && bossStage.inverseOnHit)
						{
							nextPhaseSpeed *= -1;
						}

						// Over the last 0.5 s the speed blends from the current speed (t = 0.5) to
						// the next phase's speed (t = 0). With 2 and 4, t = 0.25 gives 3. After
						// the last phase the first one follows.
						float speedLerped = Mathf.Lerp(nextPhaseSpeed, speed, t / SPEED_RAMPING_DURATION);
						_track.ApplySpeedToTargets(speedLerped);
					}

					yield return null;
					t -= Time.deltaTime;
				}
			}

			index++;

			if (index >= bossStage.phases.Length)
			{
				index = 0;
			}
		}
	}

    protected override void OnGameOver(bool isNewBestScore) {
        // Undoes the pause left by a save-me prompt that ended in game over.
        Time.timeScale = 1;

        _player.StopSpin(true);

        for (int i = 0; i < spawnedTargets.Count; i++){
            if (spawnedTargets[i] != null){
                Destroy(spawnedTargets[i].gameObject);
            }
        }
        spawnedTargets.Clear();
        SetPlayedGunsPref();
        ProgressionManager.instance.GameEnded();
		isPlaying = false;
        // Firing is re-enabled after the run has ended.
        _player.canFire(true);
		
    }

    /// <summary>
    /// These read _currentBoss, which SetNextStage sets to null on normal stages; call them only
    /// during a boss stage.
    /// </summary>
    public int GetCurrentBossLife() {
        return _currentBoss.bossHp;
    }

    public LocalizationKey GetCurrentBossNameKey() {        
        return _currentBoss.bossNameKey;
    }
    
    public string GetCurrentBossId() {
        return _currentBoss.id;
    }

    public Sprite GetCurrentBossSprite() {
        return _currentBoss.bossSprite;
    }

    protected override void OnPause() {
        base.OnPause();
    }
    protected override void OnContinue() {
        base.OnContinue();
    }


    public IList<FortuneWheelReward> GetCurrentFortuneWheelRewards()
    {
        return _fortuneWheel.GetAvailableRewards();
    }

    public FortuneWheelReward SpinFortuneWheel()
    {
        // Spinning consumes the wheel until CheckFortuneWheel grants it again.
        isFortuneWheelAvailable = false;
        return _fortuneWheel.Spin();
    }

    public bool isFortuneWheelAvailable
    {
        get;
        private set;
    }
    /// <summary>
    /// Called once per boss beaten. A stored count that has reached the threshold first wraps by
    /// modulo, then one is added. With a threshold of 4, stored 3 becomes 4 and grants the wheel;
    /// the next boss turns stored 4 into 0 and then 1.
    /// </summary>
    private void CheckFortuneWheel()
    {
        int bossCount = PlayerPrefs.GetInt(MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY, 0);

        if (bossCount >= _numberBossToGetFortuneWheel)
        {
            bossCount = bossCount % _numberBossToGetFortuneWheel;
        }

        bossCount++;

        if (bossCount >= _numberBossToGetFortuneWheel)
        {
            isFortuneWheelAvailable = true;
            _fortuneWheel.Clear();
        }

        PlayerPrefs.SetInt(MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY, bossCount);
    }

    /// <summary>
    /// Returns the raw stored count, which sits between 1 and the threshold once any boss has been
    /// beaten, and 0 before that.
    /// </summary>
    public int GetNumberBossKilledFortuneWheel()
    {
        return PlayerPrefs.GetInt(MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY, 0);
    }
    
    /// <summary>
    /// The Conditional attributes remove calls to these methods from builds that define neither
    /// UNITY_EDITOR nor DEVELOPMENT_BUILD.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public void Debug_SetFortuneWheelNextBoss()
    {
        // The next CheckFortuneWheel call then reaches the threshold and grants the wheel.
        PlayerPrefs.SetInt(MULTIPLIABLE_WHEEL_BOSS_COUNT_KEY, _numberBossToGetFortuneWheel - 1);
    }
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public void Debug_BossEveryStage()
    {
        // With an interval of 2, every second stage is a boss stage.
        _bossStageInterval = 2;
    }
    [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    public void Debug_OnlySecretBosses()
    {
        // Sets only the second-chance roll to 100%; fixed early bosses and the first-discovery
        // roll are still used first.
        _probabilityPercentSecretBoss = 100;
    }


    private void InitialMissionProgression()
    {
        ProgressionManager.instance.GameStarted();
		SGAchievements.Increment(SGAchievements.AchievementType.Games, 1);
        ProgressionManager.instance.ResetMissionIfObjectiveNotReached("FinishStagesInARowWithoutMissingAShot");
        ProgressionManager.instance.ResetMissionIfObjectiveNotReached("ReachShotstreak");


        // Tracks each distinct gun played while the daily mission is active, counting one
        // achievement step per new gun; otherwise the list is emptied.
        if (ProgressionManager.instance.IsDailyMission("PlayWithDifferentGuns"))
        {
            string currentGunId = (SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData).id;

            if (_mission_playedWithGuns.IndexOf(currentGunId) < 0)
            {
                _mission_playedWithGuns.Add(currentGunId);
                SGAchievements.Increment(SGAchievements.AchievementType.DifferentGuns, 1);
            }
        }
        else
        {
            _mission_playedWithGuns.Clear();
        }
    }

    private List<string> _mission_playedWithGuns = new List<string>();

    private void SetPlayedGunsPref()
    {
        // Stored as one "|"-separated string, read back by GetPlayedGunsPref.
        string result = String.Join("|", _mission_playedWithGuns.ToArray());

        PlayerPrefs.SetString(_mission_playedGunsKey, result);
    }

    private void GetPlayedGunsPref()
    {
        // Loaded only while the daily mission is active; an empty stored value splits into a list
        // holding one empty string.
        if (ProgressionManager.instance.IsDailyMission("PlayWithDifferentGuns"))
        {
            string result = PlayerPrefs.GetString(_mission_playedGunsKey, string.Empty);
            string[] splits = result.Split('|');
            _mission_playedWithGuns = new List<string>(splits);
        }
    }
}

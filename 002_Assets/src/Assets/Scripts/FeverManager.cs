/*
 * Counts streak hits reported by the game mode and broadcasts the running count, resetting it when
 * the mode leaves fever mode. Each hit stamps Time.time, and GetTimeSinceLastStreakIncreased turns
 * that stamp into a fraction of timeStreak that the effects use to fade. Pause comes from two
 * sources, the mode's pause/continue events and a stage-change flag, and IsPaused reports either
 * one.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class FeverManager: SingletonMB<FeverManager>
{

	public static float timeStreak = 5f;
	private int currentStreakIndex = 0;

	public static System.Action<int> onStreakIncreased;
	public static System.Action onStreakEnded;

	private float lastTimeStreak = -1;

	/// <summary>
	/// Static, so this stage-change pause flag is shared and outlives any one instance.
	/// </summary>
	private static bool _isPausedChangedStage;

	private bool _isPaused;

	public bool IsPaused()
	{
		return _isPausedChangedStage || _isPaused;
	}
	public int GetCurrentStreakCount()
	{
		return currentStreakIndex;
	}

	protected override void OnAwake()
	{
		base.OnAwake();
		SpinnyGunMode.onStreak += SpinnyGunMode_onStreak;
		SpinnyGunMode.onExitFieverMode += OnExitFieverMode;

		SpinnyGunMode.onPause += OnPause;
		SpinnyGunMode.onContinue += OnContinue;

	}

	private void OnExitFieverMode(int streakCount)
	{
		EndStreak();
	}

	void EndStreak()
	{
		lastTimeStreak = -1;
		currentStreakIndex = 0;
		if (onStreakEnded != null)
		{
			onStreakEnded();
		}
	}


	

	private void SpinnyGunMode_onStreak(int streakCount, HitTargetInfo target)
	{
		currentStreakIndex += 1;
		 
		lastTimeStreak = Time.time;

		if (onStreakIncreased != null)
		{
			onStreakIncreased(currentStreakIndex);
		}
	}




	// Update is called once per frame
	void Update () {

		// While paused for a stage change, the stamp advances with frame time, so the elapsed
		// fraction stays frozen.
		if(_isPausedChangedStage)
		{
			lastTimeStreak += Time.deltaTime;
		}
	}

	
	/// <summary>
	/// For example, with timeStreak 5 and the last hit 2.5 s ago, this returns 0.5. After EndStreak
	/// the stamp is -1, so the result is (Time.time+1)/5.
	/// </summary>
	public float GetTimeSinceLastStreakIncreased()
	{
		return (Time.time - lastTimeStreak) / timeStreak;
	}

	void OnPause() {
		_isPaused = true;
	}

	void OnContinue() {
		_isPaused = false;
	}

	public void SetPauseFeverAnimationChangeStage(bool pause)
	{
		_isPausedChangedStage = pause;
	}
}

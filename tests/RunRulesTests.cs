/*
 * Drives a started run through private members, using reflection, to check the game's rules: each
 * hit's score against the streak cap, when a save-me is offered, which stage-end resolution wins,
 * how a barrier releases coroutines, and how queued popups follow one another. Call invokes a
 * non-public instance method by name. BulletHits raises the private static onCollision delegate of
 * Bullet with a zero-hp hit. The score, save-me and stage-end tests first click Play and wait
 * three seconds, so a run is under way before they touch Play.mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

public class RunRulesTests
{
	/// <summary>
	/// Searches only non-public instance methods, which is how it reaches the mode's private rules.
	/// The result comes back as object, so callers cast it to bool.
	/// </summary>
	static object Call(object target, string method, params object[] arguments)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, arguments);
	}

	// Raises Bullet.onCollision as a bullet does.
	static void BulletHits(Bullet.HitType hitType)
	{
		((Delegate)typeof(Bullet).GetField("onCollision", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).DynamicInvoke(hitType, new HitTargetInfo { hp = 0, position = Vector3.up, up = Vector3.up });
	}

	[Fact]
	public void AShotScoresItsStreakUpToTheCap()
	{
		Play.Start();
		Play.Do("click Play", "wait 3");
		// enough targets for the stage to go on
		typeof(SpinnyGunMode).GetField("_currentTargetCount", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Play.mode, 100);
		int score = 0;
		// Each hit lengthens the streak by one and should add the streak, capped at
		// maxShotstreakScoreReward. With a cap of 5, hits one to six add 1, 2, 3, 4, 5 and 5, for
		// a score of 20.
		for (int streak = 1; streak <= 12; streak++)
		{
			BulletHits(Bullet.HitType.Target);
			score += Math.Min(streak, Play.mode.maxShotstreakScoreReward);
			// Checked after every hit, so the running total must match at each streak length, not
			// only at the end.
			Assert.Equal(score, StatsManager.instance.currentScore);
		}
	}

	[Fact]
	public void TheSaveMeNeedsTheMinimumLevelAMissingTargetAndNoSaveYet()
	{
		Play.Start();
		Play.Do("click Play", "wait 3");
		// Right after the run starts, the minimum level is not reached, so no save-me is offered.
		Assert.False((bool)Call(Play.mode, "ShouldSaveMe"));

		// Raising currentLevelsTmp to 2, with the target still standing, is enough for the offer.
		StatsManager.instance.currentLevelsTmp = 2;
		Assert.True((bool)Call(Play.mode, "ShouldSaveMe"));

		// Once the run has been saved, the same run offers no second save-me.
		Call(Play.mode, "Save");
		Assert.False((bool)Call(Play.mode, "ShouldSaveMe"));
	}

	[Fact]
	public void AStageEndKeepsTheWeightiestResolution()
	{
		Play.Start();
		Play.Do("click Play", "wait 3");
		// With a bullet in flight, the resolution waits for it.
		Assert.True(Play.TapToMiss());
		// In this order the three calls show that a pending StageComplete is kept when a lighter
		// NoAmmo arrives after it.
		Call(Play.mode, "ResolveStageEnd", SpinnyGunMode.StageEndResolution.NoAmmo);
		Call(Play.mode, "ResolveStageEnd", SpinnyGunMode.StageEndResolution.StageComplete);
		Call(Play.mode, "ResolveStageEnd", SpinnyGunMode.StageEndResolution.NoAmmo);
		Assert.Equal(SpinnyGunMode.StageEndResolution.StageComplete, Play.mode.currentResolutionCheck);
		// WrongTarget replaces StageComplete, so it weighs more.
		Call(Play.mode, "ResolveStageEnd", SpinnyGunMode.StageEndResolution.WrongTarget);
		Assert.Equal(SpinnyGunMode.StageEndResolution.WrongTarget, Play.mode.currentResolutionCheck);
		// After the bullet in flight and the wait, the kept resolution is applied and reset to
		// None; WrongTarget leads to the game over view.
		Play.Do("wait 3");
		Assert.Equal(SpinnyGunMode.StageEndResolution.None, Play.mode.currentResolutionCheck);
		Assert.Contains("SGGameOverView", Play.Screen);
	}

	[Fact]
	public void TheBarrierLetsItsParticipantsGoTogetherRoundAfterRound()
	{
		// Gives a fresh loop, whose time the Run calls below advance.
		EngineLoop.Reset();
		// Any MonoBehaviour can host StartCoroutine; a BulletCollider on a new object serves as
		// the runner.
		MonoBehaviour runner = new GameObject("Runner").AddComponent<BulletCollider>();
		// Sized for two participants: each one that yields the barrier waits there until both have
		// arrived.
		SynchronizationBarrier barrier = new SynchronizationBarrier(2);
		List<string> passed = new List<string>();
		// Each round waits its own delay, yields the barrier, records its name and round once
		// released, then waits until all have left and the barrier is reset for the next round.
		IEnumerator Participant(string name, float delay)
		{
			for (int round = 1; round <= 2; round++)
			{
				yield return new WaitForSeconds(delay);
				yield return barrier;
				passed.Add(name + round);
				yield return barrier.WaitForAllToLeaveAndReset();
			}
		}
		runner.StartCoroutine(Participant("fast", 0.1f));
		runner.StartCoroutine(Participant("slow", 0.5f));
		// Fast reaches the barrier at 0.1 s and waits; slow arrives at 0.5 s. So at 0.3 s nothing
		// has passed, and at 0.6 s both round-one names are in. Round two starts after about 0.5
		// s, so slow arrives near 1.0 s: two entries at 0.9 s, four at 1.2 s.
		EngineLoop.Run(0.3f);
		Assert.Empty(passed);
		EngineLoop.Run(0.3f);
		// The order within one release is not asserted, so the names are sorted first.
		Assert.Equal(new[] { "fast1", "slow1" }, passed.OrderBy(p => p));
		EngineLoop.Run(0.3f);
		Assert.Equal(2, passed.Count);
		EngineLoop.Run(0.3f);
		Assert.Equal(new[] { "fast2", "slow2" }, passed.Skip(2).OrderBy(p => p));
	}

	[Fact]
	public void AQueuedPopupShowsWhenTheOneShowingCloses()
	{
		Play.Start();
		// Queued popups show one at a time in queue order: ExitPopup first, then SimplePopup once
		// ExitPopup closes.
		PopupView.QueuePopup(PopupView.GetPopup<ExitPopup>());
		PopupView.QueuePopup(PopupView.GetPopup<SimplePopup>());
		Play.Do("wait 0.1");
		Assert.Contains("popups: ExitPopup", Play.Screen);
		// ExitPopup's Additional button closes it, and the queue then shows the next popup.
		Play.Do("click Additional");
		Assert.Contains("popups: SimplePopup", Play.Screen);
		// with no texts given, its main button shows, with the default label
		Assert.Matches(@"buttons:.*\bMain\b", Play.Screen);
		Assert.Contains("mainBtnText: OK", Play.Screen);
		// Back closes the SimplePopup as well.
		Play.Do("back");
		Assert.DoesNotContain("SimplePopup", Play.Screen);
	}
}

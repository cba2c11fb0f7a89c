// Test helpers: a fresh Player scene, and a player's eye that taps when a bullet fired now would meet a target.
using System;
using System.IO;
using System.Linq;
using SpinnyGun;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

static class Play
{
	// A fresh start; the targets' places follow a fixed seed, so that a run plays the same each time.
	public static void Start()
	{
		Host.Start(Path.GetTempFileName());
		// Seeded after Host.Start, so the targets placed from here on draw from seed 7.
		UnityEngine.Random.InitState(7);
	}

	public static void Do(params string[] lines)
	{
		foreach (string line in lines)
		{
			Host.Do(line);
		}
	}

	public static string Screen
	{
		get { return Host.Show(); }
	}

	public static SpinnyGunMode mode
	{
		get { return MainProcess.instance.GetMode<SpinnyGunMode>(); }
	}

	public static Gun gun
	{
		get { return GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>(); }
	}

	// Taps until the run ends, then lets the game over view finish showing.
	public static void TapUntilGameOver()
	{
		SGGameOverView view = Object.FindObjectOfType<SGGameOverView>(true);
		// At most 60 taps 0.2 seconds apart, so 12 seconds of play before the assert fails.
		for (int i = 0; i < 60 && !view.isOpen; i++)
		{
			Do("tap", "wait 0.2");
		}
		Assert.True(view.isOpen);
		Do("wait 6");
	}

	// Waits frame by frame until a target (an ally too when allies is true, else a foe) will be under the gun when a
	// bullet fired now gets to the ring, then taps. False if none comes in time.
	public static bool TapAtTarget(bool allies = false, float seconds = 6f)
	{
		// A hit allows at least 2 degrees, or 0.6 of the relative step for fast targets: a
		// 5-degree step allows 3.
		return TapWhen((error, step) => error < Mathf.Max(2f, step * 0.6f), allies, seconds);
	}

	// Taps when no target at all will be near the bullet.
	public static bool TapToMiss(float seconds = 6f)
	{
		// A miss needs every target more than 40 degrees off.
		return TapWhen((error, step) => error > 40f, null, seconds);
	}

	// Taps once every target (of the kind asked, or all) gives the aim error the test asks for: the smallest error
	// for a hit, all of them for a miss.
	// (the error is in degrees, the step how far the target moves against the aim in a frame)
	static bool TapWhen(Func<float, float, bool> wanted, bool? allies, float seconds)
	{
		float[] last = null;
		float lastAim = 0;
		for (float t = 0; t < seconds; t += EngineLoop.FrameDuration)
		{
			Target[] targets = Object.FindObjectsOfType<Target>().Where(x => x.transform.parent == Track.track.transform && (allies == null || x.isAlly == allies) && x.hp > 0 && !x._isDestroyed).ToArray();
			float[] angles = targets.Select(x => Angle(x.transform.position)).ToArray();
			// The steps pair this frame's angles with last frame's by index, so both frames need
			// the same count of targets.
			if (last != null && last.Length == angles.Length && angles.Length > 0 && gun.isSpinning)
			{
				float aim = Angle(gun.equippedGun.muzzle.right);
				// the gun turns in the physics steps of the frame that fires
				int steps = (int)((Time.time + EngineLoop.FrameDuration * Time.timeScale - Time.fixedTime) / Time.fixedDeltaTime + 1e-4f);
				// The angular velocity in degrees per second, times the physics time, gives the
				// aim at the moment of firing.
				float fireAim = aim + gun.GetComponent<Rigidbody2D>().angularVelocity * steps * Time.fixedDeltaTime;
				// Flight time is the distance from the muzzle to the ring divided by the bullet
				// speed.
				float travel = (Track.radiusCircle - gun.equippedGun.muzzle.position.magnitude) / gun.equippedGun.bulletForce;
				float aimStep = Mathf.DeltaAngle(lastAim, aim);
				bool[] fits = angles.Select((angle, i) =>
				{
					float step = Mathf.DeltaAngle(last[i], angle);
					// Each target is moved on at its per-frame speed through the next frame plus
					// the flight time.
					float error = Mathf.Abs(Mathf.DeltaAngle(angle + step / EngineLoop.FrameDuration * (travel + EngineLoop.FrameDuration), fireAim));
					return wanted(error, Mathf.Abs(step - aimStep));
				}).ToArray();
				// A miss needs all targets clear. A hit needs any one of them.
				if (allies == null ? fits.All(f => f) : fits.Any(f => f))
				{
					Host.Do("tap");
					return true;
				}
			}
			last = angles;
			// Taken after the check, so that the next frame's aim step is measured from this
			// frame.
			lastAim = Angle(gun.equippedGun.muzzle.right);
			EngineLoop.Step();
		}
		return false;
	}

	static float Angle(Vector3 direction)
	{
		return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
	}
}

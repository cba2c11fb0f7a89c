/*
 * Keeps an inspector-set list of level badges and returns the highest badge whose unlock level the
 * given level has reached.
 */
using System;
using UnityEngine;

public class LevelBadgeManager : TORDATRA.TelbetorStarterKit.SingletonMB<LevelBadgeManager>
{
	[Serializable]
	public struct LevelBadge
	{
		public int levelToUnlock;
		public Sprite badge;
		public Color color;
	}
	
	[SerializeField] private LevelBadge[] _levelBadges;

	public LevelBadge GetBadgeFromLevel(int level)
	{
		// Scans from the end, which assumes entries sorted by ascending levelToUnlock; with
		// unlocks 0, 5, 10, level 7 returns the 5 entry.
		for (int i = _levelBadges.Length - 1 ; i >= 0 ; i--)
		{
			if (level >= _levelBadges[i].levelToUnlock)
			{
				return _levelBadges[i];
			}
		}
		
		return new LevelBadge();
	}

	public LevelBadge[] GetLevelBadges()
	{
		return _levelBadges;
	}
}

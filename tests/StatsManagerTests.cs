/*
 * Checks a new StatsManager's starting currency, and that its best score, saved in PlayerPrefs,
 * does not drop after the current score is reset.
 */
using System.IO;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StatsManagerTests
{
	[Fact]
	public void AddScoreKeepsTheBestScoreInPlayerPrefsAndCurrencyStartsAt380()
	{
		EngineLoop.Reset();
		// A fresh temp file keeps prefs saved by earlier runs out of this test.
		PlayerPrefs.filePath = Path.GetTempFileName();
		var stats = new GameObject("StatsManager").AddComponent<StatsManager>();
		Assert.Equal(380, stats.currency);

		stats.AddScore(5);
		// With no argument this adds one, so 5 plus 1 makes 6.
		stats.AddScore();
		Assert.Equal(6, stats.currentScore);
		Assert.Equal(6, PlayerPrefs.GetInt("bestScore"));

		stats.ResetCurrentScore();
		stats.AddScore(2);
		Assert.Equal(6, stats.bestScore);
		Assert.Equal(6, PlayerPrefs.GetInt("bestScore"));
	}
}

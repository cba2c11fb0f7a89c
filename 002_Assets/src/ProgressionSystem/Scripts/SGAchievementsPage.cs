using System;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

public class SGAchievementsPage : AchievementsPage
{
    public static event Action<ProgressionReward> onClaim;

    protected override void OnClaim()
    {
        ProgressionReward reward = ProgressionManager.instance.ClaimAllAchievements();
        OnFocused();

        if (onClaim != null)
        {
            onClaim(reward);
        }
    }

    public Vector3 GetCoinOriginalPosition()
    {
        return _claimButton.transform.position;
    }
}

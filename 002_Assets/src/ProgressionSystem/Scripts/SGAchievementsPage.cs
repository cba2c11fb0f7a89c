using System;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

public class SGAchievementsPage : AchievementsPage
{
    public static event Action<ProgressionReward> onClaim;

    protected override void OnClaim()
    {
        // The coins and XP fly from the claim button while the page shows: the XP may show the inventory page.
        ProgressionManager.instance.ClaimAllAchievements(reward =>
        {
            if (onClaim != null)
            {
                onClaim(reward);
            }
        });

        if (gameObject.activeInHierarchy)
        {
            OnFocused();
        }
    }

    public Vector3 GetCoinOriginalPosition()
    {
        return _claimButton.transform.position;
    }
}

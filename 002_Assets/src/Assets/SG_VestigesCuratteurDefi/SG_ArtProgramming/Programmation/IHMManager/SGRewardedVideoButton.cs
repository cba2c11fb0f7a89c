/*
 * Asks the ads manager to show a currency rewarded video. Only when the callback reports success
 * does it play a coin animation between two configured spots, using the manager's reward amount as
 * the count.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGRewardedVideoButton : RewardedVideoButton
{

    [SerializeField]
    private RectTransform prefabToSpawn = null;

    [SerializeField]
    private AnimationSpotsEnum initialPosition = AnimationSpotsEnum.None;

    [SerializeField]
    private AnimationSpotsEnum destination = AnimationSpotsEnum.None;

    protected override void Callback()
    {
        AdsManager.instance.ShowCurrencyRewardedVideo(RewardedVideoCallback);
    }

    private void RewardedVideoCallback(bool result)
    {
        if (result)
        {
            var animationParameters = new UIAnimationsManager.AnimationParameters(AdsManager.instance.rewardedVideoCurrency, initialPosition, destination, prefabToSpawn);

            UIAnimationsManager.instance.SpawnAndMove(animationParameters, false);
        }
    }
}

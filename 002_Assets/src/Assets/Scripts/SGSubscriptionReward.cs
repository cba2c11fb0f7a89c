/*
 * Asset that grants a fixed currency amount and, when a sound name is set, plays that sound
 * effect. The same amount is read by the premium and gift popups for their displayed texts.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

[CreateAssetMenu(fileName = "SubscriptionReward", menuName = "Subscription Reward/Currency", order = 1)]
public class SGSubscriptionReward : SubscriptionReward
{
    [SerializeField]
    private int _amount;

    [SerializeField]
    private string _sound;

    public int amount { get { return _amount; } }
    public override void GiveReward()
    {
        StatsManager.instance.AddCurrency(_amount, false);
        if (!string.IsNullOrEmpty(_sound))
        {
            SoundManager.instance.PlaySfx(_sound);
        }
    }
}

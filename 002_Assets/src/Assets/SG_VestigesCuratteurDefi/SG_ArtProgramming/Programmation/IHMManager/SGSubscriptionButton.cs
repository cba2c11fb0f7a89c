/*
 * Subclass whose result callback passes straight through to the SubscriptionButton base handling.
 */
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// Subscription button
/// </summary>
public class SGSubscriptionButton : SubscriptionButton
{
    protected override void SuccessfullSubscriptionCallback(bool result)
    {
        base.SuccessfullSubscriptionCallback(result);
    }
}

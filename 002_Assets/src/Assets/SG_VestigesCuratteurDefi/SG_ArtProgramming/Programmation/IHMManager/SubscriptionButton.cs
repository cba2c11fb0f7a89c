/*
 * Awake hooks the click to buying the shop item named by subscriptionShopItemId. The virtual
 * result callback lets subclasses react to the purchase result.
 */
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// Subscription button
/// </summary>
public class SubscriptionButton : ButtonController
{
    public string subscriptionShopItemId;

    protected PageView _pageView;

    protected override void Awake()
    {
        base.Awake();

        _button.onClick.AddListener(SubscriptionButtonCallback);

        // Nearest PageView on this object or its parents; null if there is none.
        _pageView = GetComponentInParent<PageView>();
    }

    private void SubscriptionButtonCallback()
    {
        var item = ShopManager.instance.GetItem(subscriptionShopItemId);

        item.Buy(SuccessfullSubscriptionCallback, true);
    }

    protected virtual void SuccessfullSubscriptionCallback(bool result)
    {
        if(!result)
        {
            return;
        }
    }
}

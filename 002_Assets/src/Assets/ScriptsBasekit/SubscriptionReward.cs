/*
 * Abstract asset base whose subclasses define what granting the reward does.
 */
using UnityEngine;

public abstract class SubscriptionReward : ScriptableObject
{

    public abstract void GiveReward();
}

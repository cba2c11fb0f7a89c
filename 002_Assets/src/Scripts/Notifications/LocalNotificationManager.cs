/*
 * Schedules local reminder notifications when the app is paused and cancels them all when it
 * resumes. The mission reminder is always scheduled. Daily-gift and fortune-wheel reminders are
 * scheduled only after other code has registered their sources through the static setters. Those
 * sources are static, so one registration is shared by every instance of this component and lasts
 * until it is overwritten. Each delay comes from the matching source's time until its next reward,
 * and each text comes from inspector-set localization keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class LocalNotificationManager : MonoBehaviour
{	
	/// <summary>
	/// Null until SetDataDailyGift is called; while it is null, no gift reminder is sent.
	/// </summary>
	private static DailyGift _dailyGift = null;
	private static UnlimitedFortuneWheelContainer _fortuneWheelContainer;
	
	[SerializeField] LocalizationKey _missionTitle;
	[SerializeField] LocalizationKey _missionDescription;
	
	[SerializeField] LocalizationKey _dailyGiftTitle;
	[SerializeField] LocalizationKey _dailyGiftDescription;
	
	[SerializeField] LocalizationKey _shrinkingWheelTitle;
	[SerializeField] LocalizationKey _shrinkingWheelDescription;

    public static void SetDataShrinkingWheel(UnlimitedFortuneWheelContainer data)
    {
        _fortuneWheelContainer = data;
    }
    
    public static void SetDataDailyGift(DailyGift data)
    {
        _dailyGift = data;
    }
	
	private void SendNotifications()
	{
		// Collects the ids scheduled in this pass; the list grows with each Send and is also
		// handed to each Send call.
		List<int> _notificationIds = new List<int>();
		
		// Cancelling first stops repeated pauses from stacking duplicate reminders.
		CancelNotifications();

		int _missionsToClaimNumber = ProgressionManager.instance.GetNotClaimedMissionsNumber();
		TimeSpan _timeBeforeNewMissions = ProgressionManager.instance.GetTimeBeforeNextDailyMission();

		// The mission reminder fires when the next daily missions become available.
		_notificationIds.Add(
			NotificationManager.Send(
				_timeBeforeNewMissions,
				LocalizationManager.instance.HardGetLocalizedString(_missionTitle),
				LocalizationManager.instance.HardGetLocalizedString(_missionDescription),
				new Color32(10, 120, 200, 255),
				true,
				_notificationIds
			)
		);
        // Skipped when no DailyGift has registered itself.
        if (_dailyGift != null)
        {

            TimeSpan _timeBeforeNewGift = _dailyGift.GetTimeSpanUntilNextReward();
            _notificationIds.Add(
                NotificationManager.Send(
                    _timeBeforeNewGift,
                    LocalizationManager.instance.HardGetLocalizedString(_dailyGiftTitle),
                    LocalizationManager.instance.HardGetLocalizedString(_dailyGiftDescription),
                    new Color32(10, 120, 200, 255),
                    true,
                    _notificationIds
                )
            );
        }

        // Skipped when no UnlimitedFortuneWheelButton has registered a wheel container.
        if (_fortuneWheelContainer != null)
        {
            TimeSpan _timeBeforeWheelAvailable = _fortuneWheelContainer.GetRemainingTimeUntilNextFreeSpin();
            _notificationIds.Add(
                NotificationManager.Send(
                    _timeBeforeWheelAvailable,
                    LocalizationManager.instance.HardGetLocalizedString(_shrinkingWheelTitle),
                    LocalizationManager.instance.HardGetLocalizedString(_shrinkingWheelDescription),
                    new Color32(10, 120, 200, 255),
                    true,
                    _notificationIds
                )
            );
        }
    }
	
	private void CancelNotifications()
	{
		NotificationManager.CancelAllNotifications();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// A true pauseStatus means the app is moving to the background.
		if(pauseStatus)//going pause mode
		{
			SendNotifications();
		}
		else //Resuming
		{
			// On resume, every pending reminder is removed, including ones this pass did not
			// schedule.
			CancelNotifications();
		}
	}
}

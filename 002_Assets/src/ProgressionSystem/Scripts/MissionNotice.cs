/*
 * Queues a notice when a daily mission reaches its objective, unless notifications are suppressed
 * for capture. The notice combines a localized mission-complete header with the formatted
 * objective text.
 */
using System;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class MissionNotice : Notice
{
    protected override void OnAwake()
    {
        ProgressionManager.onMissionIncremented += OnMissionIncremented;
    }

    private void OnMissionIncremented(AchievementData achievementData)
    {
        int current = ProgressionManager.instance.GetMissionProgression(achievementData);
        int complete = ProgressionManager.instance.GetMissionObjective(achievementData);

        // Non-daily missions and partial progress produce no notice; only the increment that makes
        // progression equal the objective does.
        if (!ProgressionManager.instance.IsDailyMission(achievementData))
        {
            return;
        }

        if (current != complete)
        {
            return;
        }

        LocalizationKey _description;

        // An objective of 1 uses the Singular-suffixed key for grammatically singular wording.
        if (complete == 1)
        {
            _description = (LocalizationKey)Enum.Parse(typeof(LocalizationKey), achievementData.Description + "Singular");
        }
        else
        {
            _description = achievementData.Description;
        }

        string objectiveMessage = string.Format(LocalizationManager.instance.HardGetLocalizedString(_description), complete);

        string message = string.Format("{0}\n{1}", LocalizationManager.instance.HardGetLocalizedString(LocalizationKey.ItemClaimedMission),
            objectiveMessage);

        if (!CaptureManager.shouldRemoveNotifications)
        {
            _noticeView.EnqueueNotice(message, this);
        }
    }
}

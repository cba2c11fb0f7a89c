/*
 * Listens for passed achievement levels and queues a two-line notice, unless notifications are
 * suppressed for capture. The first line is a localized claimed header and the second is the
 * level's description formatted with its objective count.
 */
using System;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;

public class AchievementNotice : Notice
{
    protected override void OnAwake()
    {
        ProgressionManager.onAchievementLevelPassed += OnAchievementLevelPassed;
    }

    private void OnAchievementLevelPassed(AchievementData achievementData, int objective)
    {
        LocalizationKey _description;

        // An objective of exactly 1 switches to the enum member named with a Singular suffix, so
        // the wording is grammatically singular.
        if (objective == 1)
        {
            _description = (LocalizationKey)Enum.Parse(typeof(LocalizationKey), achievementData.Description + "Singular");
        }
        else
        {
            _description = achievementData.Description;
        }

        string objectiveMessage = string.Format(LocalizationManager.instance.HardGetLocalizedString(_description), objective);

        string message = string.Format("{0}\n{1}", LocalizationManager.instance.HardGetLocalizedString(LocalizationKey.ItemClaimedAchievement), objectiveMessage);

        if (!CaptureManager.shouldRemoveNotifications)
        {
            _noticeView.EnqueueNotice(message, this);
        }
    }
}

/*
 * Fills one achievement or mission row from the numbers given to Set. Skipped counts as done.
 * Icons and the skip button are switched from the done and claimed states.
 */
using System;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour
{
    [SerializeField] private Text _objective;
    [SerializeField] private MissionFillBar _fillBar;
    [SerializeField] private Text _rewardText;
    [SerializeField] private Text _xpRewardText;
    [SerializeField] private Button _skipBtn;
    [SerializeField] private GameObject _skipGameObject;
    [SerializeField] private GameObject _checkIcon;
    [SerializeField] private GameObject _claimedObject;

    public Button skipButton()
    {
        return _skipBtn;
    }

    public void Set(LocalizationKey description, int progression, int objective, bool claimed, int reward, int xpReward, bool skipped)
    {
        LocalizationKey singular;

        // With an objective of 1, a key whose name is the description's name plus "Singular"
        // replaces the description if such a LocalizationKey exists.
        if (objective == 1 && Enum.TryParse(description + "Singular", out singular))
        {
            description = singular;
        }

        LocalizationManager.instance.SetStringToText(description, _objective, objective);

        // When done, the bar is drawn full at objective/objective, even if progression is lower
        // because the level was skipped.
        bool isDone = progression >= objective || skipped;

        _fillBar.SetFill(isDone ? objective : progression, objective);
        _rewardText.text = reward.ToString();
        _xpRewardText.text = xpReward.ToString();
        _skipGameObject.SetActive(!isDone);
        _checkIcon.SetActive(isDone && !claimed);
        _claimedObject.SetActive(claimed);
    }
}

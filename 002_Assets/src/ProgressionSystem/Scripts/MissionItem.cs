/*
 * Renders one mission row. An unclaimed mission shows the localized objective, a clamped fill bar,
 * the reward, a check icon when done, and a skip control only while skippable and unfinished. A
 * claimed mission swaps to a separate claimed view. The row also exposes the skip button, a
 * countdown label and the coin icon's world position.
 */
using System;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class MissionItem : MonoBehaviour
{
    [SerializeField] private Text _objective;
    [SerializeField] private Button _skipBtn;
    [SerializeField] private GameObject _skipGameObject;
    [SerializeField] private MissionFillBar _fillBar;
    [SerializeField] private GameObject _checkIcon;
    [SerializeField] private Image _rewardBackground;
    [SerializeField] private Text _rewardText;
    [SerializeField] private Color _completedColor = Color.white;
    [SerializeField] private Color _uncompletedColor;
    [SerializeField] private GameObject _notClaimedObject;
    [SerializeField] private GameObject _claimedObject;
    [SerializeField] private Text _timeRemainingAmount;
    [SerializeField] private Image _coinImg;

    public Button skipButton()
    {
        return _skipBtn;
    }

    public void Set(LocalizationKey objective, int current, int complete, bool isClaimed, bool isSkippable, int reward)
    {
        if (!isClaimed)
        {
            _notClaimedObject.SetActive(true);
            _claimedObject.SetActive(false);

            // With an objective of 1, the row uses the enum member named with a Singular suffix
            // when localization has that key, and the plain key otherwise.
            if (complete == 1)
            {
                bool singularExists = LocalizationManager.instance.IsKeyExistant((LocalizationKey)Enum.Parse(typeof(LocalizationKey), objective + "Singular"));

                if (singularExists)
                {
                    LocalizationManager.instance.SetStringToText((LocalizationKey)Enum.Parse(typeof(LocalizationKey), objective + "Singular"), _objective, complete);
                }
                else
                {
                    LocalizationManager.instance.SetStringToText(objective, _objective, complete);
                }
            }
            else
            {
                LocalizationManager.instance.SetStringToText(objective, _objective, complete);
            }

            _fillBar.gameObject.SetActive(true);

            // Caps progress at the objective, so overshoot still counts as done; for example, 7 of
            // 5 becomes 5/5.
            current = Mathf.Min(current, complete);

            _fillBar.SetFill(current, complete);

            _rewardText.text = reward.ToString();

            bool isDone = (current == complete);

            // The skip control disappears once the mission is done, even when the mission is
            // skippable.
            if (isSkippable)
            {
                _skipGameObject.SetActive(!isDone);
            }
            else
            {
                _skipGameObject.SetActive(false);
            }

            _checkIcon.SetActive(isDone);
        }
        else
        {
            _notClaimedObject.SetActive(false);
            _claimedObject.SetActive(true);
        }
    }

    public void RefreshRemainingTime(TimeSpan remainingTime)
    {
        // Uses the TimeSpan Hours component, which runs from 0 to 23 and leaves out whole days.
        _timeRemainingAmount.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
    }

    public Vector3 GetCoinIconPosition()
    {
        return _coinImg.transform.position;
    }
}

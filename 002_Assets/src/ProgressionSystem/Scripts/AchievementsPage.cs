/*
 * Builds a two-tab achievements screen where every level of every achievement gets its own
 * reusable item. The items are created once at initialization and re-sorted on each focus. Claimed
 * levels move under the completed container and all others under the in-progress container, sorted
 * so that finished but unclaimed levels come first. Switching tabs slides a shared panel
 * horizontally by one panel width in a coroutine, and the tab buttons are resized and recolored to
 * mark the active one. Claiming everything, or skipping a level through a rewarded video, updates
 * progression in the manager and then refreshes the items and the claim button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsPage : Page
{
    [SerializeField] protected string _soundName = "button";
    [SerializeField] protected Button _claimButton;
    [SerializeField] protected CanvasGroup _claimButtonCanvas;
    [SerializeField] protected RectTransform _movingSections;
    [SerializeField] protected RectTransform _completedSection;
    [SerializeField] protected Transform _inProgressContainer;
    [SerializeField] protected Transform _completedContainer;
    [SerializeField] protected Button _inProgressButton;
    [SerializeField] protected Button _completedButton;
    [SerializeField] protected RectTransform _tabSelector;
    [SerializeField] private Text _totalAchievementText;
    /// <summary>
    /// One item per achievement level, created once in InitAchievements and reassigned to different
    /// levels on every reorder.
    /// </summary>
    protected AchievementItem[] _achievementItems;
    [SerializeField] protected AchievementItem _achievementItemPrefab;
    [SerializeField] protected GameObject _allAchievementsCompleted;

    [SerializeField] protected Image _inProgressTabBackground;
    [SerializeField] protected Image _completedTabBackground;
    /// <summary>
    /// Fetched in OnInitialize from the tab buttons; AdaptTabsButtons writes their preferred sizes.
    /// </summary>
    protected LayoutElement _inProgressLayoutElementTabButton;
    protected LayoutElement _completedLayoutElementTabButton;

    [SerializeField] protected Color _textColorWhenSelected;
    [SerializeField] protected Color _textColorWhenUnselected;

    /// <summary>
    /// Sum of the level counts over all achievements, which is also the length of
    /// _achievementItems.
    /// </summary>
    private int _totalNumberOfAchievements;
    /// <summary>
    /// Count of claimed levels, recomputed by each ReorderAchievementsByCompletion and shown as
    /// done/total.
    /// </summary>
    private int _currentlyDoneAchievements;

    protected override void OnInitialize()
    {
        InitAchievements();
        _inProgressButton.onClick.AddListener(SwitchToInProgressTab);
        _completedButton.onClick.AddListener(SwitchToCompletedTab);
        _inProgressButton.onClick.AddListener(() => { SoundManager.instance.PlaySfx("button"); });
        _completedButton.onClick.AddListener(() => { SoundManager.instance.PlaySfx("button"); });
        _claimButton.onClick.AddListener(OnClaim);

        // These lookups must come before OnFocused below, because OnFocused calls
        // AdaptTabsButtons, which writes to both layout elements.
        _inProgressLayoutElementTabButton = _inProgressButton.GetComponent<LayoutElement>();
        _completedLayoutElementTabButton = _completedButton.GetComponent<LayoutElement>();

        OnFocused();
    }

    /// <summary>
    /// Counts levels across all achievements and instantiates that many items under the in-progress
    /// container; for example, three achievements with 2, 3 and 5 levels give 10 items. The counter
    /// accumulates, so this must run only once per page.
    /// </summary>
    protected virtual void InitAchievements()
    {
        for (int i = 0; i < ProgressionManager.instance.Data.Achievements.Length; ++i)
        {
            _totalNumberOfAchievements += ProgressionManager.instance.Data.Achievements[i].Levels.Length;
        }

        _achievementItems = new AchievementItem[_totalNumberOfAchievements];

        for (int i = 0; i < _achievementItems.Length; ++i)
        {
            _achievementItems[i] = Instantiate(_achievementItemPrefab, _inProgressContainer);
        }
    }

    protected override void OnFocused()
    {
        // Gives the completed section the viewport's width, so sliding the panel by exactly one
        // width in MoveTab shows it fully.
        _completedSection.sizeDelta = new Vector2(_movingSections.rect.width, _completedSection.sizeDelta.y);
        // Scrolls both lists back to the top.
        _inProgressContainer.localPosition = new Vector3(_inProgressContainer.localPosition.x, 0f, _inProgressContainer.localPosition.z);
        _completedContainer.localPosition = new Vector3(_completedContainer.localPosition.x, 0f, _completedContainer.localPosition.z);

        // A negative panel x means the completed tab is currently showing, so the buttons are
        // styled to match before SwitchToInProgressTab animates back.
        bool inProgressActive = _movingSections.localPosition.x < 0 ? false : true;
        AdaptTabsButtons(inProgressActive);

        ReorderAchievementsByCompletion();

        _totalAchievementText.text = String.Format("{0}/{1}", _currentlyDoneAchievements, _totalNumberOfAchievements);

        // When nothing is claimable, the claim button stays visible but becomes half transparent
        // and non-interactive.
        if (ProgressionManager.instance.HasClaimableAchievements())
        {
            _claimButtonCanvas.interactable = true;
            _claimButtonCanvas.alpha = 1f;
        }
        else
        {
            _claimButtonCanvas.interactable = false;
            _claimButtonCanvas.alpha = 0.5f;
        }

        // Every item has just been reparented, so an empty in-progress container means every level
        // is claimed.
        if (_inProgressContainer.transform.childCount == 0)
        {
            _allAchievementsCompleted.SetActive(true);
        }
        else
        {
            _allAchievementsCompleted.SetActive(false);
        }

        SwitchToInProgressTab();
    }

    /// <summary>
    /// Splits every level into a claimed list and a not-yet-claimed list, sorts each, then writes
    /// them onto the items in order. Claimed levels take the first indexes and the rest follow.
    /// Each item index is used exactly once, because the two lists together hold exactly
    /// _totalNumberOfAchievements entries.
    /// </summary>
    private void ReorderAchievementsByCompletion()
    {
        List<SortAchievementStruct> claimedAchievements = new List<SortAchievementStruct>();
        List<SortAchievementStruct> inProgressAchievements = new List<SortAchievementStruct>();

        _currentlyDoneAchievements = 0;

        for (int i = 0; i < ProgressionManager.instance.Data.Achievements.Length; ++i)
        {
            AchievementData achievement = ProgressionManager.instance.Data.Achievements[i];
            int progression = ProgressionManager.instance.GetAchievementProgression(achievement);

            for (int k = 0; k < achievement.Levels.Length; ++k)
            {
                // A level counts as reached when progression meets its objective or the level was
                // skipped. Reached but unclaimed levels get a sort key of 100, which puts them
                // ahead of any unfinished level. An unfinished level's key is its ratio, which
                // stays below 1; for example, progression 3 of objective 10 gives 0.3.
                if (progression >= achievement.Levels[k].Objective || ProgressionManager.instance.GetAchievementSkipped(achievement, k))
                {
                    if (ProgressionManager.instance.GetAchievementClaimed(achievement, k))
                    {
                        claimedAchievements.Add(new SortAchievementStruct(achievement, k, 100f));
                        _currentlyDoneAchievements++;
                    }
                    else
                    {
                        inProgressAchievements.Add(new SortAchievementStruct(achievement, k, 100f));
                    }
                }
                else
                {
                    inProgressAchievements.Add(new SortAchievementStruct(achievement, k, (float)progression / achievement.Levels[k].Objective));
                }
            }
        }

        claimedAchievements.Sort(SortAchievementByLevel);
        inProgressAchievements.Sort(SortAchievementByProgression);

        int itemIndex = 0;
        for (int i = 0; i < claimedAchievements.Count; ++i)
        {
            LocalizationKey description = ProgressionManager.instance.GetAchievementDescription(claimedAchievements[i].data);
            int progression = ProgressionManager.instance.GetAchievementProgression(claimedAchievements[i].data);
            int objective = ProgressionManager.instance.GetAchievementObjective(claimedAchievements[i].data, claimedAchievements[i].level);
            bool claimed = ProgressionManager.instance.GetAchievementClaimed(claimedAchievements[i].data, claimedAchievements[i].level);
            int reward = ProgressionManager.instance.GetAchievementReward(claimedAchievements[i].data, claimedAchievements[i].level);
            int xpReward = ProgressionManager.instance.GetAchievementXPReward(claimedAchievements[i].data, claimedAchievements[i].level);
            bool skipped = ProgressionManager.instance.GetAchievementSkipped(claimedAchievements[i].data, claimedAchievements[i].level);

            _achievementItems[itemIndex].Set(description, progression, objective, claimed, reward, xpReward, skipped);

            // When an item changes container, SetParent appends it as the last child; an item
            // already in the right container is moved to its sorted position instead.
            if (_achievementItems[itemIndex].transform.parent != _completedContainer)
            {
                _achievementItems[itemIndex].transform.SetParent(_completedContainer);
            }
            else
            {
                _achievementItems[itemIndex].transform.SetSiblingIndex(i);
            }

            itemIndex++;
        }

        for (int i = 0; i < inProgressAchievements.Count; ++i)
        {
            LocalizationKey description = ProgressionManager.instance.GetAchievementDescription(inProgressAchievements[i].data);
            int progression = ProgressionManager.instance.GetAchievementProgression(inProgressAchievements[i].data);
            int objective = ProgressionManager.instance.GetAchievementObjective(inProgressAchievements[i].data, inProgressAchievements[i].level);
            bool claimed = ProgressionManager.instance.GetAchievementClaimed(inProgressAchievements[i].data, inProgressAchievements[i].level);
            int reward = ProgressionManager.instance.GetAchievementReward(inProgressAchievements[i].data, inProgressAchievements[i].level);
            int xpReward = ProgressionManager.instance.GetAchievementXPReward(inProgressAchievements[i].data, inProgressAchievements[i].level);
            bool skipped = ProgressionManager.instance.GetAchievementSkipped(inProgressAchievements[i].data, inProgressAchievements[i].level);

            _achievementItems[itemIndex].Set(description, progression, objective, claimed, reward, xpReward, skipped);

            // Copies of the loop counters are captured so that each listener keeps its own item
            // and level rather than the final counter values.
            int itemIndex_delegate = itemIndex;
            int i_delegate = i;
            // Clearing first keeps listeners from piling up, since this runs on every focus and
            // items are reused for different levels.
            _achievementItems[itemIndex].skipButton().onClick.RemoveAllListeners();
            _achievementItems[itemIndex].skipButton().onClick.AddListener(() => { OnSkipItem(_achievementItems[itemIndex_delegate], inProgressAchievements[i_delegate].data, inProgressAchievements[i_delegate].level); });
            _achievementItems[itemIndex].skipButton().onClick.AddListener(() => { SoundManager.instance.PlaySfx(_soundName); });

            if (_achievementItems[itemIndex].transform.parent != _inProgressContainer)
            {
                _achievementItems[itemIndex].transform.SetParent(_inProgressContainer);
            }
            else
            {
                _achievementItems[itemIndex].transform.SetSiblingIndex(i);
            }

            itemIndex++;
        }
    }

    /// <summary>
    /// Orders by progression descending (for example 100, then 0.8, then 0.3), with ties falling
    /// back to level order.
    /// </summary>
    private int SortAchievementByProgression(SortAchievementStruct a, SortAchievementStruct b)
    {
        if (a.progression < b.progression)
        {
            return 1;
        }
        else
        {
            if (a.progression == b.progression)
            {
                return SortAchievementByLevel(a, b);
            }
            else
            {
                return -1;
            }
        }
    }

    /// <summary>
    /// Orders by level index ascending; levels with equal index are ordered by comparing their
    /// localized description text.
    /// </summary>
    private int SortAchievementByLevel(SortAchievementStruct a, SortAchievementStruct b)
    {
        if (a.level < b.level)
        {
            return -1;
        }
        else
        {
            if (a.level == b.level)
            {
                return string.Compare(LocalizationManager.instance.HardGetLocalizedString(a.data.Description), LocalizationManager.instance.HardGetLocalizedString(b.data.Description));
            }
            else
            {
                return 1;
            }
        }
    }

    private void SwitchToCompletedTab()
    {
        StartCoroutine(MoveTab(false));
        _completedContainer.localPosition = new Vector3(_completedContainer.localPosition.x, 0f, _completedContainer.localPosition.z);
    }

    private void SwitchToInProgressTab()
    {
        StartCoroutine(MoveTab(true));
        _inProgressContainer.localPosition = new Vector3(_inProgressContainer.localPosition.x, 0f, _inProgressContainer.localPosition.z);
    }

    private void AdaptTabsButtons(bool isInProgressTabActive)
    {
        if (isInProgressTabActive)
        {
            _inProgressTabBackground.color = _textColorWhenSelected;
            _completedTabBackground.color = _textColorWhenUnselected;
            _inProgressLayoutElementTabButton.preferredWidth = 350f;
            _inProgressLayoutElementTabButton.preferredHeight = 120f;
            _completedLayoutElementTabButton.preferredWidth = 200f;
            _completedLayoutElementTabButton.preferredHeight = 95f;
        }
        else
        {
            _inProgressTabBackground.color = _textColorWhenUnselected;
            _completedTabBackground.color = _textColorWhenSelected;
            _inProgressLayoutElementTabButton.preferredWidth = 200f;
            _inProgressLayoutElementTabButton.preferredHeight = 95f;
            _completedLayoutElementTabButton.preferredWidth = 350f;
            _completedLayoutElementTabButton.preferredHeight = 120f;
        }
    }

    /// <summary>
    /// Slides the panel between x = 0 (in-progress) and x = -width (completed) over about 0.3
    /// seconds of unscaled time, so it also runs while the time scale is 0.
    /// </summary>
    protected virtual IEnumerator MoveTab(bool goToInProgress)
    {
        Vector2 viewportPosition = _movingSections.localPosition;
        // The target is always the tab opposite to where the panel sits. If that is not the
        // requested tab, the panel is already there and nothing happens.
        float viewportTarget = viewportPosition.x < 0f ? 0f : -_movingSections.rect.width;

        if (viewportTarget == 0f && !goToInProgress)
        {
            yield break;
        }

        if (viewportTarget < 0f && goToInProgress)
        {
            yield break;
        }

        AdaptTabsButtons(goToInProgress);

        const float duration = 0.3f;

        // Each frame lerps from the current position with a growing t, so the motion starts fast
        // and eases out. The position is snapped to the target afterwards to remove any remainder.
        for (float t = 0f; t < 1f - Mathf.Epsilon; t += Time.unscaledDeltaTime / duration)
        {
            viewportPosition.x = Mathf.Lerp(viewportPosition.x, viewportTarget, t);
            _movingSections.localPosition = viewportPosition;
            yield return null;
        }

        viewportPosition.x = viewportTarget;
        _movingSections.localPosition = viewportPosition;
    }

    /// <summary>
    /// OnFocused reruns the sort so that newly claimed levels move to the completed tab and the
    /// counter updates.
    /// </summary>
    protected virtual void OnClaim()
    {
        ProgressionManager.instance.ClaimAllAchievements();
        OnFocused();
    }

    /// <summary>
    /// ShowRewardedVideo returns false when no video can be shown, which leads to the error popup.
    /// Otherwise the callback runs with a flag saying whether the video succeeded.
    /// </summary>
    protected void OnSkipItem(AchievementItem achievementItem, AchievementData data, int level)
    {
        bool canSkip = AdsManager.instance.ShowRewardedVideo(result =>
        {
            if (result)
            {
                // After a skip, the item is redrawn with progression set to the objective so the
                // bar shows full. The claim button is enabled, matching how
                // ReorderAchievementsByCompletion treats skipped levels as reached.
                ProgressionManager.instance.SkipAchievement(data, level, null);
                LocalizationKey description = ProgressionManager.instance.GetAchievementDescription(data);
                int progression = ProgressionManager.instance.GetAchievementProgression(data);
                int objective = ProgressionManager.instance.GetAchievementObjective(data, level);
                bool claimed = ProgressionManager.instance.GetAchievementClaimed(data, level);
                int reward = ProgressionManager.instance.GetAchievementReward(data, level);
                int xpReward = ProgressionManager.instance.GetAchievementXPReward(data, level);
                bool skipped = ProgressionManager.instance.GetAchievementSkipped(data, level);

                achievementItem.Set(description, objective, objective, claimed, reward, xpReward, skipped);
                _claimButtonCanvas.interactable = true;
                _claimButtonCanvas.alpha = 1f;
            }
        });

        if (!canSkip)
        {
            AdsManager.instance.ShowVideoErrorPopup();
        }
    }

    /// <summary>
    /// Does nothing here; subclasses may override it.
    /// </summary>
    protected virtual void OnSkipSoftlaunch()
    {
        return;
    }

    /// <summary>
    /// Pairs an achievement with one level index and a sort key: 100 for reached levels, otherwise
    /// progression divided by objective.
    /// </summary>
    private struct SortAchievementStruct
    {
        public AchievementData data;
        public int level;
        public float progression;

        public SortAchievementStruct(AchievementData _data, int _level, float _progression)
        {
            this.data = _data;
            this.level = _level;
            this.progression = _progression;
        }
    }
}

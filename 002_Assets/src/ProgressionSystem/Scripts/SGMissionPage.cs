/*
 * Shows the day's missions as rows created once at initialize and refreshed from
 * ProgressionManager on focus, every second, and after each claim, skip or global claim. Refresh
 * reads the missions, fills the rows, and counts claimed and claimable missions. Those counts
 * decide whether the claim-all button and the global reward button can be pressed. Each button
 * calls ProgressionManager and then Refresh, so the page follows the new state. The two position
 * getters give other code the screen points of a mission's coin icon and of the global reward
 * coin.
 */
using System;
using TORDATRA.TelbetorStarterKit;
using UnityEngine;
using UnityEngine.UI;

public class SGMissionPage : Page
{
    [SerializeField] private string _soundName = "button";
    [SerializeField] private MissionItem _missionItemPrefab;
    [SerializeField] private Transform _missionsContainer;
    [SerializeField] private Button _claimButton;
    [Header("Global reward")]
    [SerializeField] private MissionFillBar _globalFillBar;
    [SerializeField] private Text _globalRewardText;
    [SerializeField] private Image _globalRewardCoin;
    [SerializeField] private Button _globalRewardButton;
    [SerializeField] private GameObject _globalRewardClaimedObject;

    /// <summary>
    /// Holds the array from the latest Refresh; OnClaim and GetMissionPosition both read it.
    /// </summary>
    private MissionItem[] _missionItems;
    private AchievementData[] _missions;
    private float _refreshTimer;

    protected override void OnInitialize()
    {
        // One row per daily mission slot; Refresh hides the rows beyond the day's mission count
        // instead of destroying them.
        _missionItems = new MissionItem[ProgressionManager.instance.Data.DailyMissionsCount];

        for (int i = 0; i < _missionItems.Length; ++i)
        {
            _missionItems[i] = Instantiate(_missionItemPrefab, _missionsContainer);
        }

        _claimButton.onClick.AddListener(OnClaim);
        _claimButton.onClick.AddListener(() => { SoundManager.instance.PlaySfx(_soundName); });
        _globalRewardButton.onClick.AddListener(OnClaimGlobalReward);
        _globalRewardButton.onClick.AddListener(() => { SoundManager.instance.PlaySfx(_soundName); });

        OnFocused();
    }

    protected override void OnFocused()
    {
        Refresh();
    }

    // Once a second: the time left, and the new missions of a new day.
    private void Update()
    {
        // Unscaled time keeps the countdown running even when the time scale is zero.
        _refreshTimer -= Time.unscaledDeltaTime;

        if (_refreshTimer <= 0f)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        // Any Refresh, including one after a click, puts the next timed refresh a full second
        // later.
        _refreshTimer = 1f;
        _missions = ProgressionManager.instance.GetDailyMissions();
        TimeSpan remainingTime = ProgressionManager.instance.GetTimeBeforeNextDailyMission();
        bool hasClaimableMission = false;
        int claimedMissions = 0;

        for (int i = 0; i < _missionItems.Length; ++i)
        {
            _missionItems[i].gameObject.SetActive(i < _missions.Length);

            if (i >= _missions.Length)
            {
                continue;
            }

            AchievementData mission = _missions[i];
            int current = ProgressionManager.instance.GetMissionProgression(mission);
            int complete = ProgressionManager.instance.GetMissionObjective(mission);
            bool isClaimed = ProgressionManager.instance.GetMissionClaimed(mission);
            // The reward shown is the one at the mission's current level, which is used as an
            // index into Levels.
            int reward = mission.Levels[ProgressionManager.instance.GetMissionLevel(mission)].Reward;

            _missionItems[i].Set(mission.Description, current, complete, isClaimed, true, reward);
            _missionItems[i].RefreshRemainingTime(remainingTime);

            // Rows are reused on every refresh, so the old skip listeners are removed before this
            // mission is bound; otherwise one click would skip every mission the row ever held.
            _missionItems[i].skipButton().onClick.RemoveAllListeners();
            _missionItems[i].skipButton().onClick.AddListener(() => { OnSkipItem(mission); });
            _missionItems[i].skipButton().onClick.AddListener(() => { SoundManager.instance.PlaySfx(_soundName); });

            // A claimed mission counts toward the global bar and is never claimable; an unclaimed
            // one becomes claimable once its progress reaches the objective, e.g. 5 of 5.
            if (isClaimed)
            {
                claimedMissions++;
            }
            else if (current >= complete)
            {
                hasClaimableMission = true;
            }
        }

        _claimButton.interactable = hasClaimableMission;

        bool globalRewardClaimed = ProgressionManager.instance.GetGlobalMissionRewardClaimed();
        _globalFillBar.SetFill(claimedMissions, _missions.Length);
        _globalRewardText.text = ProgressionManager.instance.Data.GlobalReward.Rewards[0].CurrencyReward.ToString();
        // With 3 missions, all 3 must be claimed and the global reward must not be claimed yet.
        _globalRewardButton.interactable = !globalRewardClaimed && claimedMissions == _missions.Length;
        _globalRewardClaimedObject.SetActive(globalRewardClaimed);
    }

    private void OnClaim()
    {
        // ClaimMission is called for every mission of the day, not only the ones counted as
        // claimable.
        foreach (AchievementData mission in _missions)
        {
            ProgressionManager.instance.ClaimMission(mission);
        }

        Refresh();
    }

    private void OnClaimGlobalReward()
    {
        ProgressionManager.instance.ClaimGlobalMissionReward();
        Refresh();
    }

    private void OnSkipItem(AchievementData mission)
    {
        // A false return leads to the error popup; the mission is skipped only when the callback
        // reports success.
        bool canSkip = AdsManager.instance.ShowRewardedVideo(result =>
        {
            if (result)
            {
                ProgressionManager.instance.SkipMission(mission);
                Refresh();
            }
        });

        if (!canSkip)
        {
            AdsManager.instance.ShowVideoErrorPopup();
        }
    }

    public Vector3 GetMissionPosition(AchievementData mission)
    {
        // The mission must come from the last Refresh, because its index there selects the row.
        return _missionItems[Array.IndexOf(_missions, mission)].GetCoinIconPosition();
    }

    public Vector3 GetGlobalRewardCoinPosition()
    {
        return _globalRewardCoin.transform.position;
    }
}

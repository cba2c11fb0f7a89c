/*
 * Controls a home page share button through a counter and a reward flag kept in PlayerPrefs. The
 * button stays hidden on the first Awake and appears on the second. From the third Awake onward it
 * offers a one-time currency reward for sharing. The click handler sets the flag and starts a
 * delayed coin animation, followed by the currency credit.
 */
using System.Collections;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class SGHomePageScoreShareButton : ScoreShareButton
{
    private const string _numberConnectionKey = "TIMES_APPLICATION_OPENED_KEY";

    private const string _sharingRewardTaken = "SHARING_REWARD_KEY";

    [SerializeField]
    private GameObject _scoreShareRewardBubble = null;

    [Header("CoinsAnimation")]
    [SerializeField]
    private RectTransform _prefabToSpawn = null;

    [SerializeField]
    private AnimationSpotsEnum _initialPosition = AnimationSpotsEnum.None;

    [SerializeField]
    private AnimationSpotsEnum _destination = AnimationSpotsEnum.None;

    [SerializeField]
    private int _currencyReward = 100;

    protected override void Awake()
    {
        base.Awake();

        // Traced per Awake: at 0 it hides the button and stores 1; at 1 it shows the button
        // without the bubble and stores 2; at 2 the counter stops growing and the bubble appears
        // while the flag is absent.
        var numberConnections = PlayerPrefs.GetInt(_numberConnectionKey, 0);

        if (numberConnections < 1)
        {
            PlayerPrefs.SetInt(_numberConnectionKey, ++numberConnections);
            this.gameObject.SetActive(false);
            return;
        }

        if (!PlayerPrefs.HasKey(_sharingRewardTaken) && numberConnections >= 2)
        {
            _scoreShareRewardBubble.SetActive(true);
            _button.onClick.AddListener(GiveRewardOnClicked);
        }
        else
        {
            _scoreShareRewardBubble.SetActive(false);
        }

        if (numberConnections < 2)
        {
            PlayerPrefs.SetInt(_numberConnectionKey, ++numberConnections);
        }
    }

    private void GiveRewardOnClicked()
    {
        // Rechecked at click time; only the key's presence counts, not its stored value of 1.
        if (!PlayerPrefs.HasKey(_sharingRewardTaken))
        {
            // Started on MainProcess, so the delayed reward is tied to that object's lifetime
            // rather than this button's.
            MainProcess.instance.StartCoroutine(DelayedCurrencyReward());
            _scoreShareRewardBubble.SetActive(false);
            PlayerPrefs.SetInt(_sharingRewardTaken, 1);
        }
    }


    IEnumerator DelayedCurrencyReward()
    {
        yield return new WaitForSeconds(3f);

        var animationParameters = new UIAnimationsManager.AnimationParameters(_currencyReward, _initialPosition, _destination, _prefabToSpawn);

        UIAnimationsManager.instance.SpawnAndMove(animationParameters, false);

        yield return new WaitForSeconds(0.4f);

        StatsManager.instance.AddCurrency(_currencyReward, false);
    }
}

/*
 * Drives the game-over screen of the gun mode. A game-over event from the mode updates counters,
 * picks which reward or shop button to show and opens the view. Opening starts a coroutine that
 * shows the reason text, waits on the staging's barrier, slides in the score banner, reveals the
 * replay controls and then runs ads, notifications and premium prompts. A separate save-me path
 * shows only the reason text for the timer's length and then deactivates the view. _isAnimOver
 * keeps the back button inert until the coroutine finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

namespace SpinnyGun
{
    public class SGGameOverView : View
    {
        /// <summary>
        /// Number of view opens after which the premium popup is offered; the counter resets only
        /// when that popup is shown.
        /// </summary>
        private const int SHOW_VIP_POPUP_COUNT = 10;

        public delegate void GameOverReceiver(int numberOfGameOver);

        public GameObject freeRewardBtn;
        public GameObject getCoinsBtn;
        public GameObject removeAdsBtn;

        public GameObject premiumBtn;
        public CrossPromoSquare _crossPromoSquare;
        /// <summary>
        /// Flipped at the end of every animation, so the premium button appears on alternate game
        /// overs for non-subscribers.
        /// </summary>
        bool _showPremiumBanner = true;

        public Button replayBtn;
        public Text gameoverText;
        public Animator banner;
        public Text scoreText, stageText;
        public Text bestScoreText;
        public GameObject newBestScore;

        private FooterButtonManager   _footerBtnMgr;
        private StageStaging          _staging;
        private SpinnyGunMode         _mode;
        private Gun                   _player;
        private bool                  _isNewBestScore;
        private bool                  _isAnimOver;
        private int                   _showCountForVipPopup;

        [SerializeField]
        private LocalizationKey       _stageXLocalizationKey;
        [SerializeField]
        private LocalizationKey       _outOfAmmoLocalizationKey;
        [SerializeField]
        private LocalizationKey       _wrongTargetLocalizationKey;
        [SerializeField]
        private LocalizationKey       _missLocalizationKey;

        private SpinnyGunMode.StageEndResolution _gameOverReason;

        /// <summary>
        /// With 3, notifications are initialised when a game over arrives while the stored
        /// game-over count is 2, i.e. on the third one.
        /// </summary>
        int _numberGameOversBeforeInitNotifications = 3;
        bool shouldInitNotifications = false;

        protected override void OnInitialize()
        {
            SpinnyGunMode.onGameOver += SpinnyGunMode_onGameOver;
            SpinnyGunMode.onPlay     += this.Close;
            SpinnyGunMode.onBeforeSaveMeTimer  += OnBeforeSaveMeTimer;
            MainProcess.onModeChanged          += MainProcess_onStateChanged;

            _mode = MainProcess.instance.GetMode<SpinnyGunMode>();

            // Two separate listeners: one resets the mode for a new round, the other plays the
            // click sound, marked not skippable.
            replayBtn.onClick.AddListener(delegate
            {
                _mode.Clear();
            });

            replayBtn.onClick.AddListener(delegate
            {
                SoundManager.instance.PlaySfx("button", notSkippable:true);
            });

            _player  = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();
            _staging = FindObjectOfType<StageStaging>();

           premiumBtn.SetActive(false);
        }

        public void OnPremiumButtonClicked()
        {
            PopupView.ShowPopup<SGPremiumPopup>();
        }

        void OnDisable()
        {
            premiumBtn.SetActive(false);
        }

        /// <summary>
        /// Removes the same four handlers added in OnInitialize; the events are static, so they
        /// would otherwise keep referencing this destroyed view.
        /// </summary>
        private void OnDestroy()
        {
            SpinnyGunMode.onGameOver -= SpinnyGunMode_onGameOver;
            SpinnyGunMode.onPlay     -= this.Close;
            SpinnyGunMode.onBeforeSaveMeTimer  -= OnBeforeSaveMeTimer;
            MainProcess.onModeChanged          -= MainProcess_onStateChanged;
        }

        public static event GameOverReceiver onGameOver;
        private void SpinnyGunMode_onGameOver(bool isNewBestScore)
        {
            _isAnimOver = false;

            // The count read here is the one before this game over; listeners of onGameOver
            // receive it plus one.
            int numberOfGameOvers = GameOverManager.GetNumberOfGameOvers();

            shouldInitNotifications = false;
            if (_numberGameOversBeforeInitNotifications - 1 == numberOfGameOvers)
            {
                shouldInitNotifications = true;
            }

            GameOverManager.AddGameOver(numberOfGameOvers);
            if (onGameOver != null) onGameOver(numberOfGameOvers + 1);

            _isNewBestScore = isNewBestScore;

            // After a reward ad only the free-reward button shows; otherwise it is hidden and
            // either the coins or the remove-ads button is chosen.
            if (GameOverManager.instance.lastAd == GameOverAd.Reward)
            {
                freeRewardBtn.SetActive(true);
                getCoinsBtn.SetActive(false);
                removeAdsBtn.SetActive(false);
            }
            else
            {
                freeRewardBtn.SetActive(false);
                int numberOf = 1;
                if (AdsManager.instance.IsAdsDisabled())
                {
                    //If IAP purchased, don't need any showing any ads because we show either button
                    numberOf = 0;
                }
                // The int form of Range excludes the max, so numberOf 1 yields 0 and the coins
                // button is shown.
                int rand = UnityEngine.Random.Range(0, numberOf);

                switch (rand)
                {
                    case 0:
                        getCoinsBtn.SetActive(true);
                        removeAdsBtn.SetActive(false);
                        break;
                    case 1:
                        getCoinsBtn.SetActive(false);
                        removeAdsBtn.SetActive(true);
                        break;
                    default:
                        getCoinsBtn.SetActive(true);
                        removeAdsBtn.SetActive(false);
                        break;
                }
            }
            Open();
        }

        private void MainProcess_onStateChanged(Mode newState, Mode previousState)
        {
            if (newState.id != (int)CoreMode.Gameplay)
            {
                Close();
            }
        }


        public static System.Action onGameOverDisplayed;

        protected override void OnOpen()
        {
            // Counts each open toward the VIP popup threshold checked at the end of Animate.
            _showCountForVipPopup++;

            // Captured on open so the reason text matches the resolution at the moment the screen
            // appeared.
            _gameOverReason = _mode.currentResolutionCheck;
            StartCoroutine(Animate());
        }

        //Animate Game over banner
        private IEnumerator Animate()
        {
            StatsManager statsMgr = StatsManager.instance;
            int stage             = StatsManager.instance.currentStage;
            int score             = statsMgr.currentScore;
            int bestScore         = statsMgr.bestScore;

            LocalizationManager.instance.SetStringToText(_stageXLocalizationKey, stageText, stage);
            scoreText.text        = score.ToString();

            // The replay button's fourth ancestor stays hidden until near the end, so replay can't
            // be pressed during the animation.
            replayBtn.transform.parent.parent.parent.parent.gameObject.SetActive(false);
            newBestScore.SetActive(false);
            banner.gameObject.SetActive(false);
            gameoverText.gameObject.SetActive(false);

            // After a save-me the reason text was already shown by ShowGameOverText, so only a
            // one-second scaled wait is used; otherwise the text shows for one realtime second
            // after a half-second pause.
            if (!_mode.hasBeenSavedWithSaveMe)
            {
                yield return new WaitForSecondsRealtime(0.5f);
                SetGameOverText(_gameOverReason);
                gameoverText.gameObject.SetActive(true);
                yield return new WaitForSecondsRealtime(1f);
                gameoverText.gameObject.SetActive(false);
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }

            yield return _staging.gameOverBarrier;

            yield return _staging.gameOverBarrier;

            if (_isNewBestScore)
            {
                newBestScore.SetActive(true);
                bestScoreText.gameObject.SetActive(false);
            }
            else
            {
                bestScoreText.text = bestScore.ToString();
                bestScoreText.gameObject.SetActive(true);
            }

            RectTransform bannerTransform = banner.transform as RectTransform;
            Vector2 bannerPosition        = bannerTransform.anchoredPosition;
            // Starts the banner at half the viewport width plus half its own width, e.g. viewport
            // 1080 and banner 600 give x = 840.
            bannerPosition.x              = (_viewController.viewportWidth + (banner.transform as RectTransform).sizeDelta.x) * 0.5f;
            bannerTransform.anchoredPosition = bannerPosition;

            banner.gameObject.SetActive(true);

            float src = bannerPosition.x;

            // Slides to x 0 over 0.3 seconds of unscaled time; the loop can stop short of t = 0.3,
            // so x is set to exactly 0 afterwards.
            for (float t = 0; t <= 0.3f; t += Time.unscaledDeltaTime)
            {
                bannerPosition.x                 = Mathf.Lerp(src, 0, t / 0.3f);
                bannerTransform.anchoredPosition = bannerPosition;
                yield return null;
            }

            bannerPosition.x                 = 0;
            bannerTransform.anchoredPosition = bannerPosition;

            yield return _staging.gameOverBarrier;
            banner.SetTrigger("OnChanged");

            yield return new WaitForSecondsRealtime(1f);
            replayBtn.transform.parent.parent.parent.parent.gameObject.SetActive(true);

            if (onGameOverDisplayed != null) onGameOverDisplayed();

            yield return new WaitForSecondsRealtime(0.2f);

            // Set in SpinnyGunMode_onGameOver when the game-over count matched the threshold.
            if (shouldInitNotifications)
            {
                NotificationManager.Init();
            }

            // A cross-promo result shows the promo square instead of an interstitial and also
            // blocks the VIP popup below.
            GameOverAd gameOverAd = GameOverManager.instance.lastAd;
            if (gameOverAd == GameOverAd.Cross)
            {
                _crossPromoSquare.Show();
            }
            else
            {
                AdsManager.instance.ShowInterstitialIfPossible();
            }

            if (_showPremiumBanner && !SGVipItem.isSubscribed)
            {
                premiumBtn.SetActive(true);
            }
            _showPremiumBanner = !_showPremiumBanner;

            // The counter is reset only here, so a cross-promo game over defers the popup to the
            // next eligible one.
            if (_showCountForVipPopup >= SHOW_VIP_POPUP_COUNT && !SGVipItem.isSubscribed && gameOverAd != GameOverAd.Cross)
            {
                _showCountForVipPopup = 0;
                PopupView.ShowPopup<SGPremiumPopup>();
            }

            _isAnimOver = true;
        }

        /// <summary>
        /// Runs before the save-me countdown: hides banner and controls and activates the object
        /// directly rather than through Open, so Animate is not started.
        /// </summary>
        private void OnBeforeSaveMeTimer(float waitDuration)
        {
            replayBtn.transform.parent.parent.parent.parent.gameObject.SetActive(false);
            newBestScore.SetActive(false);
            banner.gameObject.SetActive(false);

            gameObject.SetActive(true);

            _gameOverReason = _mode.currentResolutionCheck;

            StartCoroutine(ShowGameOverText(waitDuration));
        }

        private void SetGameOverText(SpinnyGunMode.StageEndResolution reason)
        {
            // Wrong target doubles as the fallback key when the reason has no case, after an error
            // is logged.
            LocalizationKey keyToUse = _wrongTargetLocalizationKey;

            switch (reason)
            {
                case SpinnyGunMode.StageEndResolution.NoAmmo:
                    keyToUse = _outOfAmmoLocalizationKey;
                    break;
                case SpinnyGunMode.StageEndResolution.WrongTarget:
                    keyToUse = _wrongTargetLocalizationKey;
                    break;
                case SpinnyGunMode.StageEndResolution.MaxBulletMissed:
                    keyToUse = _missLocalizationKey;
                    break;
                default:
                    Debug.LogError("No loca on game over for case " + _mode.currentResolutionCheck);
                    break;
            }

            LocalizationManager.instance.SetStringToText(keyToUse, gameoverText);
        }

        private IEnumerator ShowGameOverText(float duration)
        {
            SetGameOverText(_gameOverReason);

            gameoverText.gameObject.SetActive(true);

            float t = 0;
            // Counts scaled delta time, so the text lasts longer when the game is slowed and does
            // not advance while time scale is 0.
            while (t < duration)
            {
                t += Time.deltaTime;
                yield return null;
            }

            gameoverText.gameObject.SetActive(false);
            // Deactivates the whole view, not just the text, ending the save-me display.
            gameObject.SetActive(false);
        }

        public override void OnBackButton()
        {
            //Don't allow to switch during game over process
            if (!_isAnimOver)
            {
                return;
            }

            FocusMainPage();
        }

        /// <summary>
        /// Finds the footer manager on first use, including inactive children, then sends a Start
        /// footer click.
        /// </summary>
        private void FocusMainPage()
        {
            if (_footerBtnMgr == null)
            {
                _footerBtnMgr = _viewController.GetComponentInChildren<FooterButtonManager>(includeInactive:true);
            }

            _footerBtnMgr.OnButtonClicked((int)Footers.Start);
        }
    }
}

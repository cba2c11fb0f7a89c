/*
 * Runs the in-run HUD: stage label and progress fill, ammo icons or ammo bar, remaining miss
 * lives, floating score popups and streak messages. It opens on play or on a stage change, and
 * closes on game over or when the mode switches to Menu. It reacts to static events from
 * SpinnyGunMode, Gun and Target, which are hooked in OnInitialize and removed in OnDestroy. Each
 * stage change blocks firing, then runs either the normal stage transition or the boss transition
 * as a coroutine; both end by allowing fire again and showing the lives. StageTransition sets the
 * progress counters, and SetProgressionStage reads them on every hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

namespace SpinnyGun
{
    public class SGInGameView : View
    {
        public GameObject stageParent;
        public Text stage;
        public GameObject bestScoreGameObject;
        public GameObject scoreGameObject;
        public Text message;
        public Color completedStageColor = Color.white;
        public Color defaultStageColor = Color.white;
        [SerializeField]
        private LocalizationKey _shotstreakLocalizationKey;
        [SerializeField]
        private LocalizationKey _stageXLocalizationKey;
        public GameObject ammoMalus;
        public Transform ammoContainer;
        public Animator ammoPrefab;
        public Text scoreAdd;
        public LocalizationKey[] messages;
        public Text bestScore;
        public GameObject stageClear;

        public GameObject ammoBar;
        public Image ammoBarFill;
        public Color feverColor;
        public Color originalFeverColor;

        private Canvas _canvas;
        private List<Animator> _ammos;
        private Animator _stageAnimator;

        private Vector3 _cameraPosition;

        /// <summary>
        /// Scale from a world offset relative to the camera to canvas anchored-position units; set
        /// once in OnInitialize.
        /// </summary>
        private float _worldToCanvas;
        private Gun _player;
        private SpinnyGunMode _mode;
        [SerializeField]
        private GameObject _templateMissLife;

        /// <summary>
        /// _shouldShake keeps FeverShakeCoroutine looping, while _shakingCoroutineOn stops a second
        /// copy from starting while one runs.
        /// </summary>
        private bool _shouldShake;
        private bool _shakingCoroutineOn;
        private Vector3 _originalMessageTextPos;
        private float _shakeAmount;
        private GameObject _lifesParent;
        private List<LifeAnimatorHandler> _lifeInstantiated = new List<LifeAnimatorHandler>();

        /// <summary>
        /// Stage number, boss interval, hits so far and hits needed for the current stage, used to
        /// compute the progress fill.
        /// </summary>
        private int _stageNumberNoInterval;
        private bool _bossStageFlag;
        private int _bossInterval;
        private int _numberTargetsHit;
        private int _maxNumberTargetsHit;
        /// <summary>
        /// Last low-ammo state sent to animNoMoreAmmoBar, so its trigger fires only when that state
        /// changes.
        /// </summary>
        private bool activated = false;

        private Canvas _currencyViewCanvas;

        public Image _stageFilling;
        public List<FloatedColor> colorsBarAmmo;

        public bool shouldLerpColorAmmo;

        public Animator animNoMoreAmmoBar;
        public float valueAnimNoMoreAmmoBar = 0.2f;

        protected override void OnInitialize()
        {
            SpinnyGunMode.onPlay += CheckOpen;
            SpinnyGunMode.onGameOver += SpinnyGunMode_onGameOver;
            SpinnyGunMode.onStreak += SpinnyGunMode_onStreak;
            SpinnyGunMode.onEnterFieverMode += SpinnyGunMode_onEnterFever;
            SpinnyGunMode.onExitFieverMode += SpinnyGunMode_onExitFever;
            SpinnyGunMode.onMissLifeUpdated += SetMissLifes;
            MainProcess.onModeChanged += OnModeChanged;
            Target.onHit += Target_onHit;
            Gun.onAmmoChanged += OnAmmoChanged;
            SpinnyGunMode.onStageChanged += OnStageChanged;

            _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
            // Needs an object tagged Player carrying a Gun in the scene when the view is
            // initialized.
            _player = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();
            _canvas = GetComponent<Canvas>();
            _stageAnimator = stageParent.GetComponent<Animator>();
            // Includes inactive children, so icons hidden by AnimateAmmo are still cached and
            // their indices match ammo counts.
            _ammos = new List<Animator>(ammoContainer.GetComponentsInChildren<Animator>(true));
            _cameraPosition = Camera.main.transform.position;
            // For example, an orthographic size of 8 gives 120 canvas units per world unit.
            _worldToCanvas = 960 / Camera.main.orthographicSize;
            _originalMessageTextPos = message.transform.localPosition;
            _lifesParent = _templateMissLife.transform.parent.gameObject;
            // The template is hidden and only cloned, one clone per missable bullet, so the clones
            // are the life icons that SetMissLifes drives.
            _templateMissLife.SetActive(false);
            for (int i = 0; i < _mode.maximumMissableBullets; i++)
                _lifeInstantiated.Add(Instantiate(_templateMissLife, _lifesParent.transform).GetComponent<LifeAnimatorHandler>());
        }

        private void OnDestroy()
        {
            SpinnyGunMode.onPlay -= CheckOpen;
            SpinnyGunMode.onGameOver -= SpinnyGunMode_onGameOver;
            SpinnyGunMode.onStreak -= SpinnyGunMode_onStreak;
            SpinnyGunMode.onEnterFieverMode -= SpinnyGunMode_onEnterFever;
            SpinnyGunMode.onExitFieverMode -= SpinnyGunMode_onExitFever;
            SpinnyGunMode.onMissLifeUpdated -= SetMissLifes;
            MainProcess.onModeChanged -= OnModeChanged;
            Target.onHit -= Target_onHit;
            Gun.onAmmoChanged -= OnAmmoChanged;
            SpinnyGunMode.onStageChanged -= OnStageChanged;
        }

        private void SpinnyGunMode_onGameOver(bool isNewBestScore)
        {
            Close();
        }

        public void RefreshStageText()
        {
            stage.text = string.Format("STAGE {0}", StatsManager.instance.currentStage);
        }

        private void SetProgressionStage(bool setTextStage)
        {
            // The fill is the share of the boss cycle passed. With stage 7, interval 5 and 3 of 6
            // targets hit: 7 % 5 - 1 = 1, plus 3/6 gives 1.5, and dividing by 5 - 1 gives 0.375.
            var correspondingBossStageInt = _stageNumberNoInterval / _bossInterval + 1;
            float progressionStage = _stageNumberNoInterval % _bossInterval - 1;
            // With zero required hits the fill moves only by stage, never by targets.
            if (_maxNumberTargetsHit > 0)
                progressionStage += _numberTargetsHit / (float)_maxNumberTargetsHit;
            progressionStage /= _bossInterval - 1;
            
            _stageFilling.fillAmount = progressionStage;

            if (setTextStage)
            {
                stage.text = string.Format("STAGE {0}", StatsManager.instance.currentStage);
            }
        }

        private void SetMissLifes(int numberOfMissLifes)
        {
            for (int i = 0; i < _lifeInstantiated.Count; i++)
            {
                // The first numberOfMissLifes icons are reset and every later one is destroyed
                // through its handler; with 2 of 3 lives, only the third icon is destroyed.
                SetMissLifeActive(i < numberOfMissLifes, _lifeInstantiated[i]);
            }
        }

        private void SetMissLifeActive(bool active, LifeAnimatorHandler life)
        {
            if (active)
            {
                life.ResetLife();
                return;
            }
            life.DestroyLife();
        }

        protected override void OnOpen()
        {
            // Everything starts hidden on open, and the transitions reveal the parts when the
            // stage starts; lives are reset to the full count.
            message.gameObject.SetActive(false);
            ammoMalus.SetActive(false);
            stageClear.SetActive(false);
            ammoBar.SetActive(false);
            ammoContainer.gameObject.SetActive(false);
            stageParent.SetActive(false);
            bestScoreGameObject.SetActive(false);
            scoreGameObject.SetActive(false);
            _lifesParent.SetActive(false);
            bestScore.text = StatsManager.instance.bestScore.ToString();
            _bossStageFlag = false;
            SetMissLifes(_mode.maximumMissableBullets);
        }

        private void OnAmmoChanged(int ammo)
        {
            // Bullet guns drive one icon per round: icon i shows HasAmmo while i < ammo, and
            // inactive icons keep their state. Other guns show ammo / capacity on the bar.
            if (_player.equippedGun.useBullets)
            {
                ammoBar.gameObject.SetActive(false);
                for (int i = 0; i < _ammos.Count; i++)
                {
                    var animator = _ammos[i];

                    if (animator.gameObject.activeInHierarchy)
                        animator.SetBool("HasAmmo", i < ammo);
                }
            }
            else
            {
                ammoContainer.gameObject.SetActive(false);
                SetAmmoBar(ammo/(float)_player.equippedGun.capacity);
            }
        }

        private void Target_onHit(Target target)
        {
            // Ally hits do not advance progress, but the fill is still redrawn.
            if (!target.isAlly) _numberTargetsHit++;
            SetProgressionStage(false);

            if (_bossStageFlag)
            {
                var position = target.transform.position + target.transform.up * 0.5f - _cameraPosition;

                var addInstance = Instantiate(scoreAdd, transform);

                // While the boss still has hp, a random message is shown with no number. The
                // killing hit shows the boss reward score instead, with the first child lifted 100
                // units.
                if (target.hp > 0)
                {
                    addInstance.enabled = false;
                    LocalizationManager.instance.SetStringToText(RandomPicker.Pick(messages), message);
                    // Turning the message off and back on re-triggers its activation; it stays
                    // hidden while CaptureManager.UIShouldBeRemoved is set.
                    message.gameObject.SetActive(false);
                    if (!CaptureManager.UIShouldBeRemoved)
                    message.gameObject.SetActive(true);
                }
                else
                {
                    addInstance.text = string.Format("+{0}", _mode.bossRewardScore);
                    var rt = addInstance.transform.GetChild(0) as RectTransform;
                    var offset = rt.anchoredPosition;
                    offset.y += 100f;
                    rt.anchoredPosition = offset;
                }

                PlaceNotif(addInstance.rectTransform, position);
            }
        }

        private void PlaceNotif(RectTransform rectTransform, Vector3 position)
        {
            // position is a world offset from the camera, so scaling it gives the popup's anchored
            // position.
            rectTransform.anchoredPosition = position * _worldToCanvas;
            _viewController.StartCoroutine(MoveScoreAdd(rectTransform.GetComponent<CanvasGroup>()));
        }

        private void SpinnyGunMode_onStreak(int streak, HitTargetInfo target)
        {
            // No popup for a zero streak or a missing target.
            if (streak == 0 || target == null)
                return;

            var position = target.position + target.up * 0.5f - _cameraPosition;

            // In a boss stage the popup sits half a unit below the target instead of above.
            if (_bossStageFlag)
            {
                position = target.position - target.up * 0.5f - _cameraPosition;
            }

            var addInstance = Instantiate(scoreAdd, transform);

            // The popup shows the streak capped at maxShotstreakScoreReward; with a cap of 5 and a
            // streak of 8 it shows +5.
            var awardedScore = streak > _mode.maxShotstreakScoreReward ? _mode.maxShotstreakScoreReward : streak;

            addInstance.text = string.Format("+{0}", awardedScore);

            // The first child is hidden for streak popups; boss-kill popups keep it and shift it
            // up.
            addInstance.transform.GetChild(0).gameObject.SetActive(false);

            PlaceNotif(addInstance.rectTransform, position);

            if (streak > 1)
            {
                LocalizationManager.instance.SetStringToText(_shotstreakLocalizationKey, message, streak);

                if (streak >= _mode.fieverModeEnterCap)
                {
                    _shouldShake = true;
                    // Shake grows with the streak past the fever cap. With a cap of 5, streak 5
                    // gives (5 - 4) / 4 = 0.25, so 3 units. Streak 8 or more reaches the maximum
                    // of 12, since Lerp clamps its factor to 1.
                    _shakeAmount = Mathf.Lerp(0f, 1f, (streak - (_mode.fieverModeEnterCap-1)) / 4f) * 12f;

                    // Only one shake coroutine runs; later streaks just raise _shakeAmount.
                    if(!_shakingCoroutineOn)
                        StartCoroutine(FeverShakeCoroutine());
                }

                message.gameObject.SetActive(false);
                if (!CaptureManager.UIShouldBeRemoved)
                    message.gameObject.SetActive(true);
            }
        }

        private void CheckOpen()
        {
            if (!isOpen)
                Open();
        }

        private void SpinnyGunMode_onEnterFever(int fieverLevel)
        {
        }

        private void SpinnyGunMode_onExitFever(int fieverLevel)
        {
            message.gameObject.SetActive(false);
            message.color = Color.black;

            // Clearing the flag ends the shake loop, which then puts the message back at its
            // original position.
            _shouldShake = false;
            _shakeAmount = 0f;
        }

        private IEnumerator FeverShakeCoroutine()
        {
            _shakingCoroutineOn = true;

            while (_shouldShake)
            {
                // Each frame the message is offset by a random point in a circle of radius
                // _shakeAmount around its original position.
                var random = (Vector3)UnityEngine.Random.insideUnitCircle;
                message.transform.localPosition = _originalMessageTextPos + random * _shakeAmount;

                yield return null;
            }

            message.transform.localPosition = _originalMessageTextPos;

            _shakingCoroutineOn = false;
        }

        private IEnumerator MoveScoreAdd(CanvasGroup cg)
        {
            var duration = 1.75f;

            var transform = cg.transform as RectTransform;

            var src = transform.anchoredPosition;
            var dst = src + new Vector2(0, 100);

            // Moves the popup 100 units up and fades it out over 1.75 seconds. The loop ends early
            // if this view becomes inactive, and the popup is destroyed either way.
            for (float t = 0; t <= duration && this.gameObject.activeInHierarchy; t += Time.deltaTime)
            {
                transform.anchoredPosition = Vector2.Lerp(src, dst, t / duration);
                cg.alpha = Mathf.Lerp(1f, 0f, t / duration);

                yield return null;
            }

            Destroy(cg.gameObject);
        }

        private void OnStageChanged(int stage, bool isBoss, int neededHit, bool isBossHard, bool isFirstStage)
        {
            // Firing stays blocked until the chosen transition finishes and calls canFire(true).
            _player.canFire(false);

            if (!isOpen)
                Open();

            // Position within the boss cycle, passed to StageTransition to decide the extra wait.
            int correspondingBossStageInt = stage % _mode.bossStageInterval;

            if (_bossStageFlag)
            {
                _bossStageFlag = false;
            }

            if (isBoss)
                StartCoroutine(BossViewTransition());
            else
                StartCoroutine(StageTransition(stage, _mode.bossStageInterval, correspondingBossStageInt, neededHit, isFirstStage));
        }

        private IEnumerator StageTransition(int stageNumber, int bossInterval, int coloredStageCircles, int neededHit, bool firstStage)
        {
            _lifesParent.SetActive(false);

            yield return new WaitForSeconds(0.5f);
            
            message.gameObject.SetActive(false);

            // From stage 3, a stage that is first in its boss cycle (stage % interval == 1, such
            // as stage 6 with interval 5) waits 1.8 seconds more after the 0.5 already waited.
            if (stageNumber > 2)
            {
                if(coloredStageCircles == 1)
                    yield return new WaitForSeconds(1.8f);
            }
            // The progress counters are reset for the new stage before the fill and label are
            // redrawn.
            _maxNumberTargetsHit = neededHit;
            _stageNumberNoInterval = stageNumber;
            _bossInterval = bossInterval;
            _numberTargetsHit = 0;
            SetProgressionStage(true);
            
            if (!CaptureManager.UIShouldBeRemoved)
            {
                stageParent.SetActive(true);
                bestScoreGameObject.SetActive(true);
                scoreGameObject.SetActive(true);
            }

            if (stageNumber > 1)
                _stageAnimator.SetTrigger("OnChanged");

            if (stageNumber > 1)
            {
                yield return new WaitForSeconds(0.7f);
            }

            // Only the first stage plays the ammo fill animation, and fire is allowed only after
            // it ends.
            if (stageNumber == 1)
                yield return AnimateAmmo();

            _player.canFire(true);
            if (!CaptureManager.UIShouldBeRemoved)
                _lifesParent.SetActive(true);
        }

        private IEnumerator BossViewTransition()
        {
            // Switches hit and streak popups to boss behaviour until the next stage change clears
            // the flag.
            _bossStageFlag = true;

            _lifesParent.SetActive(false);

            yield return new WaitForSeconds(0.5f);

            // The currency view's canvas is looked up once among the parent's children and cached;
            // if none is found, it is looked up again on the next boss.
            if (_currencyViewCanvas == null)
            {
                var currencyView = transform.parent.GetComponentInChildren<SGCurrencyView>();
                if (currencyView != null)
                {
                    _currencyViewCanvas = currencyView.GetComponent<Canvas>();
                }
            }

            if (_currencyViewCanvas != null)
                _currencyViewCanvas.enabled = false;


            message.gameObject.SetActive(false);
            stageClear.SetActive(false);

            // The HUD canvas stays hidden for about 4.15 seconds (0.25 + 3.9), and fire returns
            // 0.3 seconds after it comes back. The stage label stays hidden for the boss.
            _canvas.enabled = false;

            yield return new WaitForSeconds(0.25f);

            stageParent.SetActive(false);
            bestScoreGameObject.SetActive(false);
            scoreGameObject.SetActive(false);

            yield return new WaitForSeconds(3.9f);

            _canvas.enabled = true;

            if (_currencyViewCanvas != null)
                _currencyViewCanvas.enabled = true;

            if (!CaptureManager.UIShouldBeRemoved)
            {
                bestScoreGameObject.SetActive(true);
                scoreGameObject.SetActive(true);
                _lifesParent.SetActive(true);
            }

            yield return new WaitForSeconds(0.3f);
            _player.canFire(true);
        }

        private IEnumerator AnimateAmmo()
        {
            // All icons are hidden first, then shown one by one.
            for (int i = 0; i < ammoContainer.childCount; i++)
            {
                ammoContainer.GetChild(i).gameObject.SetActive(false);
            }

            var totalDuration = 0.3f;

            if (_player.equippedGun.useBullets)
            {
                ammoContainer.gameObject.SetActive(true);
                ammoBar.gameObject.SetActive(false);
                var i = 0;

                // Bullet guns reveal one icon per wait of 0.3 / capacity seconds, so the full set
                // takes about 0.3 seconds. Extra icons are created when capacity exceeds the
                // children present, and they are added to _ammos.
                while (i < _player.capacity)
                {
                    yield return new WaitForSeconds(totalDuration / _player.capacity);

                    if (i >= ammoContainer.childCount)
                    {
                        var inst = Instantiate(ammoPrefab, ammoContainer);
                        _ammos.Add(inst);
                        inst.transform.SetAsLastSibling();
                    }

                    ammoContainer.GetChild(i).gameObject.SetActive(true);
                    i++;
                }
            }
            else
            {
                ammoContainer.gameObject.SetActive(false);

                if (_player.capacity > 0)
                {
                    ammoBar.gameObject.SetActive(true);
                    SetAmmoBar(0f);

                    int numbersteps = 30;

                    var i = 0;

                    while (i < _player.capacity)
                    {
                        yield return new WaitForSeconds(totalDuration / numbersteps);
                        // Bar guns fill in steps of capacity / 30 rounds, at least 1, each after a
                        // 0.01 second wait. Capacity 90 takes 30 steps of 3, and capacity 10 takes
                        // 10 steps of 1.
                        i += Mathf.Max(1, _player.capacity / numbersteps);

                        SetAmmoBar(i / (float)_player.capacity);
                    }
                }
            }
        }

        private void SetAmmoBar(float value)
        {
            ammoBarFill.fillAmount = value;

            // The colour is taken from colorsBarAmmo at the fill value, blended when
            // shouldLerpColorAmmo is set.
            ammoBarFill.color = FloatedColor.GetColorFromFloat(value, colorsBarAmmo, shouldLerpColorAmmo);

            if (animNoMoreAmmoBar != null && animNoMoreAmmoBar.isActiveAndEnabled)
            {
                // At or below valueAnimNoMoreAmmoBar (0.2 by default), End is triggered once;
                // rising back above it triggers Normal once.
                var isAmmoLow = value <= valueAnimNoMoreAmmoBar;
                if (isAmmoLow != activated)
                {
                    if (isAmmoLow)
                    {
                        animNoMoreAmmoBar.SetTrigger("End");
                    }
                    else
                    {
                        animNoMoreAmmoBar.SetTrigger("Normal");
                    }
                    activated = isAmmoLow;
                }
            }
        }

        private void OnModeChanged(Mode newMode, Mode previousMode)
        {
            if(newMode.id == (int)EGameMode.Menu)
                Close();
        }

        void OnApplicationPause(bool pause)
        {
            // On resume the pause popup is shown unless the save-me offer is on screen or
            // SGBossView.hackFlagNoPauseInterstitial is set.
            if (!pause && !GameOverManager.instance.isDisplayingSaveMe && !SGBossView.hackFlagNoPauseInterstitial)
            {
                PopupView.ShowPopup<SGPausePopup>();
            }
        }

        public override void OnBackButton()
        {
            // Back is ignored while the save-me offer is displayed.
            if(!GameOverManager.instance.isDisplayingSaveMe)
                PopupView.ShowPopup<SGPausePopup>();
        }
    }
}

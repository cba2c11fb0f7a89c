/*
 * Runs the boss-stage screen: a timed intro before each boss, hearts that empty on every hit, and
 * a defeat sequence after it. A stage-change event with isBoss opens the view, and the next
 * non-boss stage closes it. BossStageAnim hides the canvas, sizes the hearts to the boss's life
 * and turns off both cameras while the versus animation plays. CloseUI then plays the defeat
 * sequence: it stops the gun firing, grants the XP reward and waits for any level-up popup. It
 * also shows fortune-wheel progress, then shows an interstitial or opens the fortune wheel view
 * before it turns the cameras and gun back on. A game over closes the view without this sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

public class SGBossView : View
{
    /// <summary>
    /// Set true just before the interstitial request in CloseUI. Cleared 0.1s after the defeat
    /// sequence ends, and in OnButtonNewStageClicked and CloseThis. Being public static, it can be
    /// read without a reference to the view.
    /// </summary>
    public static bool hackFlagNoPauseInterstitial = false;
    public Text bossName;
    /// <summary>
    /// Heart images. The scene's template heart is added first in OnInitialize, and further hearts
    /// are clones of it under the same parent.
    /// </summary>
    private List<Image> _lives = new List<Image>();
    public Image life;
    public Color lifeColor = Color.white;
    public Color noLifeColor = Color.white;
    public GameObject bossDefeat;
	public Image bossImage;
	public Image secretBossImage;
    public Image gunImage;
	public SpriteRenderer[] gunSpriteRenderers;
    public Animator animator;
    public GameObject versus;
    public GameObject dbzFx;
    public Text textBossHard;
    /// <summary>
    /// Guards CloseUI against running twice. Set true when the defeat sequence starts, and false
    /// once it ends or when the view is closed through CloseThis or the new-stage button.
    /// </summary>
    public bool isClosing;

    private Canvas _canvas;
    private SpinnyGunMode _mode;
    private Camera _camera;
    private Camera _gunCamera;
    /// <summary>
    /// Index of the next heart to empty. It starts at boss life minus one and counts down, so -1
    /// means every heart is empty.
    /// </summary>
    private int _lastLifeIndex;
    /// <summary>
    /// True while the view is open for a boss stage, so that only the first non-boss stage
    /// afterwards closes it.
    /// </summary>
    private bool _bossFlag;
    /// <summary>
    /// Makes CloseUI return at once. Set on game over and cleared on open or when CloseUI consumes
    /// it.
    /// </summary>
    private bool _isGameOver;
    private bool _shouldDisplayBossRarity;
    private Gun _gun;
    
    [SerializeField] private PlayerXPBar _xpBar;
    [SerializeField] private UISpawnAndMoveAnimation _xpAnimation;
    [SerializeField] private GameObject _levelUpItem;
    [SerializeField] private Image _levelUpItemGun;
    [SerializeField] private Animator _levelUpItemAnimator;
    [SerializeField] private float _xpAnimationDuration = 3f;
    
    [SerializeField] private GameObject _fortuneWheelItem;
    [SerializeField] private Animator _fortuneWheelItemAnimator;
    [SerializeField] private Text _fortuneWheelItemFirstNumber;
    [SerializeField] private Text _fortuneWheelItemNextFirstNumber;
    [SerializeField] private Text _fortuneWheelItemTotalBossNumber;
    [SerializeField] private AudioClip _unlockingFortuneWheelAudioClip;
    
    /// <summary>
    /// Set when an XP skin unlock is reported, so that a level-up event fired afterwards does not
    /// start a second popup. Reset on every stage change.
    /// </summary>
    private bool _unlockingXpSkin;
    /// <summary>
    /// True for the 1.6s of DelayedLevelUpAnim. CloseUI waits on it before showing fortune-wheel
    /// progress.
    /// </summary>
    private bool _showingLevelUpInfos;
    
    [SerializeField]
    private SkinRarity _bossRarityToDisplayRarity = SkinRarity.Common;
    private SkinRarity _lastBossRarity;
    [SerializeField] private Button _buttonNextStage;

    /// <summary>
    /// Static events are subscribed here and removed in OnDestroy. The "GunCamera" child of the
    /// main camera's parent and the object named "Gun" must exist when this runs.
    /// </summary>
    protected override void OnInitialize()
    {
        SpinnyGunMode.onStageChanged += SpinnyGunMode_onStageChanged;
        SpinnyGunMode.onGameOver += SpinnyGunMode_onGameOver;
        MainProcess.onModeChanged += OnModeChanged;
        Target.onHit += Target_onHit;
        ProgressionManager.onPlayerLevelUp += OnPlayerLevelUp;
        ProgressionManager.onXPSkinUnlocked += OnXPSkinUnlocked; 
        _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
        _camera = Camera.main;
        _gunCamera = _camera.transform.parent.Find("GunCamera").GetComponent<Camera>();
        _xpBar.gameObject.SetActive(false);
        _lives.Add(life);
        _canvas = GetComponent<Canvas>();
        _gun = GameObject.Find("Gun").GetComponent<Gun>();
    }

    public void OnButtonNewStageClicked()
    {
        // Switching the mode back to Gameplay happens before Close, while the cameras are turned
        // back on.
        MainProcess.instance.SetMode((int)CoreMode.Gameplay);
        hackFlagNoPauseInterstitial = false;
        _camera.enabled = true;
        _gunCamera.enabled = true;
        isClosing = false;
        Close();
    }

    void OnModeChanged(Mode newMode, Mode previousMode)
    {
        // Closes only on a transition out of Gameplay while open. Transitions between other modes
        // leave the view alone.
        if (isOpen && newMode.id != (int)CoreMode.Gameplay && previousMode.id == (int)CoreMode.Gameplay)
            CloseThis();
    }

    void CloseThis()
    {
        hackFlagNoPauseInterstitial = false;
        _camera.enabled = true;
        _gunCamera.enabled = true;
        isClosing = false;
        Debug.Log("is closing");
        Close();
    }

    void OnDestroy()
    {
        SpinnyGunMode.onStageChanged -= SpinnyGunMode_onStageChanged;
        SpinnyGunMode.onGameOver -= SpinnyGunMode_onGameOver;
        MainProcess.onModeChanged -= OnModeChanged;
        Target.onHit -= Target_onHit;
        ProgressionManager.onPlayerLevelUp -= OnPlayerLevelUp;
        ProgressionManager.onXPSkinUnlocked -= OnXPSkinUnlocked;
    }

    /// <summary>
    /// Hits are ignored while the view is inactive. With 3 hearts the index goes 2, 1, 0 and then
    /// -1, after which further hits change nothing.
    /// </summary>
    void Target_onHit(Target target)
    {
        if (!gameObject.activeInHierarchy) return;

        if(_lastLifeIndex < _lives.Count && _lastLifeIndex >= 0)
        {
            Image heart = _lives[_lastLifeIndex];
            heart.color = noLifeColor;
            heart.GetComponent<Animator>().SetTrigger("OnChanged");
            _lastLifeIndex--;
        }
    }

    void SpinnyGunMode_onGameOver(bool isNewBestScore)
    {
        _bossFlag = false;
        // Set before Close so that CloseUI skips the defeat sequence.
        _isGameOver = true;
        Close();
    }

    void SpinnyGunMode_onStageChanged(int stage, bool isBoss, int neededHit, bool isBossHard, bool isFirstStage)
    {
        // Cleared for every stage, boss or not, before the boss check.
        _unlockingXpSkin = false;
        if (isBoss)
        {
            _shouldDisplayBossRarity = false;
            _lastBossRarity = BossManager.instance.GetBossRarity(_mode.GetCurrentBossId());
            // The rarity is also read here so that BossStageAnim knows whether to show the label.
            if (_lastBossRarity >= _bossRarityToDisplayRarity)
            {
                _shouldDisplayBossRarity = true;
            }
            _bossFlag = true;
            Open();
        }
        else if (_bossFlag)
        {
            _bossFlag = false;
            Close();
        }
    }

    protected override void OnOpen()
    { 
        _buttonNextStage.gameObject.SetActive(false);
        bossDefeat.SetActive(false);
        bossName.gameObject.SetActive(false);
        secretBossImage.gameObject.SetActive(false);
        bossImage.gameObject.SetActive(false);
        // The coroutine runs synchronously up to its first yield. It hides the canvas and sets up
        // the hearts before the lines below run.
        StartCoroutine(BossStageAnim());
        versus.SetActive(false);
        dbzFx.SetActive(false);
        _xpBar.gameObject.SetActive(false);
        _isGameOver = false;
    }

    /// <summary>
    /// Timeline: at 0s the canvas is hidden and texts and hearts are prepared. At 1s both cameras
    /// turn off, and at 1.5s the canvas shows with the versus effects. At 3.9s the intro ends and
    /// the cameras return. This matches the 3.9s rarity-label shake.
    /// </summary>
    IEnumerator BossStageAnim()
    {        
        _canvas.enabled = false;

        LocalizationManager.instance.SetStringToText(_mode.GetCurrentBossNameKey(), bossName);
        bossImage.sprite = _mode.GetCurrentBossSprite();
        secretBossImage.sprite = _mode.GetCurrentBossSprite();
        SGSkinData currentGun = SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData;
        gunImage.sprite = currentGun.gunData.GetSprite();

        // Resizes the heart list to the boss's life. From 1 heart with hp 4, three clones are
        // added; from 4 hearts with hp 2, the last two are destroyed.
        int hp = _mode.GetCurrentBossLife();
        while (_lives.Count < hp)
            _lives.Add(Instantiate(life, life.transform.parent));
        while (_lives.Count > hp)
        {
            int index = _lives.Count - 1; 
            Image image = _lives[index];
            _lives.RemoveAt(index);
            Destroy(image.gameObject);
        }
        for (int i = 0; i < _lives.Count; i++)
        {
            // Hearts stay hidden and full during the intro and are shown again at its end.
            _lives[i].enabled = false;
            _lives[i].color = lifeColor;
        }
        _lastLifeIndex = hp - 1;

        bossName.transform.localScale = Vector3.one;
        if (textBossHard != null)
        {
            if (_shouldDisplayBossRarity)
            {
                textBossHard.enabled = true;
                _lastBossRarity = BossManager.instance.GetBossRarity(_mode.GetCurrentBossId());
                LocalizationManager.instance.SetStringToText(RarityManager.instance.GetRarityLocalizationKey(_lastBossRarity), textBossHard);
                textBossHard.color = RarityManager.instance.GetRarityColor(_lastBossRarity);
                StartCoroutine(ShakeCoroutine(textBossHard.transform, textBossHard.transform.localPosition, 10, 3.9f));
            }
            else
            {
                textBossHard.enabled = false;
            }
        }

        yield return new WaitForSeconds(1);

		_camera.enabled = false;
        _gunCamera.enabled = false;

        yield return new WaitForSeconds(0.5f);

        _canvas.enabled = true;

        dbzFx.SetActive(true);
        versus.SetActive(true);

        bossName.gameObject.SetActive(true);

		// Secret-rarity bosses use secretBossImage, which holds the same sprite, instead of
		// bossImage.
		if (_lastBossRarity != SkinRarity.Secret)
		{
			bossImage.gameObject.SetActive(true);
		}
		else {
			secretBossImage.gameObject.SetActive(true);
		}
        
        animator.enabled = true;
        animator.SetTrigger("OnBossEnter");

        yield return new WaitForSeconds(2.4f);
        animator.enabled = false;
        // Moves the name up to y = half the viewport height minus 50 and scales it to 0.7, where
        // it stays for the fight. A viewport height of 1920 gives y = 910.
        bossName.rectTransform.anchoredPosition = new Vector2(0, _viewController.viewportHeight * 0.5f - 50);
        Vector3 scale = bossName.transform.localScale;
        scale.x = scale.y = 0.7f;
        bossName.transform.localScale = scale;

		if (_lastBossRarity != SkinRarity.Secret)
		{
			bossImage.gameObject.SetActive(false);
		}
		else
		{
			secretBossImage.gameObject.SetActive(false);
		}

        versus.SetActive(false);
        dbzFx.SetActive(false);
        if (textBossHard != null)
            textBossHard.enabled = false;

        _camera.enabled = true;
        _gunCamera.enabled = true;

        for (int i = 0; i < _lives.Count; i++) _lives[i].enabled = true;
    }

    /// <summary>
    /// Offsets the transform by a random point in a unit circle times shakeAmount every frame for
    /// duration seconds. It then puts the transform back at originalPos.
    /// </summary>
    IEnumerator ShakeCoroutine(Transform t, Vector3 originalPos, float shakeAmount, float duration)
    {
        float currentDuration = 0;
        while(currentDuration < duration)
        {
            currentDuration += Time.deltaTime;
            Vector3 random = UnityEngine.Random.insideUnitCircle;
            t.localPosition = originalPos + random * shakeAmount;
            yield return null;
        }

        t.localPosition = originalPos;
    }

    /// <summary>
    /// Timeline: at 0.4s firing stops, and at 1.5s the exit animation, defeat banner and XP bar
    /// appear with the cameras off. At 2.6s the XP reward is added and animated. The coroutine then
    /// waits for the level-up popup, fortune-wheel progress, the XP bar animation and an open
    /// fortune wheel view before it restores everything.
    /// </summary>
    protected override IEnumerator CloseUI()
    {
        if(_isGameOver)
        {
            _isGameOver = false;
            yield break;
        }

        if (isClosing) yield break;

        isClosing = true;
        yield return new WaitForSeconds(0.4f);

        _gun.canFire(false);

        yield return new WaitForSeconds(1.1f);

        animator.enabled = true;
        animator.SetTrigger("OnBossExitBegin");
        bossDefeat.SetActive(true);

        _xpBar.Refresh();
        _xpBar.gameObject.SetActive(true);
        _camera.enabled = false;
        _gunCamera.enabled = false;
        yield return new WaitForSeconds(1.1f);
        
        // XP is added first, and the bar then animates toward the new total taken from
        // ProgressionManager.
        int bossReward = BossManager.instance.GetXpReward(_lastBossRarity);
        ProgressionManager.instance.AddXp(bossReward);
        StartCoroutine(_xpBar.XpIncrementedCoroutine(_xpAnimationDuration, ProgressionManager.instance.GetXP()));
        _xpAnimation.SpawnAndMove(bossReward, bossDefeat.transform.position);
        SoundManager.instance.PlaySfx("BossVictorySound");

        // A popup started by OnPlayerLevelUp or OnXPSkinUnlocked is allowed to finish before
        // fortune-wheel progress appears.
        while (_showingLevelUpInfos)
        {
            yield return null;
        }

        yield return HandleFortuneWheel();

        while (_xpBar.isXpincrementedCoroutineActive())
        {
            yield return null;
        }

        // The interstitial is requested only when no fortune wheel will open.
        if (!_mode.isFortuneWheelAvailable)
        {
            hackFlagNoPauseInterstitial = true;
            AdsManager.instance.ShowInterstitialIfPossible();
        }

        animator.SetTrigger("OnBossExitEnd");
        animator.enabled = false;
        bossDefeat.SetActive(false);
        bossName.gameObject.SetActive(false);
        _xpBar.gameObject.SetActive(false);

        if(_mode.isFortuneWheelAvailable)
        {
            SGFortuneWheelView fortuneWheelView = _viewController.GetView<SGFortuneWheelView>();
            _viewController.Open(fortuneWheelView);
            // The cameras and gun stay off until the fortune wheel view is closed.
            while(fortuneWheelView.isOpen)
            {
                yield return null;
            }
        }

        isClosing = false;

        yield return new WaitForSeconds(0.1f);
        hackFlagNoPauseInterstitial = false;

        _camera.enabled = true;
        _gunCamera.enabled = true;

        _gun.canFire(true);
    }

    /// <summary>
    /// Shows the fortune-wheel counter switching from the previous count to the current one over
    /// the target. Killing the 3rd of 5 shows 2 switching to 3 over 5. At 5 of 5 the unlock sound
    /// and bump play and the sequence takes 3.35s; otherwise it takes 3.25s.
    /// </summary>
    private IEnumerator HandleFortuneWheel()
    {
        int currentBossKilledNbr = _mode.GetNumberBossKilledFortuneWheel();
        int nbrToKill = _mode.numberBossToGetFortuneWheel;

        _fortuneWheelItemFirstNumber.text = (currentBossKilledNbr - 1).ToString();
        _fortuneWheelItemNextFirstNumber.text = currentBossKilledNbr.ToString();
        _fortuneWheelItemTotalBossNumber.text = nbrToKill.ToString();
        yield return new WaitForSeconds(1.4f);
        _fortuneWheelItem.SetActive(true);
        _fortuneWheelItemAnimator.SetTrigger("Open");
        yield return new WaitForSeconds(0.25f);
       
        if (currentBossKilledNbr == nbrToKill)
        {
            _fortuneWheelItemAnimator.SetTrigger("Switch");
            yield return new WaitForSeconds(0.8f);
            SoundManager.instance.PlaySfx(_unlockingFortuneWheelAudioClip);
            _fortuneWheelItemAnimator.SetTrigger("Bump");
            yield return new WaitForSeconds(0.3f);
        }
        else
        {
            _fortuneWheelItemAnimator.SetTrigger("Switch");
            yield return new WaitForSeconds(1f);
        }

        _fortuneWheelItemAnimator.SetTrigger("Close");
        yield return new WaitForSeconds(0.6f);
        // Sets the first number's local y back to 0 before the item is hidden.
        Vector3 pos = _fortuneWheelItemFirstNumber.transform.localPosition;
        pos.y = 0;
        _fortuneWheelItemFirstNumber.transform.localPosition = pos;
        _fortuneWheelItem.SetActive(false);
    }

    private void OnPlayerLevelUp(int level)
    {
        // While a skin unlock is being shown, a plain level-up popup is not started.
        if(_unlockingXpSkin)
        {
            return;
        }
        if (gameObject.activeInHierarchy)
        {
            _levelUpItemGun.gameObject.SetActive(false);
            StartCoroutine(DelayedLevelUpAnim());
        }
    }

    private void OnXPSkinUnlocked(SkinData skin)
    {
        // Set even when the view is inactive, so the next level-up event is still ignored.
        _unlockingXpSkin = true;
        if (gameObject.activeInHierarchy)
        {
            _levelUpItemGun.gameObject.SetActive(true);
            if((SGSkinData)skin == null)
            {
                Debug.LogError("The passed skin data isn't a spinny gun skin data");
            }
            _levelUpItemGun.sprite = ((SGSkinData)skin).sprite;
            StartCoroutine(DelayedLevelUpAnim());
        }
    }

    private IEnumerator DelayedLevelUpAnim()
    {
        _showingLevelUpInfos = true;
        yield return new WaitForSeconds(0.2f);
        _levelUpItem.SetActive(true);
        _levelUpItemAnimator.SetTrigger("Open");
        yield return new WaitForSeconds(1.3f);
        _levelUpItemAnimator.SetTrigger("Close");
        yield return new WaitForSeconds(0.1f);
        _levelUpItem.SetActive(false);
        _showingLevelUpInfos = false;
    }


}

/*
 * Stages the camera, gun, track, god rays and boss visuals in answer to mode changes, stage
 * changes, hits and game over. Start subscribes to static events and finds the scene objects; the
 * mode-change handler sets what is visible for each mode, while stage changes run
 * AnimateStageChange, which hides targets, slides the camera or fades the track in, and only then
 * calls _mode.StartStage. Gun and boss fades are only requested by SetAlphaGun and SetAlphaBoss,
 * which record a start alpha and reset a timer; LateUpdate then steps them every frame. The
 * game-over sequence pauses on a shared barrier at three points.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class StageStaging : MonoBehaviour
{
    /// <summary>
    /// Total time of a normal stage-change camera slide; half goes to sliding out and half to
    /// sliding back in.
    /// </summary>
    public float duration = 1f;

    /// <summary>
    /// Distance the camera slides along its local x during transitions.
    /// </summary>
    public float camOffsetMov = 4.5f;

    /// <summary>
    /// Constructed with a count of 2 in Awake; AnimGameOver waits on it three times, resetting it
    /// after each wait.
    /// </summary>
    public SynchronizationBarrier gameOverBarrier { get; private set; }

	/// <summary>
	/// Gun camera local position used when entering Shop.
	/// </summary>
	public Vector3 storeCameraPosition;
    public ParticleSystem _confettisFx;
    private Shaker _cameraShaker;
    private Transform _camera;
    private Transform _player;
    private Transform _gunCamera;
    private Gun _gun;
    /// <summary>
    /// Assigned in Start from the children of the BossMainItem object, inactive ones included.
    /// </summary>
    public static SGSimpleBossDisplayer _bossScript;
    private GameObject _track;
    private GameObject _godRays;
    private GameObject _boss;
    private Renderer _trackRenderer;
    private SpinnyGunMode _mode;
	/// <summary>
	/// Gun camera local position used in BossSelect and when leaving it.
	/// </summary>
	public Vector3 _bossListBossPosition;
    private Quaternion _initialGunRotation;
    private Vector3 _initialGunScale;
    /// <summary>
    /// Set when a boss stage is announced; the next non-boss stage change consumes it to wait for
    /// the boss view, and game over clears it.
    /// </summary>
    private bool _bossFlag;
    private SGBossView _bossView;
    private Canvas _currencyViewCanvas;
    private Canvas _inGameViewCanvas;
    private Canvas _xpViewCanvas;
    /// <summary>
    /// Kept so the next mode change can stop a shop animation still running.
    /// </summary>
    private IEnumerator _animShopCoroutine;
    private Animator _godRaysAnimators;
    /// <summary>
    /// Gun sprite renderers, fetched again whenever empty or the first is destroyed; the first
    /// one's alpha is the start of every gun fade.
    /// </summary>
    private SpriteRenderer[] _gunRenderer;

    /// <summary>
    /// Used whenever an alpha is falling, for both gun and boss.
    /// </summary>
    [SerializeField]
    private float _gunFadeOutDuration = .08f;

    [SerializeField]
    private float _betweenFadeWaitingDuration = .1f;

    /// <summary>
    /// Used whenever an alpha is rising, for both gun and boss.
    /// </summary>
    [SerializeField]
    private float _gunFadeInDuration = .5f;

    private float _targetAlphaGun = 1f;

    private float _targetAlphaBoss;

    private float _startAlphaGun;

    private float _startAlphaBoss;

    private float _currentTimeAlphaGun;

    private float _currentTimeAlphaBoss;

    /// <summary>
    /// False while a gun fade is in progress; LateUpdate sets it back once every renderer holds the
    /// target alpha.
    /// </summary>
    private bool hasSettedAlpha = true;

    /// <summary>
    /// Set only by the instantiated-boss fade branch of LateUpdate, once its interpolated alpha
    /// equals the target.
    /// </summary>
    private bool hasReachAnimBoss = false;

    private void Awake()
    {
        Input.multiTouchEnabled = false;
        gameOverBarrier = new SynchronizationBarrier(2);
        // Shaken on every target hit.
        _cameraShaker = Camera.main.GetComponent<Shaker>();
    }

    private void Start()
    {
        SpinnyGunMode.onStageChanged += SpinnyGunMode_onStageChanged;
        SpinnyGunMode.onGameOver += SpinnyGunMode_onGameOver;
        MainProcess.onModeChanged += MainProcess_onStateChanged;
        SpinnyGunMode.onNextstage += SpinnyGunMode_onNextStage;
        Target.onHit += Target_onHit;

        _camera = Camera.main.transform;
        _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
        _track = GameObject.FindObjectOfType<Track>().gameObject;
        _trackRenderer = _track.GetComponentInChildren<Renderer>();
        _gun = GameObject.FindGameObjectWithTag("Player").GetComponent<Gun>();
        _player = _gun.transform;
        // Captured before any animation; restored on Home and Shop, and compared in
        // AnimateStageChange to tell whether the gun was already scaled.
        _initialGunRotation = _player.localRotation;
        _initialGunScale = _player.localScale;
        // The track stays hidden until the first stage's intro animation finishes.
        _track.SetActive(false);
        // The gun camera is looked up among the children of the main camera's parent.
        _gunCamera = _camera.parent.Find("GunCamera");
        
        _godRays = GameObject.Find("GodRays");
        _godRaysAnimators = _godRays.GetComponent<Animator>();
        _godRaysAnimators.SetBool("Hide", true);
        _boss = GameObject.Find("BossMainItem");
        if(_boss == null)
        {
            Debug.LogError("No boss found");
        }
        _bossScript = _boss.GetComponentInChildren<SGSimpleBossDisplayer>(true);

		// Copies the main camera's orthographic size to the gun camera once it has changed.
		StartCoroutine(ChangeGunCameraSize(Camera.main, _gunCamera.GetComponent<Camera>()));
		// Initial state: gun fading to fully visible, gun camera at the origin, boss fading to
		// transparent.
		SetAlphaGun(1f);
        SetPositionGunCameraNoAnim(Vector3.zero);
        SetAlphaBoss(0f);
    }

    private void Target_onHit(Target target)
    {
        _cameraShaker.Shake();
    }

	private IEnumerator ChangeGunCameraSize(Camera mainCamera, Camera gunCamera) 
	{
		// Waits frame by frame for as long as the size is exactly 5; if it never changes, the gun
		// camera is never resized.
		while(mainCamera.orthographicSize == 5) { yield return null; }
		gunCamera.orthographicSize = mainCamera.orthographicSize;
	}

    private void MainProcess_onStateChanged(Mode newState, Mode previousState)
    {
        // Handlers for the mode being left run first, so the switch below can override what they
        // set.
        if (previousState.id == (int)CoreMode.GameOver)
        {
            _godRaysAnimators.SetBool("Hide", false);
            SetAlphaGun(1f);
        }
        // Leaving BossSelect resets the boss display to the chosen boss, fades the gun in and the
        // boss out; the gun camera stays at the boss list position until the new mode moves it.
        if (previousState.id == (int)CoreMode.BossSelect)
        {
            _godRaysAnimators.SetBool("Hide", false);
            _bossScript.DeactivateEmote();
            _bossScript.SetBoss(SGBossPage._currentSelectedBoss, null, isBossOnTop: true);
            SetPositionGunCameraNoAnim(_bossListBossPosition);
            SetAlphaGun(1f);
            SetAlphaBoss(0f);
        }
        // Leaving gameplay removes fever muzzle particles, hides the track and stops gun
        // particles.
        if (previousState.id == (int)CoreMode.Gameplay)
        {
            _gun.DeleteFeverMuzzleParticles();
            _track.SetActive(false);
            _gun.SetParticleStopPlay();
        }

        
        
        // On every transition the confetti stops and any running shop animation is cut short.
        _confettisFx.Stop();
        EndCoroutine(_animShopCoroutine);

		// Only Shop uses a non-zero destination, so Home always puts the gun camera back at the
		// origin.
		Vector3 dst = Vector3.zero;
		if (newState.id == (int)CoreMode.Shop) 
		{	
			dst = storeCameraPosition;
		}

		switch (newState.id)
        {
            case (int)CoreMode.Home:
                // Undoes the scale and rotation that AnimTracks may have applied.
                _player.localRotation = _initialGunRotation;
                _player.localScale = _initialGunScale;
                _player.gameObject.SetActive(true);
				SetPositionGunCameraNoAnim(dst);
                SetAlphaGun(1f);
                _godRaysAnimators.SetBool("Hide", true);
                break;
            case (int)CoreMode.Shop:
                _godRaysAnimators.SetBool("Hide", false);
                GodRaysHandler.ColorGodray(SkinManager.instance.GetSelectedSkin("Gun"));
                _player.localRotation = _initialGunRotation;
                _player.localScale = _initialGunScale;
                _player.gameObject.SetActive(true);
                // Coming from gameplay skips the fade-out step in AnimShop.
                _animShopCoroutine = AnimShop(dst, previousState.id == (int)CoreMode.Gameplay);
                StartCoroutine(_animShopCoroutine);
                break;
            case (int)CoreMode.Gameplay:
                _godRaysAnimators.SetBool("Hide", true);
                // A zero duration makes CameraAnim snap the camera x to 0 at once, undoing any
                // offset left by a slide.
                StartCoroutine(CameraAnim(_camera.localPosition.x, 0, 0f));
                _gun.InitFeverMuzzleParticles();
                break;
            case (int)CoreMode.GameOver:
            case (int)CoreMode.Initialisation:
            case (int)CoreMode.PauseSettings:
                _godRaysAnimators.SetBool("Hide", true);
                // Only the gun fades out; the camera position is left as it is.
                SetAlphaGun(0f);
                break;
            case (int)CoreMode.BossSelect:
                _godRaysAnimators.SetBool("Hide", false);
                _bossScript.SetBoss(SGBossPage._currentSelectedBoss, null, isBossOnTop: true);
                GodRaysHandler.ColorGodray(SGBossPage._currentSelectedBoss);
                SetPositionGunCameraNoAnim(_bossListBossPosition);
                // Gun fades out while the selected boss fades in at the boss list position.
                SetAlphaGun(0f);
                SetAlphaBoss(1f);
                break;
            default:
                break;
        }
    }

    private void SpinnyGunMode_onGameOver(bool isNewBestScore)
    {
        // Cleared so the next stage change does not wait for a boss view.
        _bossFlag = false;
        StartCoroutine(AnimGameOver());
    }

    private void SpinnyGunMode_onNextStage()
    {
        _player.transform.localRotation = Quaternion.identity;
    }

    private void SpinnyGunMode_onStageChanged(int stage, bool isBoss, int neededHit, bool isBossHard, bool isFirstStage)
    {
        // Only ever raised here; the flag is consumed later by AnimateStageChange.
        if (isBoss) _bossFlag = true;
        StartCoroutine(AnimateStageChange(stage, isBoss));
    }

    /// <summary>
    /// Moves only the camera's local x from start to end; it uses unscaled time, so it runs
    /// regardless of Time.timeScale.
    /// </summary>
    private IEnumerator CameraAnim(float start, float end, float cameraMoveDuration)
    {
        Vector3 cameraPosition = _camera.localPosition;
		// A zero or negative duration skips the loop, which also avoids dividing by zero.
		if (cameraMoveDuration > 0)
		{
		    for (float t = 0; t <= cameraMoveDuration; t += Time.unscaledDeltaTime)
		    {
		        cameraPosition.x = Mathf.Lerp(start, end, t / cameraMoveDuration);
		        _camera.localPosition = cameraPosition;
		        yield return null;
		    }
		}
        // The loop can end before t reaches the duration, so the end value is set exactly here.
        cameraPosition.x = end;
        _camera.localPosition = cameraPosition;
    }

    private IEnumerator AnimGameOver()
    {
        // Each pair waits for the barrier to be reached and then for it to be emptied and reset,
        // so the same barrier serves the next wait.
        yield return gameOverBarrier;
        yield return gameOverBarrier.WaitForAllToLeaveAndReset();

        SetAlphaGun(0f);

        _gun.SetParticleStopPlay();
        // The camera is left at camOffsetMov; entering gameplay later snaps it back to 0.
        yield return CameraAnim(0, camOffsetMov, .3f);
        _track.SetActive(false);

        _player.gameObject.SetActive(false);
        // The gun is already inactive, so its alpha is restored for the next time it is shown.
        SetAlphaGun(1f);

        yield return gameOverBarrier;
        yield return gameOverBarrier.WaitForAllToLeaveAndReset();

        yield return gameOverBarrier;
        yield return gameOverBarrier.WaitForAllToLeaveAndReset();

        // Confetti and sound play only after the third barrier wait.
        _confettisFx.Play();
        SoundManager.instance.PlaySfx("SFX_Smurf_Free_Iconic", true, 1);
    }

    private IEnumerator AnimateStageChange(int stage, bool isBoss)
    {
        // Fever animation stays paused for the whole transition and resumes just before the stage
        // starts.
        FeverManager.instance.SetPauseFeverAnimationChangeStage(true);

        // Stages above 1 animate between stages; stage 1 or lower plays the track intro instead.
        if (stage > 1)
        {
            List<Target> targets = _mode.spawnedTargets;

            // Current targets are hidden before the camera moves, so they do not appear during the
            // slide.
            for (int cptTarget = 0; cptTarget < targets.Count; cptTarget++)
            {
                targets[cptTarget].gameObject.SetActive(false);
            }

            if (isBoss)
            {
                // Waits 0.7 s in total before the camera slides out.
                yield return new WaitForSeconds(0.6f);

                yield return new WaitForSeconds(.1f);

                yield return CameraAnim(0, camOffsetMov, .3f);
                // The main camera is switched off and the track renderer hidden for 2.65 s.
                _camera.gameObject.SetActive(false);
                _trackRenderer.enabled = false;

                yield return new WaitForSeconds(2.65f);

                _trackRenderer.enabled = true;
                // Fades the track back in without touching the gun or its parent.
                yield return AnimTracks(false, false);

                yield return new WaitForSeconds(.2f);

                for (int cptTarget = 0; cptTarget < targets.Count; cptTarget++)
                {
                    targets[cptTarget].gameObject.SetActive(true);
                }

                _camera.gameObject.SetActive(true);
                // Slides back in from the opposite side, since the camera starts at -camOffsetMov.
                yield return CameraAnim(-camOffsetMov, 0, .3f);
            }
            else
            {
                //Wait Appear boss
                if (_bossFlag)
                {
                    _bossFlag = false;

                    // HUD canvases stay hidden for at least 2 s and until the boss view has
                    // finished closing.
                    HideInGameCanvas();

                    if (_bossView == null)
                    {
                        _bossView = ViewManager.instance.GetView<SGBossView>();
                    }

                    yield return new WaitForSeconds(2);

                    while (_bossView.isClosing)
                    {
                        yield return null;
                    }

                    ShowInGameCanvas();
                }
                else
                {
                    yield return new WaitForSeconds(.5f);
                }

                // With duration 1, this slide takes 0.5 s, the targets reappear while the camera
                // is off to the side, and the slide back takes another 0.5 s.
                yield return CameraAnim(0, camOffsetMov, duration * .5f);

                for (int cptTarget = 0; cptTarget < targets.Count; cptTarget++)
                {
                    targets[cptTarget].gameObject.SetActive(true);
                }

                yield return CameraAnim(-camOffsetMov, 0, duration * .5f);
            }
        }
        else
        {
            // The track object stays inactive during the intro; only its renderer is faded in.
            _track.SetActive(false);
            

            // Scale still equal to its initial value means AnimTracks has not scaled the gun yet,
            // so the gun is scaled and rotated along with the fade.
            if (_player.transform.localScale == _initialGunScale) //si on arrive du menu
            {
                yield return new WaitForSeconds(.3f);
                yield return AnimTracks(true, true);
            }
            else // si on arrive d'un game over ou d'une autre partie
            {
                yield return new WaitForSeconds(.4f);
                yield return AnimTracks(false, true);
            }


            _track.SetActive(true);
            // Puts the renderer back under the track after AnimTracks detached it.
            _trackRenderer.transform.SetParent(_track.transform);
        }

        FeverManager.instance.SetPauseFeverAnimationChangeStage(false);
        // The stage starts only after the whole transition has finished.
        _mode.StartStage();
    }

    /// <summary>
    /// Fades the track material alpha from 0 to 1 over about 0.3 s of unscaled time, optionally
    /// scaling the gun to one and rotating it to 90 degrees on z.
    /// </summary>
    private IEnumerator AnimTracks(bool animPlayer, bool setParent)
    {
        

        if (setParent)
        {
            // Here _track is inactive, and a renderer under an inactive object is not drawn, so
            // its transform is detached for the fade.
            _trackRenderer.transform.SetParent(null);
        }

        Color c = _trackRenderer.material.color;
        Quaternion rotationWanted = Quaternion.Euler(0, 0, 90);

        // t grows by deltaTime / 0.3; at 60 fps each step is about 0.056, so the fade takes about
        // 18 frames.
        for (float t = 0; t <= 1f; t += Time.unscaledDeltaTime / .3f)
        {
            if (animPlayer)
            {
                _player.transform.localScale = Vector3.Lerp(_initialGunScale, Vector3.one, t);
                _player.transform.localRotation = Quaternion.Slerp(_initialGunRotation, rotationWanted, t);
            }
            c.a = t;
            _trackRenderer.material.color = c;
            yield return null;
        }

        // The last loop step leaves t below 1, so the final values are set exactly.
        c.a = 1;
        _trackRenderer.material.color = c;

        if (animPlayer)
        {
            _player.transform.localScale = Vector3.one;
            _player.transform.localRotation = rotationWanted;
        }
    }

    private IEnumerator AnimShop(Vector3 dst, bool fromGameplay)
    {
        // Waits one frame before doing anything.
        yield return null;

		if (!fromGameplay)
        {
            SetAlphaGun(0f);
            // The 0.1 s wait outlasts the 0.08 s fade-out, so the gun is hidden before the camera
            // jumps.
            yield return new WaitForSeconds(_betweenFadeWaitingDuration);
        }
        
        SetPositionGunCameraNoAnim(dst);
        SetAlphaGun(1f);

    }

    private void SetPositionGunCameraNoAnim(Vector3 dst)
    {
        _gunCamera.localPosition = dst;
    }

    /// <summary>
    /// Only requests a fade; LateUpdate does the stepping. Exactly 1 or 0 also switches the extra
    /// gun particles on or off, and other values leave them alone.
    /// </summary>
    private void SetAlphaGun(float target, bool specialBehaviourFever = true)
    {
        if(specialBehaviourFever)
        {
            if (target == 1f)//appear
            {
                _gun.SetAdditionnalParticulesPlay(true);
            }
            else if (target == 0f)//disappear
            {
                _gun.SetAdditionnalParticulesPlay(false);
            }
        }
        _targetAlphaGun = target;
        
        if(_gunRenderer == null || _gunRenderer.Length == 0 || _gunRenderer[0] == null)
        {
            _gunRenderer = _player.GetComponentsInChildren<SpriteRenderer>(true);
        }
        if(_gunRenderer == null || _gunRenderer.Length == 0 || _gunRenderer[0] == null)
        {
            Debug.LogError("No gun");
            // Returns before the fade is started, although the target has already been changed.
            return;
        }
        
        // The start alpha is taken from the first renderer only, and it applies to every renderer.
        _startAlphaGun = _gunRenderer[0].color.a;
        _currentTimeAlphaGun = 0f;
        hasSettedAlpha = false;
    }

    private void SetAlphaBoss(float target)
    {
        _targetAlphaBoss = target;
        
        // Start alpha comes from the instantiated boss's first sprite; if that boss has no
        // sprites, the previous start alpha is kept.
        if(_bossScript.bossInstantiated != null)
        {
            var bossSprites = _bossScript.bossInstantiated.GetComponentsInChildren<SpriteRenderer>();
            if(bossSprites.Length > 0)
            {
                _startAlphaBoss = bossSprites[0].color.a;
            }
        }
        else
        {
            _startAlphaBoss = _bossScript._bossSprite.color.a;
        }
        _currentTimeAlphaBoss = 0f;
        hasReachAnimBoss = false;
    }

    private void LateUpdate()
    {
        // Default duration, replaced below by the fade-in or fade-out time depending on direction.
        float fadeDuration = 0.5f;
        if (_gunRenderer == null || _gunRenderer.Length == 0 || _gunRenderer[0] == null)
        {
            _gunRenderer = _player.GetComponentsInChildren<SpriteRenderer>(true);
        }

        if (!hasSettedAlpha)
        {
            hasSettedAlpha = true;
            foreach (SpriteRenderer renderer in _gunRenderer)
            {
                if (renderer != null)
                {
                    // Renderers already at the target are skipped; if every renderer matches, the
                    // fade ends on this pass.
                    if (renderer.color.a != _targetAlphaGun)
                    {
                        hasSettedAlpha = false;
                        if (renderer.color.a > _targetAlphaGun)
                        {
                            fadeDuration = _gunFadeOutDuration;
                        }
                        else
                        {
                            fadeDuration = _gunFadeInDuration;
                        }
                        // Mathf.Lerp clamps its fraction, so once elapsed time passes the
                        // duration, a equals the target. For example, a fade-out from 1 after 0.04
                        // s of 0.08 s gives 0.5.
                        float a = Mathf.Lerp(_startAlphaGun, _targetAlphaGun, _currentTimeAlphaGun / fadeDuration);

                        renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, a);
                        // A renderer is disabled only at exactly zero alpha and enabled again at
                        // any other value.
                        if (a == 0f && renderer.enabled == true)
                        {
                            renderer.enabled = false;
                        }
                        else if (renderer.enabled == false)
                        {
                            renderer.enabled = true;
                        }

                    }
                }
            }
            // Advances by scaled Time.deltaTime, so this fade follows Time.timeScale.
            _currentTimeAlphaGun += Time.deltaTime;
        }

        // The first boss sprite alone decides whether the fade is still running and in which
        // direction.
        if (!hasReachAnimBoss && _bossScript != null && _bossScript.bossInstantiated != null)
        {
            var bossSprites = _bossScript.bossInstantiated.GetComponentsInChildren<SpriteRenderer>(true);

            if (bossSprites.Length > 0)
            {
                if (bossSprites[0].color.a != _targetAlphaBoss)
                {
                    if (bossSprites[0].color.a > _targetAlphaBoss)
                    {
                        fadeDuration = _gunFadeOutDuration;
                    }
                    else
                    {
                        fadeDuration = _gunFadeInDuration;
                    }

                    float valueBetween0and1 = _currentTimeAlphaBoss / fadeDuration;
                    float a = Mathf.Lerp(_startAlphaBoss, _targetAlphaBoss, valueBetween0and1);

                    if (a == _targetAlphaBoss)
                    {
                        hasReachAnimBoss = true;
                    }

                    // The animator and child particle systems run only at full alpha and are off
                    // for the rest of the fade.
                    Animator anim = _bossScript.bossInstantiated.GetComponent<Animator>();
                    if (anim != null)
                    {
                        if (a == 1f && anim.enabled == false)
                        {
                            anim.enabled = true;
                        }
                        else if (a != 1f && anim.enabled == true)
                        {
                            anim.enabled = false;
                        }
                    }

                    ParticleSystem[] _particleSystems = _bossScript.bossInstantiated.GetComponentsInChildren<ParticleSystem>(true);

                    foreach (ParticleSystem p in _particleSystems)
                    {
                        if (a == 1f && p.gameObject.activeSelf == false)
                        {
                            p.gameObject.SetActive(true);
                        }
                        else if (a != 1f && p.gameObject.activeSelf == true)
                        {
                            p.gameObject.SetActive(false);
                        }
                    }


                    // Fading out, or having no stored alphas, gives every sprite the same alpha;
                    // otherwise each sprite fades from the shared start toward its own stored
                    // alpha.
                    if (_targetAlphaBoss == 0f || _bossScript.normalAlphaColorsSpritesBoss.Count == 0)
                    {
                        foreach (SpriteRenderer renderer in bossSprites)
                        {
                            renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, a);
                        }
                    }
                    else
                    {
                        foreach (SpriteRenderer renderer in bossSprites)
                        {
                            if (_bossScript.normalAlphaColorsSpritesBoss.ContainsKey(renderer))
                            {
                                float targetNormalBossAlpha = _bossScript.normalAlphaColorsSpritesBoss[renderer];
                                float a2 = Mathf.Lerp(_startAlphaBoss, targetNormalBossAlpha, valueBetween0and1);
                                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, a2);
                            }
                            else 
                            {
                                // Sprites without a stored alpha are logged and use the shared
                                // value.
                                Debug.LogError("No key " + renderer);
                                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, a);
                            }
                            
                        }
                    }
                    

                    _currentTimeAlphaBoss += Time.deltaTime;
                }
            }
        }
        else
        {
            // Runs whenever the branch above does not: no instantiated boss, or its fade has
            // already reached its target.
            if (_bossScript != null && _bossScript._bossSprite != null)
            {
                if (_bossScript._bossSprite.color.a != _targetAlphaBoss)
                {
                    if (_bossScript._bossSprite.color.a > _targetAlphaBoss)
                    {
                        fadeDuration = _gunFadeOutDuration;
                    }
                    else
                    {
                        fadeDuration = _gunFadeInDuration;
                    }
                    float a = Mathf.Lerp(_startAlphaBoss, _targetAlphaBoss, _currentTimeAlphaBoss / fadeDuration);
                    
                    _bossScript._bossSprite.color = new Color(_bossScript._bossSprite.color.r, _bossScript._bossSprite.color.g, _bossScript._bossSprite.color.b, a);
                    // The question mark sprite, when set, fades and toggles together with the boss
                    // sprite.
                    if (_bossScript._questionMarkSprite != null)
                    {
                        _bossScript._questionMarkSprite.color = new Color(_bossScript._questionMarkSprite.color.r, _bossScript._questionMarkSprite.color.g, _bossScript._questionMarkSprite.color.b, a);
                    }
                    if (a == 0f && _bossScript._bossSprite.enabled == true)
                    {
                        if (_bossScript._questionMarkSprite != null)
                            _bossScript._questionMarkSprite.enabled = false;
                        _bossScript._bossSprite.enabled = false;
                    }
                    else if(_bossScript._bossSprite.enabled == false)
                    {
                        if (_bossScript._questionMarkSprite != null)
                            _bossScript._questionMarkSprite.enabled = true;
                        _bossScript._bossSprite.enabled = true;
                    }

                        _currentTimeAlphaBoss += Time.deltaTime;
                }
            }
        }
    }

    private void EndCoroutine(IEnumerator coroutine)
    {
        if (coroutine != null)
        {
            // A null coroutine, such as before any shop visit, is ignored.
            StopCoroutine(coroutine);
        }
    }

    private void HideInGameCanvas()
    {
        // Each canvas is looked up once from its view and cached for both hide and show.
        if (_currencyViewCanvas == null)
        {
            _currencyViewCanvas = ViewManager.instance.GetView<SGCurrencyView>().GetComponent<Canvas>();
        }
        _currencyViewCanvas.enabled = false;

        if (_inGameViewCanvas == null)
        {
            _inGameViewCanvas = ViewManager.instance.GetView<SpinnyGun.SGInGameView>().GetComponent<Canvas>();
        }
        _inGameViewCanvas.enabled = false;

        if (_xpViewCanvas == null)
        {
            _xpViewCanvas = ViewManager.instance.GetView<SGXpView>().GetComponent<Canvas>();
        }
        _xpViewCanvas.enabled = false;
    }

    private void ShowInGameCanvas()
    {
        if (_currencyViewCanvas == null)
        {
            _currencyViewCanvas = ViewManager.instance.GetView<SGCurrencyView>().GetComponent<Canvas>();
        }
        _currencyViewCanvas.enabled = true;

        if (_inGameViewCanvas == null)
        {
            _inGameViewCanvas = ViewManager.instance.GetView<SpinnyGun.SGInGameView>().GetComponent<Canvas>();
        }
        _inGameViewCanvas.enabled = true;

        if (_xpViewCanvas == null)
        {
            _xpViewCanvas = ViewManager.instance.GetView<SGXpView>().GetComponent<Canvas>();
        }
        _xpViewCanvas.enabled = true;
    }
}

/*
 * Drives a spinning 2D gun: it clones the selected skin's GunData prefab as a child, reads presses
 * and releases of the Fire1 button while spinning, and fires either single shots or rpm-paced
 * bursts through a coroutine. Each shot takes a bullet from the pool, adds a torque impulse to the
 * Rigidbody2D, and plays muzzle effects, sound and haptics. FixedUpdate keeps a minimum spin once
 * a shot has been taken. Fever state arrives through static events from SpinnyGunMode and
 * FeverManager and switches the bullet type and the muzzle particle systems. Ammo and shot counts
 * go out through static events that every Gun instance shares.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TORDATRA.TelbetorStarterKit;

public class Gun : MonoBehaviour
{
    /// <summary>
    /// Button polled in Update: a press starts a shot or a burst, and a release ends the burst.
    /// </summary>
    private const string INPUT_NAME = "Fire1";

    [SerializeField] private GunData[] _guns;
    /// <summary>
    /// Set in Awake from SkinManager and replaced on each skin selection; its gunData is the prefab
    /// that gets equipped, and its specialKnifeType is passed to every launched bullet.
    /// </summary>
    public SGSkinData selectedSkinData;

    /// <summary>
    /// The cloned child instance of the equipped GunData prefab, not the prefab itself; EquipGun
    /// destroys it when switching guns.
    /// </summary>
    protected GunData _currentGun;
    protected Rigidbody2D _rigidbody;
    /// <summary>
    /// Local rotation captured in Awake; Clear restores it and VibrateGun returns to it.
    /// </summary>
    protected Quaternion _initialRotation;
    /// <summary>
    /// Minimum angular velocity that FixedUpdate enforces while _firstShotFlag is set.
    /// </summary>
    [SerializeField] private float _baseSpinSpeed = 5f;

    private int _ammo;
    private int _firedBulletCount;
    private bool _isSpinning;
    private bool _isFiring;
    private Coroutine _firingCoroutine;
    /// <summary>
    /// While true, FixedUpdate holds the spin at or above _baseSpinSpeed; each accepted press and
    /// StopSpin(false) set it, and StopSpin(true) clears it.
    /// </summary>
    private bool _firstShotFlag;

    private bool _canFire = true;
    /// <summary>
    /// Reads the equipped gun, so it is only valid after EquipGun has run in Awake; values of 0 or
    /// below turn off the ammo check in Fire.
    /// </summary>
    public int capacity { get { return _currentGun.capacity; } }
    public int ammo { // Current loaded bullet count
        get { return _ammo; }
        set
        {
            // Clamped at zero, so a Reload with capacity -1 stores 0; every assignment raises
            // onAmmoChanged, even when the value does not change.
            _ammo = Mathf.Max(value, 0);
            onAmmoChanged?.Invoke(_ammo);
        }
    }
    public GunData equippedGun { get { return _currentGun; } }

    
    //Fever
    [SerializeField] private int _feverLevelToFireFeverBullet = 3;
    /// <summary>
    /// With the defaults, level 2 starts the FeverInit first-step particles and level 3 also
    /// switches to fever bullets and the main fever particles.
    /// </summary>
    [SerializeField] private int _feverLevelFirstFX = 2;
    private bool _shouldFireFeverBullet;
    public bool shouldFireFeverBullet { get { return _shouldFireFeverBullet; } }
    /// <summary>
    /// Filled once by InitFeverMuzzleParticles and left null when the gun has no fever muzzle
    /// object, which every fever method checks.
    /// </summary>
    private ParticleSystem _feverMuzzleParticles;

    /// <summary>
    /// Holds at most one system, the first child tagged FeverInit under the fever muzzle object.
    /// </summary>
    List<ParticleSystem> _feverMuzzleParticlesFirstStep = new List<ParticleSystem>();

    /// <summary>
    /// World position captured in Awake and passed to VibrateGun as the rest position.
    /// </summary>
    protected Vector3 _initialPositionGun = Vector3.zero;
    public void canFire(bool fire)
    {
        _canFire = fire;
    }
    public bool canFire()
    {
        return _canFire;
    }
    /// <summary>
    /// Extra block on firing, checked by IsFireForbidden alongside _canFire; EquipGun resets it to
    /// false.
    /// </summary>
    private bool _specificGunCooldown;
    public void specificGunCooldown(bool result)
    {
        _specificGunCooldown = result;
    }

    /// <summary>
    /// Static, so listeners hear from every Gun instance; the int is the new clamped ammo count.
    /// </summary>
    public static event System.Action<int> onAmmoChanged;
    /// <summary>
    /// Raised only for shots with missionLogic and carries the running count since the last Reload.
    /// </summary>
    public static event System.Action<int> onInGameFire;
    public static event System.Action onFire;

    /// <summary>
    /// Fetched in Start; until then IsFireForbidden skips the pause check.
    /// </summary>
    private SpinnyGunMode _mode;
    public bool isSpinning { get { return _isSpinning; } }

    /// <summary>
    /// Fire bullets once without changing turnrate.
    /// Use this for shop demos only..
    /// </summary>
    public void OverrideGunShot()
    {
        if (_currentGun == null)
        {
            Debug.LogError("No gun");
            return;
        }
        // Ammo, spin and mission logic are off, so the shot spends no ammo and adds no torque, yet
        // it still shakes the gun and obeys IsFireForbidden. An rpm of 0 or below fires once,
        // while a positive rpm starts a burst that runs until StopFiring, StopSpin or Clear resets
        // _isFiring or firing becomes forbidden.
        if (_currentGun.rpm <= 0)
        {
            Fire(false, false, false, true, _currentGun.impactSoundOnShop);
        }
        else
        {
            // Only one burst coroutine runs at a time; the stopped one never reaches its
            // StopSpin-free StopSound call.
            if (_firingCoroutine != null)
                StopCoroutine(_firingCoroutine);
            _firingCoroutine = StartCoroutine(StartFiring(false, false, false, true, _currentGun.impactSoundOnShop));
        }
    }
    public void StopFiring()
    {
        // The burst loop sees this after its current wait, ends, and stops any looping fire sound.
        _isFiring = false;
    }

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
        // Captured before any spin or vibration moves the gun; later resets return to these
        // values.
        _initialRotation = transform.localRotation;
        _initialPositionGun = transform.position;
        selectedSkinData = SkinManager.instance.GetSelectedSkin("Gun") as SGSkinData;
        // The rigidbody must be fetched first, because EquipGun writes its angularDrag.
        EquipGun(selectedSkinData.gunData, false);
        // Each subscription is undone in OnDestroy, so a destroyed gun stops receiving these
        // static events.
        SkinManager.onSkinSelected += OnGunSelected;
        SpinnyGunMode.onEnterFieverMode += OnEnterFieverMode;
        SpinnyGunMode.onExitFieverMode += OnExitFieverMode;
        FeverManager.onStreakIncreased += OnStreakIncreased;
        FeverManager.onStreakEnded += OnStreakEnded;
    }

    private void OnDestroy()
    {
        SkinManager.onSkinSelected -= OnGunSelected;
        SpinnyGunMode.onEnterFieverMode -= OnEnterFieverMode;
        SpinnyGunMode.onExitFieverMode -= OnExitFieverMode;
        FeverManager.onStreakIncreased -= OnStreakIncreased;
        FeverManager.onStreakEnded -= OnStreakEnded;
    }

    /// <summary>
    /// Fever particle start lifetimes indexed by streak level; levels 0 to 2 give 0, which takes
    /// the SetFever branch that sets no lifetime on the main system.
    /// </summary>
    private List<float> lifeTimesStreakParticle = new List<float>() { 0, 0, 0, 0.2f, 0.4f, 0.6f };
    private int _currentStreakIndex = 0;
    private void UpdateFever()
    {
        // Mathf.Lerp clamps its factor to 0..1, so the lifetime fades from the table value to 0 as
        // the time since the last streak increase goes from 0 to 1, then stays 0; for example,
        // index 4 gives 0.4 at first and 0.2 halfway.
        float lifeTimeToSet = Mathf.Lerp(lifeTimesStreakParticle[_currentStreakIndex], 0, FeverManager.instance.GetTimeSinceLastStreakIncreased());
        SetFever(lifeTimeToSet, _currentStreakIndex);
    }

    private void OnStreakEnded()
    {
        _currentStreakIndex = 0;
        UpdateFever();
        // Reset after the update so the next SetFever call is never skipped as a duplicate.
        lastFeverLifetime = -1;
    }

    private void OnStreakIncreased(int currentStreakIndex)
    {
        _currentStreakIndex = currentStreakIndex;
        // Clamped into the table range 0..5, so any larger streak reuses the last entry.
        if(_currentStreakIndex < 0)
        {
            _currentStreakIndex = 0;
        }else if(_currentStreakIndex > lifeTimesStreakParticle.Count - 1)
        {
            _currentStreakIndex = lifeTimesStreakParticle.Count - 1;
        }
        UpdateFever();
    }
    private float lastFeverLifetime = -1;
    private void SetFever(float lifetime, int feverLevel)
    {
        float delta = 0.001f;
        // From level 3 the lifetime never drops below 0.001, so the main fever particles keep
        // playing at the shortest lifetime instead of taking the zero branch.
        if(lifetime < delta && feverLevel > 2)
        {
            lifetime = delta;
        }

        // UpdateFever runs every frame during gameplay, so repeated identical values skip the
        // particle calls.
        if (lifetime == lastFeverLifetime)
            return;
        lastFeverLifetime = lifetime;

        ParticleSystem partSys = _feverMuzzleParticles;
        if (partSys == null)
            return;
        // A zero lifetime changes nothing on the main system; it only ensures that every
        // first-step system plays when both the main system and the first FeverInit system are
        // playing.
        if (lifetime == 0)
        {
            if (partSys.isPlaying)
            {
                bool initFeverParticlePlaying = _feverMuzzleParticlesFirstStep.Count > 0 && _feverMuzzleParticlesFirstStep[0].isPlaying;
                if (initFeverParticlePlaying)
                {
                    foreach (var particSys in _feverMuzzleParticlesFirstStep)
                    {
                        if (!particSys.isPlaying)
                        {
                            particSys.Play();
                        }
                    }
                }
            }
        }
        else
        {
            if (!partSys.isPlaying)
            {
                partSys.Play();
            }
            var main = partSys.main;
            // The new start lifetime applies to particles emitted from now on.
            main.startLifetime = lifetime;
        }

    }

    protected virtual void OnGunSelected(SkinData selectedSkin, string skinCategory)
    {
        selectedSkinData = selectedSkin as SGSkinData;
        // Reloads because the new gun's capacity may differ; when the same prefab name is already
        // equipped, EquipGun returns early and no reload happens.
        EquipGun(selectedSkinData.gunData, true);
    }

    private void Start()
    {
        _mode = MainProcess.instance.GetMode<SpinnyGunMode>();
        // Runs after Awake's EquipGun, so the first load uses the equipped gun's capacity.
        Clear();
    }

    private void OnDisable()
    {
        // Destroys every child object that carries a ParticlesDestroyer component.
        foreach (var dest in GetComponentsInChildren<ParticlesDestroyer>())
        {
            Destroy(dest.gameObject);
        }
        // Guns with continuous FX keep one reusable muzzle object, which is only hidden here and
        // reactivated by the next Fire.
        if (equippedGun != null && !equippedGun.oneShotFX)
        {
            if (particules != null && particules.activeSelf)
            {
                particules.SetActive(false);
            }
        }
    }

    public void StartSpin()
    {
        _isSpinning = true;
    }

    public void StopSpin(bool stopVelocity = false)
    {
        _isSpinning = false;
        _isFiring = false;
        // StopSpin() keeps the minimum spin from FixedUpdate, while StopSpin(true) drops it so the
        // gun can slow down.
        _firstShotFlag = !stopVelocity;
    }

    private void OnEnterFieverMode(int feverLevel)
    {
        // Each threshold is checked separately, so level 3 starts both the first-step and the main
        // fever particles.
        if (feverLevel >= _feverLevelFirstFX)
        {
            foreach(var fx in _feverMuzzleParticlesFirstStep)
            {
                if (!fx.isPlaying)
                {
                    fx.Play();
                }
            }
        }

        if (feverLevel >= _feverLevelToFireFeverBullet)
        {
            _shouldFireFeverBullet = true;
            if (_feverMuzzleParticles != null && !_feverMuzzleParticles.isPlaying)
            {
                _feverMuzzleParticles.Play();
            }
        }
    }

    private void OnExitFieverMode(int fieverLevel)
    {
        _shouldFireFeverBullet = false;
        if (_feverMuzzleParticles != null && _feverMuzzleParticles.isPlaying)
        {
            _feverMuzzleParticles.Stop(true);
        }
        foreach(var fx in _feverMuzzleParticlesFirstStep)
        {
            // Stop(true) also stops child particle systems.
            fx.Stop(true);
        }
    }

    public void InitFeverMuzzleParticles()
    {
        // The main fever system is cached once and not replaced on later calls.
        if (_feverMuzzleParticles == null && _currentGun.feverMuzzleParticles != null)
        {
            _feverMuzzleParticles = _currentGun.feverMuzzleParticles.GetComponent<ParticleSystem>();
        }

        _feverMuzzleParticlesFirstStep.Clear();
        if (_currentGun.feverMuzzleParticles != null)
        {
            foreach (Transform tr in _currentGun.feverMuzzleParticles.transform)
            {
                // Only the first child tagged FeverInit is taken before the loop stops.
                if(tr.tag == "FeverInit")
                {
                    _feverMuzzleParticlesFirstStep.Add(tr.GetComponent<ParticleSystem>());
                    break;
                }
            }
        }
        // Turns on the per-frame UpdateFever calls in Update.
        isInGameplay = true;
        foreach (var parti in _feverMuzzleParticlesFirstStep)
        {
            parti.gameObject.SetActive(true);
        }
        if (_feverMuzzleParticles != null)
        {
            _feverMuzzleParticles.gameObject.SetActive(true);
        }
    }
    public void DeleteFeverMuzzleParticles()
    {
        // Stops the per-frame fever update before hiding the particle objects.
        isInGameplay = false;
        if (_feverMuzzleParticles != null)
        {
            _feverMuzzleParticles.gameObject.SetActive(false);
        }
        foreach (var parti in _feverMuzzleParticlesFirstStep)
        {
            parti.gameObject.SetActive(false);
        }
    }
    public void SetParticlePlayIfShould()
    {
        isInGameplay = true;
        // Restores only what SetParticleStopPlay recorded as playing, so the two are called as a
        // pair, with the stop call first.
        if (saveFeverParticleInitPlay)
        {
            foreach (var fx in _feverMuzzleParticlesFirstStep)
            {
                if (!fx.isPlaying)
                {
                    fx.Play();
                }
            }
        }
        if (_feverMuzzleParticles != null)
        {
            if (saveFeverParticlePlay && !_feverMuzzleParticles.isPlaying)
            {
                _feverMuzzleParticles.Play();
            }
        }
    }

    public void SetParticleStopPlay()
    {
        isInGameplay = false;
        if (_feverMuzzleParticlesFirstStep.Count > 0)
        {
            // The whole first-step group is judged by its first entry.
            saveFeverParticleInitPlay = _feverMuzzleParticlesFirstStep[0].isPlaying;
            foreach (var fx in _feverMuzzleParticlesFirstStep)
            {
                if (fx.isPlaying)
                {
                    fx.Stop();
                }
            }
        }
        if (_feverMuzzleParticles != null)
        {
            saveFeverParticlePlay = _feverMuzzleParticles.isPlaying;
            if (_feverMuzzleParticles.isPlaying)
            {
                _feverMuzzleParticles.Stop();
            }
        }
    }

    public void SetAdditionnalParticulesPlay(bool shouldPlay)
    {
        // Plays or stops every extra particle system listed on the equipped gun; before a gun is
        // equipped it does nothing.
        if(_currentGun != null && _currentGun._additionnalFX != null)
        {
            foreach(var part in _currentGun._additionnalFX)
            {
                if (shouldPlay)
                {
                    part.Play();
                }
                else
                {
                    part.Stop();
                }
            }
        }
    }

    

    private bool saveFeverParticlePlay;
    private bool saveFeverParticleInitPlay;
    private Coroutine routineFX;
    /// <summary>
    /// The single reusable muzzle effect instance for guns whose oneShotFX is false.
    /// </summary>
    private GameObject particules;

    /// <summary>
    /// Stops each child system but leaves the object active, so the next shot can replay them.
    /// </summary>
    IEnumerator StopFX(float waitSeconds)
    {
        yield return new WaitForSeconds(waitSeconds);
        if (particules != null)
        {
            foreach (var fxs in particules.GetComponentsInChildren<ParticleSystem>())
            {
                if (fxs.isPlaying)
                {
                    fxs.Stop();
                }
            }
        }
    }

    private bool IsFireForbidden()
    {
        // A shot is refused after canFire(false), while the gun-specific cooldown is set, or while
        // the mode is paused.
        if (!_canFire || _specificGunCooldown)
        {
            return true;
        }
        if (_mode != null && _mode.isPaused)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Fire the bullet at the current position and rotation of the gun's muzzle.
    /// </summary>
    public void Fire(bool ammoLogic = true, bool spinLogic = true, bool missionLogic = true, bool vibrateGun = false, bool forceSoundImpact = false)
    {
        if (IsFireForbidden())
        {
            return;
        }
        if (ammoLogic)
        {
            // Capacity above 0 means limited ammo: with 5 loaded a shot leaves 4, and at 0 the
            // shot is refused. Capacity 0 or -1 skips both the check and the decrement.
            if (ammo == 0 && capacity > 0)
            {
                return;
            }
            if (capacity > 0) ammo = ammo - 1;
        }
        var muzzle = _currentGun.muzzle;
        var bullet = _currentGun.bullet;
        if(_shouldFireFeverBullet && _currentGun.feverBullet != null) {
            bullet = _currentGun.feverBullet;

        }
        // Turns the bullet prefab's up axis onto the muzzle's right axis; LaunchBullet pushes
        // along the bullet's up, so bullets leave along the muzzle's right.
        Quaternion direction = Quaternion.FromToRotation(bullet.transform.up, muzzle.right);
        if (missionLogic)
        {
            _firedBulletCount += 1;
            onInGameFire?.Invoke(_firedBulletCount);
        }
        Bullet firedBullet = null;
        // With a spread, pellets bullets are launched and share one Shell; otherwise exactly one
        // bullet is fired and pellets is ignored.
        if (_currentGun.spreadAngle > 0)
        {
            float halfSpread = _currentGun.spreadAngle * 0.5f;

            Bullet.Shell shell = new Bullet.Shell();

            shell.pelletsCount = _currentGun.pellets;
            for (int pelletIdx = 0; pelletIdx < _currentGun.pellets; pelletIdx += 1)
            {
                // Each pellet draws its own angle; for example, spreadAngle 30 gives angles
                // between -15 and 15 degrees around Z, added on top of the base direction.
                float pelletAngle = Random.Range(-halfSpread, halfSpread);

                var spreadRot = Quaternion.AngleAxis(pelletAngle, Vector3.forward) * direction;

                // firedBullet ends up as the last pellet, which is the one that gets the forced
                // impact sound.
                firedBullet = LaunchBullet(bullet, muzzle.position, spreadRot, shell, ammoLogic);
            }

        }
        else
        {
            firedBullet = LaunchBullet(bullet, muzzle.position, direction, null, ammoLogic);
        }
        if (firedBullet != null && forceSoundImpact)
        {
            StartCoroutine(ForceImpactSound(firedBullet, false));
        }
        if (spinLogic)
        {
            // Recoil: each shot adds fireForce as an angular impulse to the spinning body.
            _rigidbody.AddTorque(_currentGun.fireForce, ForceMode2D.Impulse);
        }
        GameObject muzzleParticles = _currentGun.muzzleParticles;
        if (muzzleParticles != null)
        {
            // oneShotFX false reuses one muzzle effect for all shots, while true spawns a fresh
            // prefab on each shot.
            if (!equippedGun.oneShotFX)
            {
                if (particules == null)
                {
                    particules = InstantiateMuzzleParticules(muzzleParticles);
                }
                else
                {
                    if (!particules.activeSelf)
                    {
                        particules.SetActive(true);
                    }
                    foreach (var fxs in particules.GetComponentsInChildren<ParticleSystem>())
                    {
                        if (!fxs.isPlaying)
                        {
                            fxs.Play();
                        }
                    }
                }
                if (routineFX != null)
                {
                    StopCoroutine(routineFX);
                }
                // The timer restarts on each shot, so the reusable effect stops 0.015 s after the
                // most recent shot.
                routineFX = StartCoroutine(StopFX(0.015f));
            }
            else
            {
                InstantiateMuzzleParticules(muzzleParticles);
            }
        }
        PlayGunSound();
        if (_currentGun.taptics != null)
        {
            foreach (var taptic in _currentGun.taptics)
            {
                // Entries with a positive delay are scheduled through HapticFeedback, and the rest
                // vibrate immediately.
                if (taptic.delay > 0)
                {
                    StartCoroutine(HapticFeedback(taptic.feedbackMode, taptic.delay));
                }
                else
                {
                    Vibration.Haptic(taptic.feedbackMode, false);
                }
            }
        }
        if (vibrateGun)
        {
            StartCoroutine(VibrateGun(_initialPositionGun, _initialRotation));
        }
        onFire?.Invoke();

        CaptureManager.TakeScreenShotIfNeeded();
    }

    IEnumerator ForceImpactSound(Bullet bullet, bool isBoss)
    {
        // Plays the given bullet's impact sound 0.4 s after launch.
        yield return new WaitForSeconds(0.4f);
        bullet.PlaySoundimpact(isBoss);
    }

    private void PlayGunSound()
    {
        // A single fireSound plays on every shot and takes precedence; otherwise a start-plus-loop
        // pair plays once per burst.
        if (_currentGun.fireSound != null)
        {
            SoundManager.instance.PlaySfx(_currentGun.fireSound, false, 1f, false, true);
        }
        else if (_currentGun.fireSoundLoop != null && _currentGun.fireSoundStart != null)
        {
            // routineSound stays set after the intro finishes, so the loop is not restarted on
            // every shot until StopSound clears it.
            if (routineSound != null)
                return;

            routineSound = StartCoroutine(StartFireSound(_currentGun.fireSoundStart, _currentGun.fireSoundLoop));
        }
    }

    private Coroutine routineSound;

    IEnumerator StartFireSound(AudioClip intro, AudioClip loop)
    {
        SoundManager.instance.PlaySfx(intro, true, 1f, false, true);
        // Waits for the intro clip's length before starting the looping clip.
        yield return new WaitForSeconds(intro.length);
        SoundManager.instance.PlaySfx(loop, true, 1f, true, false);
        yield return null;
    }

    private void StopSound()
    {
        // Acts only after a start-plus-loop sound has begun: it stops sound effects, clears the
        // guard so the next burst plays the intro again, and plays the optional end clip.
        if (routineSound != null) {
            SoundManager.instance.StopSfx();
            StopCoroutine(routineSound);
            routineSound = null;
            if (_currentGun.fireSoundEnd != null)
            {
                SoundManager.instance.PlaySfx(_currentGun.fireSoundEnd, true, 1f, false, true);
            }
        }
    }

    /// <summary>
    /// Instantiate a muzzle particle prefab at the gun's muzzle.
    /// </summary>
    protected virtual GameObject InstantiateMuzzleParticules(GameObject particlePrefab)
    {
        
        // Spawned under the muzzle to take its position and rotation, then moved under the gun
        // instance while keeping its world pose.
        var fx = Instantiate(particlePrefab, _currentGun.muzzle);
        fx.transform.SetParent(_currentGun.transform, true);
        return fx;
    }

    /// <summary>
    /// Instantiate a bullet prefab at the given position with the given direction and launch it.
    /// </summary>
    protected virtual Bullet LaunchBullet(Bullet bulletPrefab, Vector3 position, Quaternion direction, Bullet.Shell shell, bool ammoLogic)
    {
        // Taken from the pool and already placed at the muzzle with the given rotation.
        var bullet = (Bullet)(PoolingManager<Bullet>.Instance.InstantiateItem(bulletPrefab, position, direction));

        // Velocity is the bullet's up axis times bulletForce; for example, up (0,1) with
        // bulletForce 15 gives (0,15).
        bullet.Launch(bullet.transform.up * _currentGun.bulletForce, shell, ammoLogic, selectedSkinData.specialKnifeType);
        // Prefab scale multiplied per axis by this gun's local scale, so a gun scaled by 0.5 fires
        // half-size bullets.
        bullet.transform.localScale = new Vector3(bulletPrefab.transform.localScale.x * transform.localScale.x,
            bulletPrefab.transform.localScale.y * transform.localScale.y, bulletPrefab.transform.localScale.z * transform.localScale.z);
        return bullet;
    }

    IEnumerator HapticFeedback(Haptic.FeedbackMode taptic, float delay)
    {
        yield return new WaitForSeconds(delay);
        Vibration.Haptic(taptic, false);
    }

    IEnumerator StartFiring(bool ammoLogic = true, bool spinLogic = true, bool missionLogic = true, bool vibrateGun = false, bool forceImpactSound = false)
    {
        _isFiring = true;
        // rpm 600 gives 10 shots per second and an interval of 0.1 s; every caller starts this
        // only for rpm above 0.
        float rps = _currentGun.rpm / 60.0f;
        float interval = 1.0f / rps;
        bool stopFire = false;
        while (_isFiring && !stopFire)
        {
            // A forbidden state ends the burst rather than pausing it, so a new press is needed.
            if (IsFireForbidden())
            {
                stopFire = true;
                continue;
            }
            Fire(ammoLogic, spinLogic, missionLogic, vibrateGun, forceImpactSound);
            yield return new WaitForSeconds(interval);
        }
        // Reached when the loop ends by release or by a forbidden state, but not when the
        // coroutine is stopped from outside.
        StopSound();
    }

    private bool IsPointerOverUIObject()
    {

        // True when any raycaster in the EventSystem hits something under the mouse position.
        var eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    private bool isInGameplay = false;

    private void Update()
    {
        // The fever update keeps running even while firing is forbidden.
        if (isInGameplay)
            UpdateFever();

        if (IsFireForbidden())
        {
            return;
        }
        if (_isSpinning)
        {
            // Input is read only while spinning.
            if (Input.GetButtonDown(INPUT_NAME))
            {
                // Avoid firing when clicking a button
                if (EventSystem.current != null && IsPointerOverUIObject() && EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.tag == "BlockInput")
                {

                    return;
                }
                // Any accepted press turns on the minimum spin floor in FixedUpdate.
                _firstShotFlag = true;
                if (_currentGun.rpm <= 0)
                {
                    Fire();
                }
                else
                {
                    if (_firingCoroutine != null)
                        StopCoroutine(_firingCoroutine);
                    _firingCoroutine = StartCoroutine(StartFiring());
                }
            }
            else if (_isFiring && Input.GetButtonUp(INPUT_NAME))
            {
                _isFiring = false;
                
            }
        }
    }

    IEnumerator VibrateGun(Vector3 initialPos, Quaternion initialRot)
    {
        if (_currentGun != null)
        {
            var tempInitialPosition = initialPos;
            var tempInitialRotation = initialRot;
            float targetRotation = 0;
            float weightRotation = 0;
            float randomRot = 0;
            float numberOfTicks = 0;
            float randomX;
            float randomY;
            float weightX;
            float weightY;
            // Three shake profiles: continuous-FX guns shake lightly over 5 frames, one-shot
            // automatic guns jitter more over 5 frames, and one-shot single-fire guns move over 8
            // frames each way.
            if (!_currentGun.oneShotFX)
            {
                randomX = 2;
                randomY = 1;
                randomRot = 1;
                weightX = 0.04f;
                weightY = 0.01f;
                weightRotation = 0.005f;
                numberOfTicks = 5;
            }
            else
            {
                if (_currentGun.rpm > 0)
                {
                    randomX = 40;
                    randomY = 10;
                    randomRot = 5;
                    weightX = 0.04f;
                    weightY = 0.02f;
                    weightRotation = 0.005f;
                    numberOfTicks = 5;
                }
                else
                {
                    randomX = 20;
                    randomY = 10;
                    randomRot = 10;
                    weightX = 0.05f;
                    weightY = 0.01f;
                    weightRotation = 0.005f;
                    numberOfTicks = 8;
                }
            }

            // The target is the rest position pushed back by weight times fireForce, then scaled
            // by a random percentage; for example, x 1, weightX 0.04, fireForce 50 and a factor of
            // 1.02 give (1 - 2) * 1.02 = -1.02.
            var targetX = ((tempInitialPosition.x - (weightX * _currentGun.fireForce)) * (Random.Range(100 - randomX, 100 + randomX) / 100));
            var targetY = ((tempInitialPosition.y - (weightY * _currentGun.fireForce)) * (Random.Range(100 - randomY, 100 + randomY) / 100));
            // Works on the raw quaternion z component, not on an angle.
            targetRotation = ((tempInitialRotation.z + (weightRotation * _currentGun.fireForce)) * (Random.Range(100 - randomRot, 100 + randomRot) / 100));
            // numberOfTicks is a float, so i / numberOfTicks is a real fraction (with ints it
            // would always be 0); each frame moves a growing share of the remaining distance, with
            // no move at i = 0.
            for (int i = 0; i < numberOfTicks; i++)
            {
                transform.rotation = new Quaternion(tempInitialRotation.x, tempInitialRotation.y, Mathf.Lerp(transform.rotation.z, targetRotation, i / numberOfTicks), tempInitialRotation.w);
                transform.position = new Vector3(Mathf.Lerp(transform.position.x, targetX, i / numberOfTicks), Mathf.Lerp(transform.position.y, targetY, i / numberOfTicks), tempInitialPosition.z);
                yield return new WaitForEndOfFrame();
            }

            // The return loop stops at (n-1)/n of the way, so the assignments after it snap the
            // gun exactly to its rest pose.
            for (int i = 0; i < numberOfTicks; i++)
            {
                transform.rotation = new Quaternion(initialRot.x, initialRot.y, Mathf.Lerp(targetRotation, initialRot.z, i / numberOfTicks), initialRot.w);
                transform.position = new Vector3(Mathf.Lerp(targetX, initialPos.x, i / numberOfTicks), Mathf.Lerp(targetY, initialPos.y, i / numberOfTicks), initialPos.z);
                yield return new WaitForEndOfFrame();
            }
            transform.position = initialPos;
            transform.rotation = initialRot;
        }
        yield return null;
        
    }

    private void FixedUpdate()
    {
        // Only raises the spin: a gun already faster than _baseSpinSpeed is left alone, and a
        // slower one is set to it on every physics step.
        if (_firstShotFlag && _rigidbody.angularVelocity <= _baseSpinSpeed)
        {
            _rigidbody.angularVelocity = _baseSpinSpeed;
        }
    }

    public void Reload(int amount = 0)
    {
        _firedBulletCount = 0;
        // Capacity 0 sets one round directly through the field, so no onAmmoChanged event or
        // reload sound fires; Fire ignores ammo at this capacity anyway.
        if (_currentGun.capacity == 0)
        {
            _ammo = 1;
            return;
        }
        // A positive amount overrides capacity, so Reload(3) on a 5-round gun loads 3; capacity -1
        // with no amount passes -1, which the setter turns into 0.
        ammo = amount > 0 ? amount : _currentGun.capacity;
        SoundManager.instance.PlaySfx(_currentGun.reloadSound, true, 1f, false, true);
    }

    public void Clear()
    {
        // Resets pose, ammo and spin, and ends any burst after its current wait.
        transform.localRotation = _initialRotation;
        Reload();
        _rigidbody.angularVelocity = 0;
        _isFiring = false;
    }
    

    public void EquipGun(GunData gunData, bool reload = false)
    {
        if(_currentGun != null)
        {
            // Compares prefab names, so selecting the same gun again keeps the current instance
            // and skips the reload and the cooldown reset below.
            if(lastInstantiated == gunData.name)
            {
                return;
            }
            Destroy(_currentGun.gameObject);
        }
        // The prefab is cloned under this object, and Fire and every property read the clone
        // rather than the prefab.
        _currentGun = Instantiate(gunData, transform);
        lastInstantiated = gunData.name;

        // Each gun sets how quickly its spin decays.
        _rigidbody.angularDrag = _currentGun.angularDrag;
        _currentGun.gameObject.SetActive(true);
        if (reload)
        {
            Reload();
        }
        specificGunCooldown(false);
    }

    /// <summary>
    /// Name of the last equipped prefab, compared in EquipGun.
    /// </summary>
    string lastInstantiated = string.Empty;

}

/*
 * Drives one target that orbits a circular track, takes bullet hits and breaks apart when its hit
 * points run out. Track.SpawnTargets places it and calls SetTrack, which runs TrackProgression on
 * MainProcess.instance. That loop waits for the player gun to spin, then rotates the target's
 * offset from the track center every frame, pausing for boss teleport phases and while _cooldown
 * is non-negative. Hit lowers hp, raises the static onHit event and then either destroys the
 * object, scatters its prefab pieces through DestroyTarget, or hands a boss to BossManager. Emotes
 * come from Hit, from the static Bullet.onCollision event and from an idle timer in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;
using Random = UnityEngine.Random;

public class Target : MonoBehaviour
{
    /// <summary>
    /// RANDOM is an alias of NONE, so both have the value 0 and VERY_SMALL starts at 1.
    /// </summary>
    public enum TargetSize
    {
        NONE = 0,
        RANDOM = NONE,
        VERY_SMALL,
        SMALL,
        MIDDLE,
        BIG,
        VERY_BIG
    }

    public enum TargetType
    {
        NONE = 0,

        RANDOM_BALL,
        BASEBALL,
        BASKETBALL,
        BOWLING,
        FOOTBALL,
        FOOTBALL_US,
        TENNIS,
        VOLLEY,
        POOL,
        GOLF,
        PING_PONG
    }

    public int hp => _hp;
    public bool isBoss => _isBoss;

    public static event Action<Target> onHit;

    [SerializeField] private TargetType _targetType;
    [SerializeField] private TargetSize _targetSize;
    
    [SerializeField] protected bool _isAlly;
    /// <summary>
    /// Hit lowers this by one for each accepted hit, and SetHp can override the serialized value.
    /// </summary>
    [SerializeField] protected int _hp = 1;
    [SerializeField] protected ParticleSystem _particles;
    [SerializeField] protected ParticleSystem _particlesDestroy;
    [SerializeField] protected AudioClip _destroyedSound;
    [SerializeField] protected bool _disableRotation;
    [SerializeField] private bool _isBoss;
    public EmoteBoss _emotePrefab;
    
    public bool disableRotation => _disableRotation;

    [SerializeField] private SpriteRenderer _target;


    private bool _isTurnAroundPhase;
    private bool _isTpPhase;

    private BossPhase _bossPhase;

    /// <summary>
    /// Stays true until the first hit that leaves the target alive, which makes Hit and
    /// OnCollisionBullet pick FIRST_HIT over HIT.
    /// </summary>
    private bool firstHit = true;
    /// <summary>
    /// Seconds without a hit or emote before Update requests the WAITING emote.
    /// currentSecondsWaiting counts toward it and is reset by every hit and every emote.
    /// </summary>
    private float numberSecondsWaitingEmote = 10f;
    
    private float currentSecondsWaiting = 0.0f;

    /// <summary>
    /// Kind of the previous collision seen by OnCollisionBullet, used to detect two misses or two
    /// hits in a row. It starts as Ally, so the first collision never counts as a repeat.
    /// </summary>
    private Bullet.HitType _lastBulletHitType=Bullet.HitType.Ally;

    private bool _firstShoot = true;

    /// <summary>
    /// Set once hp reaches zero. It stops TrackProgression and suppresses further emotes, and
    /// OnEnable clears it.
    /// </summary>
    public bool _isDestroyed;

    public Vector3 GetInitialScale() => _initialScale;

    public TargetType GetTypeThisTarget() => _targetType;

    public TargetSize GetSizeThisTarget() => _targetSize;

    private bool _speedChanged;
    
    private float _speed;
    
    /// <summary>
    /// The teleport and turn-around phases share _bossPhase, so the BossPhase from the later call
    /// supplies the data for both flags.
    /// </summary>
    public void SetTpPhase(BossPhase tpBossPhase = default)
    {
        _isTpPhase = true;
        _bossPhase = tpBossPhase;
    }

    public void SetTurnAround(BossPhase tpBossPhase = default)
    {
        _isTurnAroundPhase = true;
        _bossPhase = tpBossPhase;
    }

    public void UnsetTpPhase()
    {
        _isTpPhase = false;
    }

    public void UnsetTurnPhase()
    {
        _isTurnAroundPhase = false;
    }

    /// <summary>
    /// TrackProgression reads _speed every frame, so a value set here, for example by
    /// Track.ApplySpeedToTargets, takes effect on the next frame.
    /// </summary>
    public float speed
    {
        get => _speed;
        set
        {
            _speed = value;
            _speedChanged = true;
        }
    }

    protected Track _track;
    protected Collider2D _collider;

    /// <summary>
    /// Blocks further hits until Cooldown next runs with a negative _cooldown, which clears it on
    /// the following frame of TrackProgression or ApplyTpPhase.
    /// </summary>
    protected bool _isHit;
    
    private Vector3 _src;
    private Vector3 _dst;
    
    private float _trackTimer;
    
    private int _currentPoint;
    private int _nextIndex;

    private bool _isInLinePhase;

    private Quaternion _rotation;
    
    /// <summary>
    /// Bullets that stuck into the target while it survived. On boss death each one is notified,
    /// and TrackProgression clears the list when a new orbit starts.
    /// </summary>
    private List<Bullet> _stuckBullets = new List<Bullet>();
	
    [SerializeField] public float angleRandom = 4f;

    [Header("Destruction")]
    [SerializeField] private List<GameObject> _piecesDestroyed;
    [SerializeField] private int randomAngularVelocityMin = 30;
    [SerializeField] private int randomAngularVelocityMax = 100;
    [SerializeField] private int multiplierForce = 15;
    [SerializeField] private float multiplierForceRandomMin = 1f;
    [SerializeField] private float multiplierForceRandomMax = 2.5f;
    [SerializeField] private Vector2 offsetForce = new Vector2(0, 3);
    /// <summary>
    /// Original parent of the pieces, captured so ResetTarget can reattach them after DestroyTarget
    /// detaches them.
    /// </summary>
    private Transform parentDestroyed;
    [SerializeField] public Transform bulletEditor;
    [SerializeField] private Transform _parentBullets;
    /// <summary>
    /// Logs an error when unset but still returns null.
    /// </summary>
    public Transform parentBullets{
        get{
            if(_parentBullets == null){
                Debug.LogError("No parent for bullets " + gameObject);
            }
            return _parentBullets;
        }
    }

    /// <summary>
    /// Offset from the track center that TrackProgression rotates each frame; the world position is
    /// rebuilt as the track position plus this offset.
    /// </summary>
    private Vector3 positionTarget;

    public void AddBulletStuckToTarget(Bullet bullet)
    {
        _stuckBullets.Add(bullet);
    }
    
    #region MonoBehaviour
    
    public bool isAlly => _isAlly;

    private Vector3 _initialScale = Vector3.one;

    /// <summary>
    /// lossyScale captures the world scale at wake-up, and that value is later passed to every
    /// emote. The resolution subscription is removed again in OnDestroy.
    /// </summary>
    private void Awake()
    {
        _collider = GetComponent<Collider2D>();

        if (_piecesDestroyed!=null && _piecesDestroyed.Count>0)
        {
            parentDestroyed = _piecesDestroyed[0].transform.parent;
        }
        
        _initialScale = transform.lossyScale;

        MetadataCaptureRuntime.onResolutionChanged += Scale;
    }

    /// <summary>
    /// On a resolution change, moves the target along its direction from the world origin onto the
    /// new Track.radiusCircle. It then refreshes positionTarget so the orbit continues at that
    /// radius.
    /// </summary>
    private void Scale(){
        if(this != null && this.transform != null){
            transform.position = transform.position.normalized * Track.radiusCircle;
            positionTarget = transform.position - _track.transform.position;
        }
    }

    bool CheckProgression01(float progression) => progression <= 1;
    bool CheckInversedProgression01(float progression) => progression >= 0;

    /// <summary>
    /// A negative value means no pause. While it is zero or positive, Cooldown counts it down by
    /// frame time and TrackProgression skips movement.
    /// </summary>
    protected float _cooldown = -1;
    /// <summary>
    /// Returns false and clears _isHit when no cooldown is active; otherwise it consumes one frame
    /// of cooldown and returns true.
    /// </summary>
    bool Cooldown(){
        if(_cooldown < 0){
            _isHit = false;
            return false;
        }
        _cooldown -= Time.deltaTime;
        return true;
    }

    /// <summary>
    /// Runs on MainProcess rather than on this component, so the loop survives disabling. It ends
    /// only when the object is destroyed or _isDestroyed is set. A negative initialSpeed orbits the
    /// other way.
    /// </summary>
    private IEnumerator TrackProgression(float initialT, float initialSpeed, Gun player){
        _stuckBullets.Clear();
        _cooldown = -1;
        var t = initialT;
        var isInversed = initialSpeed < 0;

        var transform = this.transform;

        _speed = initialSpeed;
        Func<float, bool> progressionCheck;
        if(!isInversed){
            progressionCheck = CheckProgression01;        
        } else {
            progressionCheck = CheckInversedProgression01;        
        }
        // Taken before waiting, so the target stays where Track placed it until the gun starts
        // spinning.
        positionTarget = transform.position - _track.transform.position;
        while(!player.isSpinning){
            yield return null;
        }

        while(this != null){
            if(_isDestroyed)
                yield break;
            if(!Cooldown()){
                // Turns the offset about the Z axis by speed*100 degrees per second. Example:
                // speed 0.5 gives 50 degrees per second, about 0.83 degrees per frame at 60 fps.
                positionTarget = Quaternion.AngleAxis(_speed*100 * Time.deltaTime, Vector3.forward) * positionTarget;
                transform.position = _track.transform.position + positionTarget;
                if (_isTpPhase)
                {
                    // Runs a full shrink, hide, teleport and regrow cycle while this loop waits.
                    // The offset is then re-read because the teleport moved the target. The cycle
                    // repeats on later frames until UnsetTpPhase clears the flag.
                    yield return ApplyTpPhase();
                    if (transform != null)
                        positionTarget = transform.position - _track.transform.position;
                }

                // This is the transform captured earlier; Unity's null check turns true once the
                // object is destroyed.
                if (transform == null)
                {
                    yield break;
                }
                            
                if(_isTurnAroundPhase)
                {
                    // Spins in place at turnSpeed degrees per second, with the direction reversed
                    // when turnClockwise is set.
                    var speed = _bossPhase.turnAroundData.turnSpeed;
                    if (_bossPhase.turnAroundData.turnClockwise)
                        speed *= -1;
                    transform.RotateAround(transform.position, transform.forward, speed* Time.deltaTime);
                }
                else if(!_disableRotation)
                {
                    // Re-aims the target along the line from the track center, so it keeps facing
                    // outward as it orbits.
                    transform.rotation =
                        Quaternion.LookRotation(transform.position - _track.transform.position, transform.forward) *
                        Quaternion.AngleAxis(-90, Vector3.right);
                }
            }

            yield return null;
        }
    }
    
    
        
    /// <summary>
    /// Three timed stages driven by accumulated deltaTime: the scale shrinks linearly to zero over
    /// tpInTime, stays hidden for tpDuration, then grows back over tpOutTime. Example: with
    /// tpInTime 0.5, the scale at t=0.25 is half the original. Cooldown is still ticked each frame,
    /// so hit and cooldown state keep advancing while the orbit is paused.
    /// </summary>
    private IEnumerator ApplyTpPhase()
    {
        float t = 0;
        // Only the x scale is read; x and y are both driven from it and z is set to 1.
        float originalSize = transform.localScale.x;
        var scale = originalSize;
        var savedTPInTime = _bossPhase.tpDatas.tpInTime;
        while (this != null && t < savedTPInTime)
        {
            scale = originalSize * (1 - t / savedTPInTime);
            transform.localScale = new Vector3(scale, scale, 1);
            t += Time.deltaTime;
            Cooldown();
            yield return null;
        }

        if (this == null)
            yield break;

        transform.localScale = new Vector3(0, 0, 0);
        t = 0;
        var hasTp = false;
        var savedTPTime = _bossPhase.tpDatas.tpDuration;
        while (this != null && t < savedTPTime)
        {
            t += Time.deltaTime;
            // Teleports once, on the frame where elapsed time passes tpDuration, so the target
            // reappears at its new spot when the regrow stage begins.
            if (t > savedTPTime && !hasTp)
            {
                TPTarget();
                hasTp = true;
            }

            Cooldown();
            yield return null;
        }

        if (this == null)
            yield break;

        t = 0;
        var savedTPOutTime = _bossPhase.tpDatas.tpOutTime;
        while (this != null && t < savedTPOutTime)
        {
            scale = originalSize * (t / savedTPOutTime);
            transform.localScale = new Vector3(scale, scale, 1);
            t += Time.deltaTime;
            Cooldown();
            yield return null;
        }

        // Snaps to the exact original size because the last regrow frame stops just short of it.
        if (this != null)
            transform.localScale = new Vector3(originalSize, originalSize, 1);
    }

    /// <summary>
    /// Any other tpType leaves the position unchanged.
    /// </summary>
    private void TPTarget()
    {
        switch (_bossPhase.tpDatas.tpType)
        {
            case TpData.TpType.OppositeTp:
                HandleOppositeTP();
                break;
            case TpData.TpType.RandomTp:
                HandleRandomTP();
                break;
        }
    }

    /// <summary>
    /// Negating x and y mirrors the position through the world origin. The 180-degree turn keeps
    /// the target facing the same way relative to the center.
    /// </summary>
    private void HandleOppositeTP()
    {
        transform.position = new Vector3(-transform.position.x,
            -transform.position.y, transform.position.z);
        transform.RotateAround(transform.position, transform.forward, 180);
    }

    /// <summary>
    /// Rotates the offset from the track center by a whole number of degrees from 0 to 359, then
    /// turns the target by the same angle to keep its orientation toward the center.
    /// </summary>
    private void HandleRandomTP()
    {
        var offset = transform.position - _track.transform.position;
        var randomRotate = Random.Range(0, 360);
        offset = Quaternion.AngleAxis(randomRotate, Vector3.forward) * offset;
        transform.position = _track.transform.position + offset;
        transform.RotateAround(transform.position, transform.forward, randomRotate);
    }

    /// <summary>
    /// Returns unitsPerSecond divided by distance, the fraction of the path covered per second.
    /// Example: distance 5 at 2 units per second gives a 2.5-second timer and a result of 0.4.
    /// Equal points give a zero timer and an infinite result.
    /// </summary>
    private static float ComputeDurationInverse(Vector3 src, Vector3 dst, float unitsPerSecond)
    {
        var distance = Vector3.Distance(src, dst);
        var timer = distance / unitsPerSecond;
        
        return 1 / timer;
    }

    /// <summary>
    /// Returns false if the target was already hit since the last Cooldown reset, true otherwise.
    /// The hit is counted first, so events, stuck bullets, destruction, particles and emotes all
    /// read the decremented hp.
    /// </summary>
    public virtual bool Hit(Rigidbody2D rigibodyHitter, Bullet bullet, bool shouldStuck = false){
        if(_isHit){
            return false;
        }
        _isHit = true;
        _hp--;
        Vibration.Haptic(Haptic.FeedbackMode.Peek,true);

        // A hit that takes hp below zero raises no event.
        if (_hp >= 0)
            InvokeOnHitEvent();

        // Bullets stick only when the target survives the hit.
        if (hp > 0 && shouldStuck)
            AddBulletStuckToTarget(bullet);

        if(_hp <= 0){
            if(!isBoss){
                // A non-boss with no breakable pieces is removed at once. One with pieces scatters
                // them through SetTarget(true), which disables the collider and schedules the
                // object's destruction.
                if(_piecesDestroyed == null || _piecesDestroyed.Count == 0){
                    GameObject.Destroy(this.gameObject);
                } else {
                    SetTarget(true, rigibodyHitter);
                }
            } else {
                // Stuck bullets are notified before the list is cleared, and entries already
                // destroyed are skipped.
                foreach (var stuckBullet in _stuckBullets)
                {
                    if (stuckBullet != null)
                    {
                        stuckBullet.OnBossDestroyedWithBulletStuck(transform);
                    }
                }

                _stuckBullets.Clear();
               GeneratePartsFromBullet(rigibodyHitter);
            }

            _isDestroyed = true;
            SoundManager.instance.PlaySfx(_destroyedSound, true);
        }

        // At exactly zero hp the destruction effect plays, falling back to the normal effect. Any
        // other hp, including below zero, spawns the normal effect when one is set.
        if (hp == 0)
        {
            if (_particlesDestroy == null)
            {
                GameObject.Instantiate(_particles, transform.position, Quaternion.identity);    
            }
            else
            {
                GameObject.Instantiate(_particlesDestroy, transform.position, Quaternion.identity);    
            }
            
        }
        else
        {
            if(_particles!=null)
                GameObject.Instantiate(_particles, transform.position, Quaternion.identity);
        }
        
        // Only a surviving target shows a hit emote here: FIRST_HIT once, then HIT.
        if (_hp > 0)
        {
            if (firstHit)
                TriggerEmote(BossEmoteState.FIRST_HIT);
            else
                TriggerEmote(BossEmoteState.HIT);

            firstHit = false;
        }

        currentSecondsWaiting = 0.0f;
        return true;
    }

    /// <summary>
    /// Idle timer: after more than ten seconds without a hit or emote, and not mid-teleport,
    /// WAITING is requested. TriggerEmote resets the timer unless the target is destroyed.
    /// </summary>
    private void Update()
    {
                 
        currentSecondsWaiting += Time.deltaTime;
        if (currentSecondsWaiting > numberSecondsWaitingEmote && !_isTpPhase)
            TriggerEmote(BossEmoteState.WAITING);
    }

    private EmoteBoss currentEmoteDisplayed;
    /// <summary>
    /// Reuses a live emote when one is showing, dropping MISS and WAITING so they don't interrupt
    /// it. A new emote is instantiated when none exists or the current one is marked toDestroy.
    /// </summary>
    private void TriggerEmote(BossEmoteState state)
    {
        if(_isDestroyed)
            return;
        
        if (_emotePrefab != null)
        {
            if (currentEmoteDisplayed == null || currentEmoteDisplayed.toDestroy)
            {
                currentEmoteDisplayed = Instantiate(_emotePrefab);
            }
            else
            {
                if (state == BossEmoteState.MISS || state == BossEmoteState.WAITING)
                    return;
            }
						
            if(currentEmoteDisplayed != null && transform != null)
                currentEmoteDisplayed.IntializeEmote(state, transform, _disableRotation, _initialScale);
        }

        currentSecondsWaiting = 0.0f;
    }
    
    #endregion
    
    #region Delegate
    
    protected void InvokeOnHitEvent(){
        onHit?.Invoke(this);
    }
    
    /// <summary>
    /// Awake runs before this, so the collider and pieces parent are ready when SetTarget(false)
    /// re-enables the sprite and collider and restores the pieces. The Bullet.onCollision
    /// subscription lasts only while the component is enabled.
    /// </summary>
    private void OnEnable()
    {
        Bullet.onCollision += OnCollisionBullet;

        _isHit = false;
        SetTarget(false);
        _isDestroyed = false;
    }

    private void OnDisable()
    {
        Bullet.onCollision -= OnCollisionBullet;
    }

    private void OnDestroy()
    {
        MetadataCaptureRuntime.onResolutionChanged -= Scale;
    }
    #endregion

    /// <summary>
    /// Picks an emote from the collision kind and the previous kind: an obstacle is a miss, and a
    /// target while hp is above zero is a hit. Example: two obstacle collisions from the start give
    /// FIRST_SHOOT_MISS, then SECOND_MISS_IN_A_ROW. It reacts to every collision raised through
    /// Bullet.onCollision while enabled.
    /// </summary>
    private void OnCollisionBullet(Bullet.HitType hitType, HitTargetInfo target)
    {
        if (hitType == Bullet.HitType.Obstacle)
        {
       
            if (_firstShoot)
                TriggerEmote(BossEmoteState.FIRST_SHOOT_MISS);
            else if (_lastBulletHitType == Bullet.HitType.Obstacle)
            {
                TriggerEmote(BossEmoteState.SECOND_MISS_IN_A_ROW);
            }
            else
                TriggerEmote(BossEmoteState.MISS);
        }
        else if (hitType == Bullet.HitType.Target)
        {
            if (_hp > 0)
            {
            if (firstHit && _firstShoot)
                TriggerEmote(BossEmoteState.FIRST_SHOOT_HIT);
            else if(firstHit)
                TriggerEmote(BossEmoteState.FIRST_HIT);
                else if(_lastBulletHitType == Bullet.HitType.Target)
                {
                    TriggerEmote(BossEmoteState.SECOND_HIT_IN_A_ROW);
                }
            else
                TriggerEmote(BossEmoteState.HIT);

            firstHit = false;
            }
            
            currentSecondsWaiting = 0.0f;
        }

        // Recorded for every kind, so any other kind breaks a run of misses or hits.
        _lastBulletHitType = hitType;
        _firstShoot = false;
    }

    #region Setter

    /// <summary>
    /// The track is stored first because StartCoroutine runs TrackProgression up to its first
    /// yield, and that code reads _track.
    /// </summary>
    public void SetTrack(Track track, float initialT, float targetSpeed, Gun player)
    {
        _track = track;
        MainProcess.instance.StartCoroutine(TrackProgression(initialT, targetSpeed, player));
    }
    
    public void SetHp(int hp){
        _hp = hp;
    }
    
    
    #endregion Setter

    /// <summary>
    /// Hands the boss's destruction to the object BossManager.DestroyBoss returns. That object gets
    /// the first child sprite, the position and the local scale, then launches with this transform
    /// and the hitter.
    /// </summary>
    private void GeneratePartsFromBullet(Rigidbody2D rigibodyHitter)
    {
        BossDestroyed bossDesactiveted = BossManager.instance.DestroyBoss();
        SpriteRenderer sprite = GetComponentInChildren<SpriteRenderer>();
        bossDesactiveted.SetParts(sprite.sprite);
        bossDesactiveted.transform.position = transform.position;
        bossDesactiveted.transform.localScale = transform.localScale;
        bossDesactiveted.LaunchDestruction(transform ,rigibodyHitter);
    }

    /// <summary>
    /// false restores the intact look; true scatters the pieces away from the hitter's position.
    /// </summary>
    public void SetTarget(bool hitten, Rigidbody2D rigibodyHitter = null){
        if (!hitten)
        {
            ResetTarget(true);                    
        }
        else{
            DestroyTarget(rigibodyHitter);
        }
    }

    /// <summary>
    /// Hides the pieces and, when setParent is true, reattaches them to their original parent. It
    /// restores the local position and rotation saved by the last DestroyTarget; before any
    /// destruction those lists are empty, so pieces keep their current placement.
    /// </summary>
    public void ResetTarget(bool setParent = true){
        if (_target != null)
        {
            _target.enabled = true;
        }
        if (_collider != null)
        {
            _collider.enabled = true;
        }
        for (int i = 0; i < _piecesDestroyed.Count; i++)
        {
            _piecesDestroyed[i].SetActive(false);
            if (setParent){
                _piecesDestroyed[i].transform.SetParent(parentDestroyed);
            }
            if(localPositionDestroyedPieces.Count > i && localRotationDestroyedPieces.Count > i){
                _piecesDestroyed[i].transform.localPosition = localPositionDestroyedPieces[i];
                _piecesDestroyed[i].transform.localRotation = localRotationDestroyedPieces[i];
            }
        }
    }

    /// <summary>
    /// Filled by DestroyTarget with one entry per piece in list order, and read back by
    /// ResetTarget.
    /// </summary>
    private List<Vector3> localPositionDestroyedPieces = new List<Vector3>();
    private List<Quaternion> localRotationDestroyedPieces = new List<Quaternion>();

    /// <summary>
    /// Hides the intact target and scatters its pieces. Editor mode skips every scheduled Destroy,
    /// so the pieces remain. The hitter direction is the normalized world position of the hitter,
    /// measured from the world origin.
    /// </summary>
    public void DestroyTarget(Vector3 positionHitter, bool editor = false){
        if (_target != null)
        {
            _target.enabled = false;
        }
        if (_collider != null)
        {
            _collider.enabled = false;
        }

        transform.SetParent(null);
        if(!editor){
            Destroy(this.gameObject, 3f);
        }
        var hitterDirection = positionHitter.normalized;
        if(_piecesDestroyed.Count == 0)
            return;
        if(parentDestroyed == null){
            parentDestroyed = _piecesDestroyed[0].transform.parent;
        }
		// Subscribes once per call; OnStageChanged removes the subscription on the next stage
		// change.
		SpinnyGunMode.onStageChanged += OnStageChanged;
        localPositionDestroyedPieces.Clear();
        localRotationDestroyedPieces.Clear();
			
        foreach (var piece in _piecesDestroyed)
        {
            localPositionDestroyedPieces.Add(piece.transform.localPosition);
            localRotationDestroyedPieces.Add(piece.transform.localRotation);
            piece.SetActive(true);
            var direction = piece.transform.position - transform.position;
            var dir = new Vector2(direction.x, direction.y);
            // The impulse is the outward offset times multiplierForce, minus the hitter direction
            // scaled by a random factor, plus offsetForce. Example: offset (0.5, 0),
            // multiplierForce 15, hitter direction (0, -1), factor 2 and offsetForce (0, 3) give
            // (7.5, 5).
            var force = dir * multiplierForce - new Vector2(hitterDirection.x, hitterDirection.y) * Random.Range(multiplierForceRandomMin, multiplierForceRandomMax) + offsetForce;
            piece.GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
            // Integer Random.Range, so with the defaults the spin is 30 to 99 degrees per second.
            piece.GetComponent<Rigidbody2D>().angularVelocity = Random.Range(randomAngularVelocityMin, randomAngularVelocityMax);
            piece.transform.SetParent(null);
            pieces.Add(piece);
            if(!editor)
                Destroy(piece.gameObject, 5f);
                    
        }
    }
    private List<GameObject> pieces = new List<GameObject>();
    /// <summary>
    /// Unsubscribes first, so it handles only one stage change. The delayed cleanup runs on
    /// MainProcess, so it continues even if this object is destroyed in the meantime.
    /// </summary>
    private void OnStageChanged(int stage, bool isBoss, int neededHit, bool isBossHard, bool isFirstStage)
    {
        SpinnyGunMode.onStageChanged -= OnStageChanged;
        MainProcess.instance.StartCoroutine(PiecesStageChange());
    }
    /// <summary>
    /// Waits half a second, then destroys every remembered piece still alive; pieces already
    /// removed by their five-second timer read as null.
    /// </summary>
    private IEnumerator PiecesStageChange(){
        yield return new WaitForSeconds(0.5f);
        foreach(var p in pieces){
            if(p != null)
                Destroy(p);
        }
    }


    public void DestroyTarget(Rigidbody2D rigibodyHitter){    
        DestroyTarget(rigibodyHitter.transform.position);
    }
	
	/// <summary>
	/// After one frame, turns the piece by one random angle within plus or minus angleRandom
	/// degrees every frame for five seconds, so the spin rate depends on frame rate.
	/// </summary>
	private IEnumerator RotatePieceRandom(Transform piece){
        yield return null;
        var duration = 5f;
        var randomAngle = Random.Range(-angleRandom, angleRandom);
        var currentDuration = 0f;
        while(currentDuration < duration)
        {
            currentDuration += Time.deltaTime;
            piece.Rotate(piece.forward, randomAngle);
            yield return null;
        }
    }

}

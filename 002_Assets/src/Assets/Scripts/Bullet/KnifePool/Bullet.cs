/*
 * A pooled projectile. After Launch, it finds contacts through trigger callbacks and a per-frame
 * raycast between its last two positions. Each contact is classed as Target, Ally or Missed and
 * reported on the static onCollision event, either directly or, for multi-pellet shots, through a
 * shared Shell that waits for every pellet first. A bullet that hits a boss with hp left is stuck
 * into it: it is reparented, made kinematic and pinned to its local position each LateUpdate until
 * OnBossDestroyedWithBulletStuck frees it. Other outcomes bounce the bullet or schedule DestroyIn,
 * which returns it to PoolingManager. The static collision type is shared by every bullet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TORDATRA.TelbetorStarterKit;

/// <summary>
/// A snapshot of the hit target taken after Target.Hit has run, so hp already includes this hit's
/// damage.
/// </summary>
public class HitTargetInfo
{
    public Vector3 position;
    public Vector3 up;
    public int hp;
}

public class Bullet : PoolableItem
{
    /// <summary>
    /// NoTarget and Obstacle are aliases with the same value as Missed, so listeners cannot tell
    /// the three apart.
    /// </summary>
    public enum HitType
    {
        Missed,
        Target,
        Ally,
        NoTarget = Missed,
        Obstacle = Missed,
    }

    public delegate void BulletCollisionDelegate(HitType hitType, HitTargetInfo target);
    /// <summary>
    /// Static, so every subscriber receives the reports of every bullet.
    /// </summary>
    public static event BulletCollisionDelegate onCollision;

    public enum CollisionType
    {
        BASIC,
        CENTER,
        BOUNCING,
        ROTATION,
    };

    /// <summary>
    /// Static: a call to SetCollisionType changes how all bullets, current and future, stick into
    /// or bounce off bosses.
    /// </summary>
    private static CollisionType typeCollision = CollisionType.CENTER;

    [SerializeField] protected Rigidbody2D _rigidBody;
    [SerializeField] private ImpactEffect _impactEffect;

    [SerializeField] private AudioClip _impactSound;
    [SerializeField] private AudioClip _isNotBossImpactSound;


    /// <summary>
    /// The before-hit collider is on while the bullet flies; the after-hit collider is on only
    /// while the bullet is stuck in a boss.
    /// </summary>
    [SerializeField] protected Collider2D _afterHitCollider;
    [SerializeField] protected Collider2D _beforeHitCollider;

    /// <summary>
    /// When false, Update skips the raycast check and Launch schedules removal after 0.5 s.
    /// </summary>
    private bool _ammoLogic = true;
    private Vector3 lastPosition = Vector3.zero;
    /// <summary>
    /// -1 means the mask is not resolved yet; the first Update resolves it.
    /// </summary>
    private int layerMaskTarget = -1;

    /// <summary>
    /// Groups the pellets of one shot. pelletsCount must equal the number of bullets sharing this
    /// Shell, since results are resolved only once that many reports have come in.
    /// </summary>
    public class Shell
    {
        public int pelletsCount;
        private int _counter;
        private List<HitState> _hitList = new List<HitState>();

        public void IncrementHit(HitType hitType, HitTargetInfo target)
        {
            _counter++;
            _hitList.Add(new HitState { _hitType = hitType, _hitTarget = target });
            if (_counter >= pelletsCount)
            {
                ComputeShots();
            }
        }

        /// <summary>
        /// Resolves the pellet results in order of priority. If any pellet hit an Ally, only the
        /// first Ally result is reported and nothing else. Otherwise every Target hit is reported
        /// on its own, and a single Missed is sent only if none hit. Example: pellets hitting
        /// Target, Missed, Target give two Target events and no Missed.
        /// </summary>
        private void ComputeShots()
        {
            bool allMissed = true;

            foreach (var state in _hitList)
            {
                if (state._hitType == HitType.Ally)
                {
                    onCollision.Invoke(state._hitType, state._hitTarget);
                    return;
                }
            }

            foreach (var state in _hitList)
            {
                if (state._hitType == HitType.Target)
                {
                    allMissed = false;
                    onCollision.Invoke(state._hitType, state._hitTarget);
                }
            }

            if (allMissed)
            {
                onCollision.Invoke(HitType.Missed, null);
            }
        }
    }

    public class HitState
    {
        public HitType _hitType;
        public HitTargetInfo _hitTarget;
    }

    private Shell _shell;
    private bool _hasHit;

    private SGSkinData.SuperSpecialKnifeType _gunType;

    private Quaternion previousRotation;
    private Vector3 previousPosition;
    private Vector3 previousVelocity = Vector3.zero;
    private Vector3 localPositionInBoss = Vector3.zero;

    /// <summary>
    /// Resets all per-shot state, because pooled instances are reused. The force is an impulse, so
    /// it adds to any velocity the body still has. Seeding lastPosition makes the first raycast
    /// cover only movement since launch.
    /// </summary>
    public void Launch(Vector3 force, Shell shell = null, bool ammoLogic = true, SGSkinData.SuperSpecialKnifeType gunType = SGSkinData.SuperSpecialKnifeType.NONE)
    {
        _gunType = gunType;
        lastPosition = transform.position;
        _rigidBody.AddForce(force, ForceMode2D.Impulse);
        _ammoLogic = ammoLogic;
        hasPositionSettedInBoss = false;
        _hasHit = false;
        _shell = shell;

        if (_afterHitCollider != null)
        {
            _afterHitCollider.enabled = false;
        }
        if (_beforeHitCollider != null)
        {
            _beforeHitCollider.enabled = true;
        }

        if (!ammoLogic)
            StartCoroutine(DestroyIn(0.5f));
    }

    /// <summary>
    /// Casts along the segment from last frame's position to this frame's, with z flattened to 0.
    /// This catches a fast bullet that passed a Target collider between physics steps without a
    /// trigger firing.
    /// </summary>
    public void Update()
    {
        if (_hasHit || !_ammoLogic)
            return;

        if (layerMaskTarget < 0)
            layerMaskTarget = LayerMask.GetMask("Target");

        var oldPos = lastPosition;
        oldPos.z = 0;
        var pos = transform.position;
        pos.z = 0;
        RaycastHit2D hit = Physics2D.Raycast(oldPos, pos - oldPos, Vector3.Distance(oldPos, pos), layerMaskTarget);
        if (hit.collider != null)
        {
            Debug.LogError("Hack destroy target " + hit.collider.gameObject.name);
            OnTriggerEnter2D(hit.collider);
        }

        lastPosition = pos;
    }

    /// <summary>
    /// While the bullet flies, this records pose and velocity for the next contact: Bounce reflects
    /// previousVelocity, and a stuck bullet reuses previousRotation. Once stuck, it snaps
    /// localPosition back to the recorded value, except while the lossy scale is zero.
    /// </summary>
    private void LateUpdate()
    {
        if (!hasPositionSettedInBoss)
        {
            previousPosition = transform.position;
            previousRotation = transform.rotation;
            previousVelocity = _rigidBody.velocity;
        }
        else
        {
            if (localPositionInBoss != transform.localPosition && transform.lossyScale != Vector3.zero)
            {
                transform.localPosition = localPositionInBoss;
            }
        }
    }

    public static void SetCollisionType(CollisionType type)
    {
        typeCollision = type;
    }

    /// <summary>
    /// The stuck bullet sits at 80% of the distance from the world origin; for a boss 5 units out,
    /// that is 4 units.
    /// </summary>
    const float PERCENTAGE_INSIDE_TARGET = 0.8f;
    private bool hasPositionSettedInBoss = false;
    /// <summary>
    /// Only the first contact counts, because _hasHit is set before any handling and checked on
    /// entry. Contacts on the Track layer are ignored.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collider)
    {
        if (_hasHit)
            return;

        if (collider.gameObject.layer == LayerMask.NameToLayer("Track"))
            return;

        Target target = collider.GetComponentInParent<Target>();
        _hasHit = true;

        if(collider.GetComponent<BulletCollider>() != null)
        {
            SoundManager.instance.PlaySfx("bounce");
            // A BulletCollider deflects the bullet and counts it as a miss through Bounce's hit
            // logic; the onCollision branch below is not run.
            Bounce(collider.transform, 2, true);
        }
        else if (onCollision != null)
        {
            // Before Hit runs, the bullet is reparented under the boss when it may stay stuck: the
            // boss has more than 1 hp, the mode is not BOUNCING and the gun is not GUN. Dividing
            // by the boss's initial scale keeps the world size: scale 1 under a boss of scale 2
            // becomes 0.5.
            if (typeCollision != CollisionType.BOUNCING && target != null && target.isBoss && target.hp > 1 && _gunType != SGSkinData.SuperSpecialKnifeType.GUN)
            {
                Vector3 scaling = this.transform.localScale;
                this.transform.parent = target.parentBullets;
                Vector3 bossScale = target.GetInitialScale();
                scaling = new Vector3(scaling.x / bossScale.x, scaling.y / bossScale.y, scaling.z / bossScale.z);
                this.transform.localScale = scaling;
            }
            // false when there is no Target or Hit declines. The last argument is true only for a
            // plain NONE gun type.
            bool didHit = target != null && target.Hit(_rigidBody, this, _gunType == SGSkinData.SuperSpecialKnifeType.NONE);

            HitType hitType;
            if (didHit)
                hitType = target.isAlly ? HitType.Ally : HitType.Target;
            else
                hitType = HitType.Missed;

            HitTargetInfo hitTargetInfo = null;

            if (!didHit)
            {
                Bounce(collider.transform);
            }
            else if (target != null)
            {
                if (target.isAlly)
                {
                    Bounce(collider.transform);
                }
                else if (target.isBoss && typeCollision == CollisionType.BOUNCING)
                {
                    _rigidBody.velocity = previousVelocity;
                    Bounce(collider.transform, 2, false);
                }
                else if (target.isBoss)
                {
                    // hp here is after Hit, so a bullet that dealt the killing blow is not stuck.
                    if (target.hp > 0)
                    {
                        if (_gunType == SGSkinData.SuperSpecialKnifeType.GUN)
                        {
                            StartCoroutine(DestroyIn(0.01f));
                        }
                        else
                        {
                            if (typeCollision == CollisionType.CENTER)
                            {
                                // CENTER mode scales the collider's world position toward the
                                // world origin by 0.8.
                                this.transform.position = collider.transform.position * PERCENTAGE_INSIDE_TARGET;
                            }
                            else
                            {
                                // Other modes keep the bullet's direction from the origin and move
                                // it onto 80% of the boss's radius: a bullet at (0,10) with the
                                // boss 5 units out ends at (0,4).
                                var radius = target.transform.position.magnitude;
                                this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, 0) / this.transform.position.magnitude * radius * PERCENTAGE_INSIDE_TARGET;
                            }

                            // Scaling localPosition by the boss collider's x scale turns the value
                            // into the boss's local space; LateUpdate then pins it there.
                            this.transform.localPosition *= collider.transform.localScale.x; //Because the rotation center is the boss, so a object at x units sound be at x * scale because of parent boss scale
                            localPositionInBoss = transform.localPosition; //Starting from here, the localPosition is the value in the boss
                            if (typeCollision == CollisionType.ROTATION)
                            {
                                this.transform.rotation = Track.GetRotation(this.transform.position, target.transform.position);

                                // When stepping along up brings the bullet closer to the origin,
                                // up points inward, so it is flipped to point outward.
                                if (this.transform.position.magnitude > (this.transform.position + this.transform.up).magnitude)
                                {
                                    this.transform.up *= -1;
                                }
                            }
                            else
                            {
                                this.transform.rotation = previousRotation;
                            }

                            // Freezing the body and swapping colliders keeps the stuck bullet from
                            // moving or triggering again.
                            hasPositionSettedInBoss = true;
                            _rigidBody.angularVelocity = 0;
                            _rigidBody.velocity = Vector2.zero;
                            _rigidBody.isKinematic = true;
                            if (_afterHitCollider != null)
                            {
                                _afterHitCollider.enabled = true;
                            }
                            if (_beforeHitCollider != null)
                            {
                                _beforeHitCollider.enabled = false;
                            }
                        }
                    }

                    // This runs for every boss hit, including GUN bullets and killing blows: the
                    // bullet and all its children move to the Target layer and trails stop.
                    var layerTarget = LayerMask.NameToLayer("Target");
                    foreach (var item in GetComponentsInChildren<Transform>(true))
                    {
                        item.gameObject.layer = layerTarget;
                    }

                    foreach (var tr in GetComponentsInChildren<TrailRenderer>())
                    {
                        tr.enabled = false;
                    }
                }
                else
                {
                    // A non-boss, non-ally hit is removed after 0.5 s without bouncing.
                    StartCoroutine(DestroyIn(0.5F));
                }

                hitTargetInfo = new HitTargetInfo { hp = target.hp, position = target.transform.position, up = target.transform.up };
            }

            // Reports the result through the shell if there is one, otherwise on the event;
            // clearing _shell keeps a later path from counting this bullet again.
            if (this._shell != null)
            {
                this._shell.IncrementHit(hitType, hitTargetInfo);
            }
            else if (onCollision != null)
            {
                onCollision(hitType, hitTargetInfo);
            }
            _shell = null;

            if (_impactEffect != null && didHit)
            {
                // The effect spawns at the target and is rotated so its up axis points from the
                // bullet to the target; subtracting 90 turns Atan2's angle from the x axis into an
                // angle from up.
                ImpactEffect impactEffect = Instantiate(_impactEffect, target.transform.position, Quaternion.identity);

                Vector3 diff = impactEffect.transform.position - this.transform.position;
                float rot_z = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
                impactEffect.transform.rotation = Quaternion.Euler(0f, 0f, rot_z - 90);
            }

            if(didHit)
            {
                PlaySoundimpact(target.isBoss);
            }

            // Hook for subclasses, called after every contact except BulletCollider ones.
            SpecificImpactBehaviour(hitType, hitTargetInfo);
        }
    }

    /// <summary>
    /// Unity overloads == so that a destroyed bullet compares equal to null and is skipped.
    /// Otherwise the bullet is detached, unfrozen and given a speed of 20 along its up axis, then
    /// bounced off without any hit report and removed after 0.5 s.
    /// </summary>
    public void OnBossDestroyedWithBulletStuck(Transform boss)
    {
        if(this == null)
        {
            return;
        }

        hasPositionSettedInBoss = false;
        this.transform.SetParent(null);
        this._rigidBody.isKinematic = false;
        previousVelocity = this.transform.up * 20;
        if (_afterHitCollider != null)
        {
            _afterHitCollider.enabled = false;
        }
        if (_beforeHitCollider != null)
        {
            _beforeHitCollider.enabled = false;
        }
        Bounce(boss, 0.5f, false);
    }

    protected virtual void SpecificImpactBehaviour(HitType hitType, HitTargetInfo hitTargetInfo)
    {

    }

    /// <summary>
    /// Reflects previousVelocity about the collider's up axis and keeps 30%: (0,-10) off up (0,1)
    /// gives (0,10), then (0,3). It adds spin, turns off both colliders and schedules removal. With
    /// hitLogic, it also reports a Missed.
    /// </summary>
    private void Bounce(Transform transformToBounce, float timeToDestroy = 2, bool hitLogic = true)
    {
        var reflection = Vector2.Reflect(previousVelocity, transformToBounce.up);
        reflection.Scale(new Vector2(0.3F, 0.3F));
        _rigidBody.velocity = reflection;
        _rigidBody.angularVelocity = 0;
        _rigidBody.AddTorque(700f, ForceMode2D.Force);
        if (hitLogic)
        {
            if (this._shell != null)
            {
                this._shell.IncrementHit(HitType.Missed, null);
            }
            else if (onCollision != null)
            {
                onCollision(HitType.Missed, null);
            }

            this._shell = null;
        }

        if (_afterHitCollider != null)
        {
            _afterHitCollider.enabled = false;
        }
        if (_beforeHitCollider != null)
        {
            _beforeHitCollider.enabled = false;
        }

        StartCoroutine(DestroyIn(timeToDestroy));
    }

    /// <summary>
    /// Plays the boss or non-boss clip; nothing plays when that clip is not assigned.
    /// </summary>
    public void PlaySoundimpact(bool isBoss)
    {
        if (isBoss)
        {
            if (_impactSound != null)
            {
                SoundManager.instance.PlaySfx(_impactSound, true, 1f, false, true);
            }
        }
        else if (_isNotBossImpactSound != null)
        {
            SoundManager.instance.PlaySfx(_isNotBossImpactSound, true, 1f, false, true);
        }
    }

    /// <summary>
    /// Called when the bullet leaves the track without a contact; it reports one Missed, guarded by
    /// _hasHit, and removes the bullet after 0.5 s.
    /// </summary>
    public void NotifyTriggerExit(GameObject track)
    {
        if (_hasHit)
            return;

        _hasHit = true;
        if (this._shell != null)
        {
            this._shell.IncrementHit(HitType.Missed, null);
        }
        else if (onCollision != null)
        {
            onCollision(HitType.Missed, null);
        }

        StartCoroutine(DestroyIn(0.5F));
        this._shell = null;
    }

    /// <summary>
    /// After one frame, the first enabled trail seen sets trailTime; later trails, and every trail
    /// on reuse, get that value back after SelfDestroy zeroed it.
    /// </summary>
    protected IEnumerator Start()
    {
        yield return null;

        foreach (var tr in GetComponentsInChildren<TrailRenderer>())
        {
            if (tr != null && tr.enabled)
            {
                if (trailTime == -1)
                {
                    trailTime = tr.time;
                }
                else
                {
                    tr.time = trailTime;
                }
            }
        }
    }

    /// <summary>
    /// -1 means no trail time has been captured yet.
    /// </summary>
    float trailTime = -1;

    /// <summary>
    /// Waits, returns the bullet to the pool, then one frame later moves it to x = 0, y = 0 with z
    /// kept.
    /// </summary>
    IEnumerator DestroyIn(float secondsToDestroy)
    {
        yield return new WaitForSeconds(secondsToDestroy);
        SelfDestroy();
        yield return null;
        transform.position = new Vector3(0, 0, transform.position.z);
    }

    /// <summary>
    /// Setting trail time to 0 drops the drawn trail so it does not streak from the old position
    /// when the bullet is reused.
    /// </summary>
    protected void SelfDestroy()
    {
        _rigidBody.velocity = Vector2.zero;

        foreach (var tr in GetComponentsInChildren<TrailRenderer>())
        {
            if (tr != null && tr.enabled)
            {
                tr.time = 0;
            }
        }
        PoolingManager<Bullet>.Instance.DestroyBullet(this);
    }

    /// <summary>
    /// Reruns Start so the trail times zeroed by SelfDestroy are restored.
    /// </summary>
    public override void ReUse()
    {
        StartCoroutine(Start());
    }
}

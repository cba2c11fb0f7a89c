/*
 * A bullet that, on hitting a target, drops out of its flight and spawns a tilted onomatopoeia
 * sprite near the impact. Its trails are turned off at the hit and turned back on when the pool
 * reuses it.
 */
using UnityEngine;

public class NerfBullet : Bullet
{
    [SerializeField] TrailRenderer[] _trailRenderers;
    [SerializeField] Sprite[] _hitSpawningSprites;
    [SerializeField] SpriteRenderer _onomatopeiaItem;

    protected override void SpecificImpactBehaviour(HitType hitType, HitTargetInfo hitTargetInfo)
    {
        if (hitType == HitType.Target)
        {
            // On a target hit, velocity is zeroed, gravity is set to 2, a 100-unit push is applied
            // along the target's up vector and a random spin is added, so the bullet tumbles away.
            _rigidBody.velocity = Vector2.zero;
            _rigidBody.gravityScale = 2f;
            _rigidBody.AddForce(100f * hitTargetInfo.up);
            _rigidBody.angularVelocity = Random.Range(-1000f, 1000f);
            var angle = Random.Range(-25f, 25f);
            // The sprite is placed 0.3 units below the hit point along the target's up vector,
            // rotated by a random angle between -25 and 25 degrees, and shows a randomly chosen
            // sprite.
            var current = Instantiate(_onomatopeiaItem, hitTargetInfo.position - 0.3f * hitTargetInfo.up,
                Quaternion.Euler(0,0,angle));
            current.sprite = _hitSpawningSprites[Random.Range(0, _hitSpawningSprites.Length)];
            foreach (var _trailRenderer in _trailRenderers)
            {
                _trailRenderer.emitting = false;
            }
        }
    }

    public override void ReUse()
    {
        base.ReUse();
        // A pooled bullet still has emitting set to false from its last hit, so ReUse turns the
        // trails back on.
        foreach (var _trailRenderer in _trailRenderers)
        {
            _trailRenderer.emitting = true;
        }
    }
}

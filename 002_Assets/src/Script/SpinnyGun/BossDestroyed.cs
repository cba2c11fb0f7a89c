/*
 * Plays a boss break-up. Two parts show the boss sprite, and each part's sprite mask is turned
 * along the bullet direction and shifted sideways. The parts are then thrown with an impulse and a
 * spin, and the object destroys itself after five seconds.
 */
using UnityEngine;

public class BossDestroyed : MonoBehaviour
{
    [SerializeField] private BossDestroyedPart part1;
    [SerializeField] private BossDestroyedPart part2;

    public void SetParts(Sprite sprite)
    {
        part1.SetSprite(sprite);
        part2.SetSprite(sprite);
    }

    public void LaunchDestruction(Transform boss, Rigidbody2D bullet)
    {
        // Normalizes the bullet's world position, so the direction is measured from the world
        // origin.
        Vector3 directionBullet = bullet.transform.position.normalized;

        transform.rotation = boss.rotation;

        Vector3 positionDest = SetMaskThenGetPosition(boss, directionBullet, part1);
        ApplyForce(part1, directionBullet, boss.transform.position - positionDest);

        Vector3 positionDest2 = SetMaskThenGetPosition(boss, directionBullet, part2);
        ApplyForce(part2, directionBullet, boss.transform.position - positionDest2);

        Destroy(gameObject, 5);
    }

    private Vector3 SetMaskThenGetPosition(Transform boss, Vector3 directionBullet, BossDestroyedPart part)
    {
        part.transform.localPosition = Vector3.zero;

        SpriteMask mask = part.GetComponentInChildren<SpriteMask>();

        // The mask's starting side decides which way it is shifted, so each part keeps its own
        // half.
        bool left = mask.transform.localPosition.x < 0;

        mask.transform.localPosition = Vector3.zero;
        mask.transform.up = directionBullet;

        // The offset scales with the object's world scale: at scale 2 it is 0.708.
        float decalX = 0.354f * transform.lossyScale.x;

        if (left)
        {
            mask.transform.position = mask.transform.position - mask.transform.right.normalized * decalX;
        }
        else
        {
            mask.transform.position = mask.transform.position + mask.transform.right.normalized * decalX;
        }

        return mask.transform.position;
    }

    private void ApplyForce(BossDestroyedPart part, Vector3 directionBullet, Vector3 directionLaunch)
    {
        // Pushes the part away from its mask position at ten times that offset, and back against
        // the bullet direction at five times.
        Vector2 result = (new Vector2(directionLaunch.x, directionLaunch.y) * 10) - new Vector2(directionBullet.x, directionBullet.y) * 5;
        part.GetComponent<Rigidbody2D>().AddForce(result, ForceMode2D.Impulse);
        part.GetComponent<Rigidbody2D>().angularVelocity = 150;
    }
}

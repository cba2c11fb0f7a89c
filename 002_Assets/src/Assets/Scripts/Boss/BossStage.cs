/*
 * Boss stage data: BossPhase holds one phase's movement settings with a random duration, and
 * BossStage finds its boss Target among the spawnable targets on its four sides so it can cache
 * the boss's hp and sprite.
 */
using UnityEngine;

[System.Serializable]
public struct BossPhase
{
    public float minDuration;
    public float maxDuration;
    public float speed;

    public bool tp;
    public TpData tpDatas;

    public bool shouldTurnAround;
    public TurnAroundData turnAroundData;

    public float GetDuration()
    {
        // The float overload of Random.Range includes both ends and draws a new value on each
        // call, so every phase run can last a different time.
        return Random.Range(minDuration, maxDuration);
    }
}

[CreateAssetMenu(fileName = "BossStage", menuName = "SG/Boss Stage", order = 1)]
public class BossStage : Stage
{
    [Header("Boss specific")]
    public string id;
    public LocalizationKey bossNameKey;
    public bool inverseOnHit;

    public BossPhase[] phases;

    private int _bossHp;
    public Sprite bossSprite;
    public Sprite overrideSprite;

    /// <summary>
    /// Any positive value replaces the boss target's own hp in UpdateBossInfo; the default -1, or
    /// 0, keeps the target's hp.
    /// </summary>
    public int multiplePartsBossLife = -1;

    public int bossHp
    {
        get { return _bossHp; }
    }

    /// <summary>
    /// Must run before bossHp or bossSprite are read, since _bossHp is only set here. It searches
    /// bottom, right, top, then left, and the first side with a boss wins. If no side has one, it
    /// logs an error and leaves hp and sprite unchanged.
    /// </summary>
    public void UpdateBossInfo()
    {
        Target boss = GetBossTarget(bottomTargets);

        if (boss == null)
        {
            boss = GetBossTarget(rightTargets);
        }

        if (boss == null)
        {
            boss = GetBossTarget(topTargets);
        }

        if (boss == null)
        {
            boss = GetBossTarget(leftTargets);
        }

        if (boss == null)
        {
            Debug.LogError("This boss stage does not have a Boss Target.", this);
            return;
        }

        if (multiplePartsBossLife > 0)
        {
            _bossHp = multiplePartsBossLife;
        }
        else
        {
            _bossHp = boss.hp;
        }

        if (overrideSprite != null)
        {
            bossSprite = overrideSprite;
        }
        else
        {
            // Takes the sprite of the first SpriteRenderer found on the boss or its children.
            bossSprite = boss.GetComponentInChildren<SpriteRenderer>().sprite;
        }
    }

    /// <summary>
    /// Returns the first entry whose oldPrefab is flagged isBoss. A null array returns null, and
    /// entries with no oldPrefab are skipped.
    /// </summary>
    private Target GetBossTarget(SpawnableTarget[] targets)
    {
        if (targets == null)
        {
            return null;
        }

        foreach (var objectToCheck in targets)
        {
            if (objectToCheck.oldPrefab != null && objectToCheck.oldPrefab.isBoss)
            {
                return objectToCheck.oldPrefab;
            }
        }

        return null;
    }
}

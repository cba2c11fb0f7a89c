/*
 * Stage asset holding the targets spawned on each of four sides, a speed and two swap flags.
 * Whenever Unity validates it in the editor, OnValidate runs every side's array through
 * SetTargets, which fills in or corrects each entry's type and prefab using lookups on
 * SpinnyGunMode.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Stage", menuName = "SG/Stage", order = 1)]
public class Stage : ScriptableObject
{
    public SpawnableTarget[] bottomTargets;
    public SpawnableTarget[] rightTargets;
    public SpawnableTarget[] topTargets;
    public SpawnableTarget[] leftTargets;

    public float speed = 1f;

    public bool canSwapLeftRight = true;
    public bool canSwapTopBottom = true;

    public void OnValidate()
    {
        List<Target> availableTargets = SpinnyGunMode.GetAvailableTargets();

        bool save = SetTargets(bottomTargets, availableTargets);
        save = SetTargets(rightTargets, availableTargets) || save;
        save = SetTargets(topTargets, availableTargets) || save;
        save = SetTargets(leftTargets, availableTargets) || save;
    }

    /// <summary>
    /// Parcours les target et corrige les valeurs
    /// </summary>
    private bool SetTargets(SpawnableTarget[] targets, List<Target> availableTargets)
    {
        bool save = false;

        // Each entry is fixed on its own, so walking backward gives the same result as walking
        // forward.
        for (int cptTarget = targets.Length - 1; cptTarget >= 0; --cptTarget)
        {
            // A random ball with no prefab yet gets a random prefab of the requested size.
            if (targets[cptTarget].oldPrefab == null && targets[cptTarget].typeTarget == Target.TargetType.RANDOM_BALL)
            {
                targets[cptTarget].oldPrefab = SpinnyGunMode.GetRandomTarget(targets[cptTarget].sizeTarget);
                save = true;
            }
            else if (targets[cptTarget].oldPrefab != null && targets[cptTarget].typeTarget == Target.TargetType.RANDOM_BALL && targets[cptTarget].sizeTarget != Target.TargetSize.NONE && targets[cptTarget].sizeTarget != targets[cptTarget].oldPrefab.GetSizeThisTarget())
            {
                // A random ball whose prefab has a different size is re-rolled; size NONE keeps
                // whatever prefab is already set.
                targets[cptTarget].oldPrefab = SpinnyGunMode.GetRandomTarget(targets[cptTarget].sizeTarget);
                save = true;
            }
            else if (targets[cptTarget].oldPrefab != null && targets[cptTarget].typeTarget == Target.TargetType.NONE)
            {
                // Type NONE with a prefab set takes the prefab's own type, so assigning a prefab
                // fills in the type.
                targets[cptTarget].typeTarget = targets[cptTarget].oldPrefab.GetTypeThisTarget();
                save = true;
            }
            else if (targets[cptTarget].typeTarget != Target.TargetType.NONE && targets[cptTarget].typeTarget != Target.TargetType.RANDOM_BALL)
            {
                // A concrete type reloads its prefab only when it is missing or of another type; a
                // size change alone leaves the prefab as is.
                if (targets[cptTarget].oldPrefab == null || targets[cptTarget].oldPrefab.GetTypeThisTarget() != targets[cptTarget].typeTarget)
                {
                    targets[cptTarget].oldPrefab = SpinnyGunMode.GetTarget(targets[cptTarget].typeTarget, targets[cptTarget].sizeTarget);
                    save = true;
                }
            }
        }

        // True when any entry on this side was changed.
        return save;
    }
}

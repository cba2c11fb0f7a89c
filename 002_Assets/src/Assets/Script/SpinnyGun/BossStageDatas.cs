/*
 * Snapshot of one boss: its stage, difficulty and beaten flag. It keeps the prefab only when the
 * boss is beaten and the prefab has an Animator; otherwise bossPrefab stays null.
 */
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class BossStageDatas
{
    public BossStage stageBoss;
    public uint bossdifficulty;

    public bool hasBeenBeaten;
    
    public GameObject bossPrefab;
 

    public BossStageDatas(BossStage stageBoss, uint bossDifficulty, bool hasBeenBeaten, GameObject prefab)
    {
        this.stageBoss = stageBoss;
        this.bossdifficulty = bossDifficulty;

        this.hasBeenBeaten = hasBeenBeaten;

        if (hasBeenBeaten)
        {
            if (prefab.GetComponent<Animator>() != null)
            {
                bossPrefab = prefab;
            }
        }
    }


    
}

/*
 * Tracks boss progress for the spinning gun mode: which bosses were beaten, each boss's
 * difficulty, the rarity and XP tied to a difficulty, and a chain of guns unlocked one after
 * another by killing bosses. Beaten flags and the gun index live in PlayerPrefs. The
 * boss-to-difficulty map and the secret boss list are static and are rebuilt by
 * GetListBossesAfterAnalyseBeaten, which GetDifficultyFromBoss calls on first use. SetBossAsFought
 * writes a flag and then raises onBossUnloked with fresh boss data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TORDATRA.TelbetorStarterKit;

public class BossManager : SingletonMB<BossManager>
{
    private const string _keyBossFoughtPlayerPref = "BOSS_FOUGHT_";

    [SerializeField] private BossGun[] _gunsToUnlock = null;
    /// <summary>
    /// Each entry ties a rarity to a difficulty level and an XP reward. The lookups below return
    /// the first matching entry.
    /// </summary>
    [SerializeField] private BossRarityProperties[] _rarityProperties = null;
    [SerializeField] private BossDestroyed _templateBossDestroyed = null;

    public delegate void OnBossUnloked(BossStageDatas boss);
     
    public  static event OnBossUnloked onBossUnloked; 

    public BossDestroyed DestroyBoss()
    {
        return Instantiate(_templateBossDestroyed);
    }
    
    /// <summary>
    /// Returns -1 when the table is empty or no entry has this rarity.
    /// </summary>
    public int GetBossDifficultyLevel(SkinRarity rarity)
    {
        if (_rarityProperties == null || _rarityProperties.Length == 0)
        {
            return -1;
        }
        
        foreach (var prop in _rarityProperties)
        {
            if (prop.rarity == rarity)
            {
                return prop.difficultyLevel;
            }
        }

        return -1;
    }

    /// <summary>
    /// Falls back to COMMON when no entry has exactly this difficulty.
    /// </summary>
    public SkinRarity GetRarityFromDifficulty(uint difficulty)
    {
        if (_rarityProperties == null || _rarityProperties.Length == 0)
        {
            return SkinRarity.COMMON;
        }
        
        foreach (var prop in _rarityProperties)
        {
            if (prop.difficultyLevel == difficulty)
            {
                return prop.rarity;
            }
        }

        return SkinRarity.COMMON;
    }

    public int GetXpReward(SkinRarity bossRarity)
    {
        if (_rarityProperties == null || _rarityProperties.Length == 0)
        {
            return 0;
        }
        
        foreach (var prop in _rarityProperties)
        {
            if (prop.rarity == bossRarity)
            {
                return prop.xpReward;
            }
        }
        
        return 0;
    }

    public SkinRarity GetBossRarity(string bossId)
    {
        uint difficulty = GetDifficultyFromBoss(bossId); 
        
        // Scans from the end and returns the rarity of the last entry whose level is at or below
        // the boss difficulty. With levels 0, 2 and 5 in that order, difficulty 3 gives the second
        // entry's rarity. An unknown boss has difficulty 0, so it gets the last entry at or below
        // 0, or COMMON if there is none.
        for (int i = _rarityProperties.Length - 1; i >= 0; i--)
        {
            if (difficulty >= _rarityProperties[i].difficultyLevel)
            {
                return _rarityProperties[i].rarity;
            }
        }

        return SkinRarity.COMMON;
    }

    private static Dictionary<string, uint> _dictionnaryBossToDifficulty = null;
    
    private const string BOSS_GUN_INDEX = "BOSS_GUN";

    /// <summary>
    /// Holds the secret boss stages of the last mode that GetListBossesAfterAnalyseBeaten analysed.
    /// It stays empty until that call, so lookup by id and the debug routine see no secret bosses
    /// before then.
    /// </summary>
    private static List<BossSecretStage> bossSecretStages = new List<BossSecretStage>();
    
    /// <summary>
    /// Number of boss kills needed for the gun at the stored index, or -1 once every gun is
    /// unlocked.
    /// </summary>
    public int currentBossCountToUnlock
    {
        get
        {
            if (HasUnlockedAllGuns())
            {
                return -1;
            }
            
            return _gunsToUnlock[currentBossIndex].bossCountToKill;
        }
    }

    public static int currentBossIndex
    {
        get { return PlayerPrefs.GetInt(BOSS_GUN_INDEX, 0); }
    }

    public void SetBossAsFought(BossStage boss, bool beaten = true)
    {
        // When beaten is false the flag is deleted, so GetIfBossHasBeenBeaten reports false again.
        // PlayerPrefs.Save is not called here.
        string key = _keyBossFoughtPlayerPref + boss.id;
        
        if (beaten)
        {
            PlayerPrefs.SetInt(key, 1);
        }
        else if (PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.DeleteKey(key);
        }

        if (onBossUnloked != null)
        {
            // The difficulty lookup may build the static map on first use, which walks every mode.
            BossStageDatas newBoss = new BossStageDatas(boss, GetDifficultyFromBoss(boss.id), beaten, GetPrefabBossFromStage(boss));
            
            onBossUnloked.Invoke(newBoss);
        }
    }


    /// <summary>
    /// Picks the oldPrefab of the first target, checking the left, right, top and bottom lists in
    /// that order. Returns null when all four are empty.
    /// </summary>
    public static GameObject GetPrefabBossFromStage(BossStage boss)
    {
        if (boss == null)
        {
            return null;
        }
        
        if (boss.leftTargets.Length > 0)
        {
            return boss.leftTargets[0].oldPrefab.gameObject;
        }
        
        if (boss.rightTargets.Length > 0)
        {
            return boss.rightTargets[0].oldPrefab.gameObject;
        }
        
        if (boss.topTargets.Length > 0)
        {
            return boss.topTargets[0].oldPrefab.gameObject;
        }
        
        if (boss.bottomTargets.Length > 0)
        {
            return boss.bottomTargets[0].oldPrefab.gameObject;
        }

        return null;
    }

    public uint GetDifficultyFromBoss(string bossID)
    {
        // Building the list fills the map as a side effect; the returned list is discarded.
        if (_dictionnaryBossToDifficulty == null)
        {
            GetListBossesAfterAnalyseBeaten();
        }

        if (_dictionnaryBossToDifficulty == null)
        {
            Debug.LogError("Null dico can't init");
        }
        else
        {
            if (_dictionnaryBossToDifficulty.ContainsKey(bossID))
            {
                return _dictionnaryBossToDifficulty[bossID];
            }
            else
            {
                Debug.LogError("Cant find " + bossID + " " + _dictionnaryBossToDifficulty.Count);
            }
        }

        // An unknown id logs an error and gives difficulty 0.
        return 0;
    }

    public void DEBUG_SetAllBossesAsBeaten(bool beaten)
    { 
        List<SpinnyGunMode> spinnyGunModes = MainProcess.instance.GetAllModes<SpinnyGunMode>();

        foreach (SpinnyGunMode sp in spinnyGunModes)
        {
            foreach(StagePool pool in sp.GetBossPools())
            {

                foreach (Stage st in pool.stages)
                {
                    BossStage castedStage = st as BossStage;
                    if (castedStage != null)
                    {
                        SetBossAsFought(castedStage, beaten);
                    }
                }
            }
        }

        foreach (BossSecretStage bss in bossSecretStages)
        {
            BossStage castedStage = bss;
            
            if (castedStage != null)
            {
                SetBossAsFought(castedStage, beaten);
            }
        }
    }


    /// <summary>
    /// Records the pool's difficulty for the id. A repeated id logs an error and keeps the first
    /// difficulty, but still produces an entry.
    /// </summary>
    private BossStageDatas AnalyseBoss(BossStage castedStage, uint minStage)
    {
        string bossID = castedStage.id ;

        bool hasBeenBeaten = GetIfBossHasBeenBeaten(bossID);

        if (_dictionnaryBossToDifficulty.ContainsKey(bossID))
        {
            Debug.LogError("Two bosses "+bossID);
        }
        else
        {
            _dictionnaryBossToDifficulty.Add(bossID, minStage);

        }

        return new BossStageDatas(castedStage, minStage, hasBeenBeaten, GetPrefabBossFromStage(castedStage));
    }

    public bool GetIfBossHasBeenBeaten(string bossId)
    {

        bool hasBeenBeaten = false;
        
        if (PlayerPrefs.HasKey(_keyBossFoughtPlayerPref+bossId) && PlayerPrefs.GetInt(_keyBossFoughtPlayerPref+bossId) > 0)
        {
            hasBeenBeaten = true;
        }
        else
        {
            hasBeenBeaten = false;
        }

        return hasBeenBeaten;

    }
    public List<BossStageDatas> GetListBossesAfterAnalyseBeaten()
    {
        List<BossStageDatas> bossesStages = new List<BossStageDatas>();
        
        List<SpinnyGunMode> spinnyGunModes = MainProcess.instance.GetAllModes<SpinnyGunMode>();
       
        // Replaces the map on each call, so difficulties follow the current modes and pools.
        _dictionnaryBossToDifficulty = new Dictionary<string, uint>();

        List<Stage> stagesAlreadyGotten = new List<Stage>();
        
        foreach (SpinnyGunMode sp in spinnyGunModes)
        {
            
            foreach (StagePool pool in sp.GetBossPools())
            {
                foreach (Stage st in pool.stages)
                {
                    // A stage object that appears in several pools or modes is analysed once, with
                    // the difficulty of the first pool where it was found.
                    if (!stagesAlreadyGotten.Contains(st))
                    {
                        stagesAlreadyGotten.Add(st);
                        BossStage castedStage = st as BossStage;
                        if (castedStage != null)
                        {
                            bossesStages.Add(AnalyseBoss(castedStage, pool.bossDifficulty));
                        }
                    }
                }
            }
            
            bossSecretStages = sp.GetSecretBossPools().ToList();

            foreach (BossSecretStage bss in bossSecretStages)
            {
                BossStage castedStage = bss;
                if (castedStage != null)
                {
                    // Every secret boss gets difficulty 100, and secret bosses are not
                    // deduplicated across modes.
                    bossesStages.Add(AnalyseBoss(castedStage, 100));
                }
            }
            
        }


        return bossesStages;

    }

    public BossSecretStage GetBossSecretStageFromBoss(string bossId)
    {
        foreach (BossSecretStage bss in bossSecretStages)
        {
            if (bss.id == bossId)
            {
                return bss;
            }
        }
        
        Debug.LogError("Cant find "+ bossId);

        return null;
    }

    public SGSkinData GetCurrentUnlockableGun()
    {
        int index = currentBossIndex;
        
        // Returns null once the index reaches the end of the chain.
        if (index >= _gunsToUnlock.Length)
        {
            return null;
        }
        
        return _gunsToUnlock[index].gun;
    }

    public void UnlockCurrentGun()
    {
        SGSkinData gun = GetCurrentUnlockableGun();
        
        // The gun is unlocked and selected before the stored index advances, and the new index is
        // saved at once.
        SkinManager.instance.UnlockSkin(gun, true);
        SkinManager.instance.SetSelectedSkin(gun);

        int index = currentBossIndex;
        index++;
        PlayerPrefs.SetInt(BOSS_GUN_INDEX, index);
        
        PlayerPrefs.Save();
    }

    public bool HasUnlockedAllGuns()
    {
        // The index must equal the chain length exactly for the chain to count as complete.
        return currentBossIndex == _gunsToUnlock.Length;
    }

    /// <summary>
    /// Counts the kills toward the current gun: the total minus the kills needed for all earlier
    /// guns. With counts 3 and 5 and index 1, 4 kills gives 1.
    /// </summary>
    public int ComputeCurrentProgression(int killedBossesCount)
    {
        if (HasUnlockedAllGuns())
        {
            return -1;
        }
        
        int index = currentBossIndex;

        int bossSum = 0;
        
        for (int i = 0; i < index; i++)
        {
            bossSum += _gunsToUnlock[i].bossCountToKill;
        }

        return killedBossesCount - bossSum;
    }
}


[Serializable]
public class BossGun
{
    public SGSkinData gun;
    /// <summary>
    /// Kills needed for this gun alone; ComputeCurrentProgression adds up the counts of earlier
    /// entries.
    /// </summary>
    public int bossCountToKill;
}

/*
 * Hands out stages without repeats: GetAvailableStages fills the working list from stages when it
 * is empty, and UseStage removes each picked stage, so a full refill happens only after all are
 * used.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[System.Serializable]
public struct StagePool
{
    [Tooltip("Minimum stage count from which stages are picked from this pool (for a boss pool, it's the number of encountered bosses).")]
    [FormerlySerializedAs("minStage")]
    [FormerlySerializedAs("OLD_minStage")]
    public uint bossDifficulty;
    public List<float> proba;
    public Stage[] stages;

    List<Stage> _availableStages;
    public void SetStagesAvailable() 
    {
        // Refills only when exhausted, so used stages stay out until every one has been picked.
        if (_availableStages == null || _availableStages.Count == 0)
        {
            _availableStages = stages.ToList();
        }
    }

    /// <summary>
    /// Expects the list to have been built by GetAvailableStages or SetStagesAvailable first.
    /// </summary>
    public void UseStage(Stage stage) 
    {
        if (_availableStages.Contains(stage))
        {
            _availableStages.Remove(stage);
        }
        else
        {
            Debug.LogError($"No stage {stage} {_availableStages.Count}");
        }
    }

    public List<Stage> GetAvailableStages() 
    {
        SetStagesAvailable();
        return _availableStages;
    }
}

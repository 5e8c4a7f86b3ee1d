using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A mode's course. The stage groups repeat round after round (round 1 plays from the first), and
/// each round plays one stage of its group.
/// </summary>
public class CourseSetting : ScriptableObject
{
    [Tooltip("ラウンド順のステージ候補。最後まで進むと最初に戻る")]
    public StageGroup[] stageGroups;

    /// <summary>
    /// Picks a stage of the round's group that is not among the recent ids; when all are, one of
    /// those played longest ago. prevStageIds runs from oldest to newest.
    /// </summary>
    public int GetStageIdByRound(int round, Queue<int> prevStageIds)
    {
        int[] stageIds = stageGroups[(round - 1) % stageGroups.Length].stageIds;
        int[] prev = prevStageIds.ToArray();

        var candidates = new List<int>();
        int oldest = int.MaxValue;
        foreach (int id in stageIds)
        {
            // -1 は直近に使われていない
            int last = Array.LastIndexOf(prev, id);
            if (last < oldest)
            {
                oldest = last;
                candidates.Clear();
            }
            if (last == oldest)
            {
                candidates.Add(id);
            }
        }
        return candidates[UnityEngine.Random.Range(0, candidates.Count)];
    }
}

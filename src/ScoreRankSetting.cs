using UnityEngine;

/// <summary>
/// A mode's score ranks for the result.
/// </summary>
public class ScoreRankSetting : ScriptableObject
{
    [Tooltip("スコアランク。低いランクから順に並べる")]
    public ScoreRank[] data;
}

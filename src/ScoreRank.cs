using UnityEngine;

/// <summary>
/// A rank reached when both round and score are at least these.
/// </summary>
[System.Serializable]
public class ScoreRank
{
    public int round;
    public long score;
    [Tooltip("ランク到達で得られるコイン")]
    public int bonusCoin;
    public string rankName;
    public Sprite image;
}

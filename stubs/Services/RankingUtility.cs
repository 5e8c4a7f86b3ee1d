// Plain stand-in for the leaderboard/achievement service: never signed in, sends nothing, says so in the log.
using UnityEngine;

public static class RankingUtility
{
    public static void Auth() { Debug.Log("Ranking: not signed in"); }
    public static void SendScore(long score, string leaderboardId) { Debug.Log("Ranking: not signed in, score " + score + " not sent"); }
    public static void CheckAchievement_NormalRound(int round) { }
    public static void ShowLeaderboardUI(string leaderboardId) { Debug.Log("Ranking: not signed in"); }
    public static void ShowAchievement() { Debug.Log("Ranking: not signed in"); }
}

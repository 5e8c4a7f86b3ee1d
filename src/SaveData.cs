/*
 * Holds every saved value in static fields that mirror PlayerPrefs keys of the same name. The
 * static constructor calls Load before any member is first used, so readers never see unloaded
 * defaults. Longs and DateTimes go through GetLong as decimal strings, since PlayerPrefs only
 * holds int, float and string. The tutorial marks save themselves at once, while other changes
 * need SaveAll and then Flush to reach storage. The key and bonus checks compare these timestamps
 * with the local clock.
 */
using System;
using UnityEngine;

/// <summary>
/// The saved state, kept in PlayerPrefs under the fields' names. Load runs on first use; call it
/// again to read PlayerPrefs anew. SaveAll writes every value to PlayerPrefs, Flush saves them.
/// </summary>
public static class SaveData
{
    // スペシャルキー、ボーナスコインが再びもらえるまでの分数
    private const int KeyIntervalMin = 60;
    /// <summary>
    /// CheckNextBonusTime uses this: a bonus taken at 12:00 is offered again from 12:30, and
    /// GameContext.CheckBonusCoin reads that check.
    /// </summary>
    private const int BonusIntervalMin = 30;

    public static long normalHighScore;
    public static long specialHighScore;
    public static long challengeHighScore;
    public static long event1HighScore;

    public static int currentNormalRound;
    public static int highestNormalRound;
    public static int highestEvent1Round;

    public static int normalPlayCount;
    public static int specialPlayCount;
    public static int challengePlayCount;
    public static int event1PlayCount;

    public static int coin;
    public static int specialKey;
    /// <summary>
    /// Both are compared with DateTime.Now, in local time, and round-trip through PlayerPrefs as
    /// Ticks strings.
    /// </summary>
    public static DateTime lastKeyTime;
    public static DateTime lastBonusTime;

    public static int currentPlayerId;

    public static bool enableSound;
    public static bool adTutorialFlag;
    public static bool menuTutorialFlag;
    public static bool rankingUtilityAuthOnce;
    public static bool reviewed;
    public static int reviewCounter;

    /// <summary>
    /// Level of each character by id; 0 means not owned. Saved as "playerLevels", comma separated.
    /// </summary>
    private static int[] playerLevels;

    /// <summary>
    /// Runs once, before the first access to any member, which fills every field.
    /// </summary>
    static SaveData()
    {
        Load();
    }

    public static void Load()
    {
        normalHighScore = GetLong("normalHighScore");
        specialHighScore = GetLong("specialHighScore");
        challengeHighScore = GetLong("challengeHighScore");
        event1HighScore = GetLong("event1HighScore");

        // Missing keys fall back to these defaults; a fresh save starts Normal mode at round 1.
        currentNormalRound = PlayerPrefs.GetInt("currentNormalRound", 1);
        highestNormalRound = PlayerPrefs.GetInt("highestNormalRound", 0);
        highestEvent1Round = PlayerPrefs.GetInt("highestEvent1Round", 0);

        normalPlayCount = PlayerPrefs.GetInt("normalPlayCount", 0);
        specialPlayCount = PlayerPrefs.GetInt("specialPlayCount", 0);
        challengePlayCount = PlayerPrefs.GetInt("challengePlayCount", 0);
        event1PlayCount = PlayerPrefs.GetInt("event1PlayCount", 0);

        coin = PlayerPrefs.GetInt("coin", 0);
        specialKey = PlayerPrefs.GetInt("specialKey", 0);
        // 未保存なら DateTime.MinValue、つまりずっと前
        lastKeyTime = new DateTime(GetLong("lastKeyTime"));
        lastBonusTime = new DateTime(GetLong("lastBonusTime"));

        currentPlayerId = PlayerPrefs.GetInt("currentPlayerId", 0);

        // Booleans are kept as int 1 or 0; sound starts on when nothing is saved.
        enableSound = PlayerPrefs.GetInt("enableSound", 1) == 1;
        adTutorialFlag = PlayerPrefs.GetInt("adTutorialFlag", 0) == 1;
        menuTutorialFlag = PlayerPrefs.GetInt("menuTutorialFlag", 0) == 1;
        rankingUtilityAuthOnce = PlayerPrefs.GetInt("rankingUtilityAuthOnce", 0) == 1;
        reviewed = PlayerPrefs.GetInt("reviewed", 0) == 1;
        reviewCounter = PlayerPrefs.GetInt("reviewCounter", 0);

        // 最初はキャラクター0だけをレベル1で持っている
        playerLevels = Array.ConvertAll(PlayerPrefs.GetString("playerLevels", "1").Split(','), int.Parse);
    }

    public static void SaveAll()
    {
        // Strings, because an int would overflow past 2,147,483,647; GetLong parses them back.
        PlayerPrefs.SetString("normalHighScore", normalHighScore.ToString());
        PlayerPrefs.SetString("specialHighScore", specialHighScore.ToString());
        PlayerPrefs.SetString("challengeHighScore", challengeHighScore.ToString());
        PlayerPrefs.SetString("event1HighScore", event1HighScore.ToString());

        PlayerPrefs.SetInt("currentNormalRound", currentNormalRound);
        PlayerPrefs.SetInt("highestNormalRound", highestNormalRound);
        PlayerPrefs.SetInt("highestEvent1Round", highestEvent1Round);

        PlayerPrefs.SetInt("normalPlayCount", normalPlayCount);
        PlayerPrefs.SetInt("specialPlayCount", specialPlayCount);
        PlayerPrefs.SetInt("challengePlayCount", challengePlayCount);
        PlayerPrefs.SetInt("event1PlayCount", event1PlayCount);

        PlayerPrefs.SetInt("coin", coin);
        PlayerPrefs.SetInt("specialKey", specialKey);
        // The tick count is stored, and Load rebuilds the DateTime from it with new
        // DateTime(ticks).
        PlayerPrefs.SetString("lastKeyTime", lastKeyTime.Ticks.ToString());
        PlayerPrefs.SetString("lastBonusTime", lastBonusTime.Ticks.ToString());

        PlayerPrefs.SetInt("currentPlayerId", currentPlayerId);

        PlayerPrefs.SetInt("enableSound", enableSound ? 1 : 0);
        PlayerPrefs.SetInt("adTutorialFlag", adTutorialFlag ? 1 : 0);
        PlayerPrefs.SetInt("menuTutorialFlag", menuTutorialFlag ? 1 : 0);
        PlayerPrefs.SetInt("rankingUtilityAuthOnce", rankingUtilityAuthOnce ? 1 : 0);
        PlayerPrefs.SetInt("reviewed", reviewed ? 1 : 0);
        PlayerPrefs.SetInt("reviewCounter", reviewCounter);

        // Levels [1, 0, 2] become "1,0,2", which Load splits and parses back.
        PlayerPrefs.SetString("playerLevels", string.Join(",", playerLevels));
    }

    public static void Flush()
    {
        // SaveAll only fills PlayerPrefs; this call writes it to storage.
        PlayerPrefs.Save();
    }

    public static bool CheckNextKeyTime()
    {
        // With a key taken at 10:15, this turns true at 11:15.
        return DateTime.Now >= lastKeyTime.AddMinutes(KeyIntervalMin);
    }

    /// <summary>
    /// Minutes until a special key can be taken again, rounded up; 0 when it can be taken now.
    /// </summary>
    public static int GetNextKeyRestMin()
    {
        // Taken at 10:00 and asked at 10:20:30, 39.5 minutes remain and the ceiling gives 40;
        // after 11:00 the span is negative and Max clamps it to 0.
        return Math.Max(0, (int)Math.Ceiling((lastKeyTime.AddMinutes(KeyIntervalMin) - DateTime.Now).TotalMinutes));
    }

    public static bool CheckNextBonusTime()
    {
        return DateTime.Now >= lastBonusTime.AddMinutes(BonusIntervalMin);
    }

    public static int GetPlayerLevel(int id)
    {
        // Ids at or beyond the saved array's length read as not owned.
        return id < playerLevels.Length ? playerLevels[id] : 0;
    }

    /// <summary>
    /// Sum of the levels of all characters owned.
    /// </summary>
    public static int GetTotalLevel()
    {
        // A fresh save holds "1", so the total starts at 1.
        int total = 0;
        foreach (int level in playerLevels)
        {
            total += level;
        }
        return total;
    }

    public static void MarkAdTutorialFlag()
    {
        adTutorialFlag = true;
        // Saved at once, unlike SaveAll, which still needs Flush.
        PlayerPrefs.SetInt("adTutorialFlag", 1);
        PlayerPrefs.Save();
    }

    public static void MarkMenuTutorialFlag()
    {
        menuTutorialFlag = true;
        // Same immediate write and save as MarkAdTutorialFlag.
        PlayerPrefs.SetInt("menuTutorialFlag", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Flips the sound setting and writes it to PlayerPrefs (Flush saves it); turning it off
    /// silences what is playing.
    /// </summary>
    public static void ToggleEnableSound()
    {
        enableSound = !enableSound;
        // Only set here; it is not saved until Flush.
        PlayerPrefs.SetInt("enableSound", enableSound ? 1 : 0);
        if (!enableSound)
        {
            // The Play methods already skip while sound is off; these stop what began earlier, and
            // each calls Setup, which may create the SoundManager object.
            SoundManager.StopBgm();
            SoundManager.StopJingle();
            SoundManager.StopAllSe();
        }
    }

    private static long GetLong(string key)
    {
        // A missing key reads as "0"; text that is not a whole number makes long.Parse throw.
        return long.Parse(PlayerPrefs.GetString(key, "0"));
    }
}

// The base of the tests that play one stage alone (a debug build) with a chosen character.
using UnityEngine;

public abstract class StageTest : GameTest
{
    // Owns every character at level 1, picks `id`, loads stage `n` and runs until the player stands at its start.
    protected void Play(int n, int id = 0)
    {
        PlayerPrefs.SetString("playerLevels", "1,1,1,1,1,1");
        PlayerPrefs.SetInt("currentPlayerId", id);
        SaveData.Load();
        Run("load Stage" + n);
        for (int i = 0; i < 50 && !Active(P); i++) Run("wait 0.1");
    }

    protected static string P { get { return "Player" + SaveData.currentPlayerId + "(Clone)"; } }

    protected static T Get<T>(string path) where T : Component { return Find(path).GetComponent<T>(); }

    protected static float X(string path) { return Find(path).transform.position.x; }
}

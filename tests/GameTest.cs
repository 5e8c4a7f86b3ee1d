// The base of every test: a fresh engine, save folder and game state, then the start's own steps (host/
// Commands), so that a test drives the game as a player at the start would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    // The game's and the stand-ins' static settings as a new start has them, before any test changed them.
    static readonly Dictionary<FieldInfo, object> initial = new Dictionary<FieldInfo, object>();

    static GameTest()
    {
        foreach (var t in new[] { typeof(GameContext), typeof(DebugContext), typeof(GlobalSetting),
            typeof(UnityEngine.Advertisements.Advertisement), typeof(DialogManager), typeof(SocialConnector) })
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsLiteral && !f.IsInitOnly) initial[f] = f.GetValue(null);
    }

    protected readonly List<string> log = new List<string>();
    readonly string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        EngineHost.Log = log.Add;
        ObjectPool.DeleteAll();
        Directory.CreateDirectory(dir);
        EngineHost.Reset(dir);
        foreach (var f in initial) f.Key.SetValue(null, f.Value);
        SaveData.Load();
        Commands.Start(dir);
    }

    public void Dispose()
    {
        EngineHost.Log = Console.WriteLine;
        Directory.Delete(dir, true);
    }

    // Runs the start's typed commands, one a line.
    protected void Run(params string[] lines)
    {
        foreach (var line in lines) Commands.Run(line);
    }

    protected static GameObject Find(string path)
    {
        return Commands.Find(path, true);
    }

    protected static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    // The active objects of a tag that have a name.
    protected static GameObject[] All(string tag, string name)
    {
        return GameObject.FindGameObjectsWithTag(tag).Where(g => g.name == name).ToArray();
    }

    // Which way it faces: 1 right, -1 left.
    protected static float Facing(string path)
    {
        return (Find(path).transform.rotation * Vector3.right).x;
    }

    protected static bool Active(string path)
    {
        var g = Find(path);
        return g != null && g.activeInHierarchy;
    }

    // Closes the first-start tutorial and starts a Normal game up to its first round's play, past the spawn
    // invincibility.
    protected void StartNormalGame()
    {
        Run("click Canvas/FirstTutorial/CloseButton", "click Canvas/NormalButton", "wait 4",
            "click Common/Canvas/GameStartTutorial/NextButton", "click Common/Canvas/GameStartTutorial/GameStart", "wait 2");
    }

    // A new start on the same save folder; GameContext is kept as it is.
    protected void Restart()
    {
        EngineHost.Reset(dir);
        SaveData.Load();
        Commands.Start(dir);
    }
}

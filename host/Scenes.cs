// Registers every scene and prefab of the game with the engine stand-in: what Unity would load from the
// project's scene and prefab files. The scenes the code loads but that hold no script here (GameResult, Gacha,
// PlayerChange, DebugMenu, SoundCheck, StageCheck) are not registered: loading one logs an error and loads nothing.
using UnityEngine;

public static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("MainMenu", MenuScene.Build);
        EngineHost.RegisterScene("RoundStart", RoundStartScene.Build);
        Stages.Register();
        Prefabs.Register();
    }
}

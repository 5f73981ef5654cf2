using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A fresh game for each test: the engine reset, GameData's singleton dropped, save data in a new
/// temporary folder, the game's server started (once per run), scene "test" loaded. Drive it with
/// the host's commands: <c>var game = GameFixture.Start(); var lines = game.Run("wait 3", "show Canvas");</c>
/// </summary>
public static class GameFixture
{
    /// <summary>The save folder of the last game started.</summary>
    public static string SaveDir { get; private set; }

    /// <summary>Starts a fresh game as on first launch and returns its command runner.</summary>
    public static CommandRunner Start(string scene = "test")
    {
        EngineHost.Reset();
        typeof(GameData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        SaveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        var runner = new CommandRunner();
        runner.Start(SaveDir, scene);
        return runner;
    }
}

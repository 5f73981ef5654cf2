using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A fresh game for each test, as a freshly launched app: the engine reset, static state dropped, save
/// data in a new temporary folder, the game's server started (once per run), scene "test" loaded. Drive it
/// with the host's commands: <c>var game = GameFixture.Start(); var lines = game.Run("wait 3", "show Canvas");</c>
/// </summary>
public static class GameFixture
{
    const BindingFlags Statics = BindingFlags.NonPublic | BindingFlags.Static;

    /// <summary>The save folder of the last game started.</summary>
    public static string SaveDir { get; private set; }

    /// <summary>Starts a fresh game as on first launch and returns its command runner.</summary>
    public static CommandRunner Start(string scene = "test")
    {
        SaveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        return Restart(scene);
    }

    /// <summary>Launches the app again on the same save folder.</summary>
    public static CommandRunner Restart(string scene = "test")
    {
        EngineHost.Reset();
        typeof(GameData).GetField("instance", Statics).SetValue(null, null);
        typeof(TitleController).GetField("IsInitialized", Statics).SetValue(null, false);
        // Handlers hooked to the plug-ins' static events by earlier games.
        foreach (var t in new[] { typeof(GooglePlayConnection), typeof(GooglePlayManager), typeof(AndroidInAppPurchaseManager) })
            foreach (var f in t.GetFields(Statics).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                f.SetValue(null, null);
        var runner = new CommandRunner();
        runner.Start(SaveDir, scene);
        return runner;
    }

    /// <summary>
    /// A saved game continued in a scene: held entries "item_" are items got, "archive_" records,
    /// "set:item" the item set, others event flags; then "test" loaded as "game", as the game does.
    /// </summary>
    public static CommandRunner Continue(string scene, params string[] held)
    {
        var game = Start();
        var gd = GameData.GetInstance();
        gd.SceneString = scene;
        foreach (var s in held)
            if (s.StartsWith("item_")) gd.SetItemGet(s);
            else if (s.StartsWith("archive_")) gd.SetArchiveGet(s);
            else if (s.StartsWith("set:")) gd.SetItem = s.Substring(4);
            else gd.SetEventFlg(s);
        UnityEngine.Object.DestroyImmediate(GameObject.Find("MainThreadDispatcher")); // the title's timers
        GlobalObject.LoadLevelWithString("test", "game");
        game.Run("wait 1");
        return game;
    }
}

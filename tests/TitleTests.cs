/*
 * These tests drive the title screen: the first launch's Attention screen, Continue and New Game,
 * and the config popup, whose toggles are saved and read back after GameFixture.Restart on the
 * same save folder. They also cover the share popup, the link buttons and the level parameter that
 * picks which intro runs. Each test begins from GameFixture.Start, usually through Title, which
 * waits past the fade-in.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The title screen's buttons and settings, then the branches behind them.</summary>
public class TitleTests
{
    const string Menu = "FullImgCanvas/TitleMain/";
    const string Config = "FullImgCanvas/ConfigPop/";

    /// <summary>A first launch of the app (Google Play not yet hooked up this run), run past the title's fade-in.</summary>
    static CommandRunner Title(string wait = "wait 4")
    {
        // The default 4 s wait gets past Attention and the title's fade-in, so the menu buttons
        // are clickable.
        var game = GameFixture.Start();
        game.Run(wait);
        return game;
    }

    /// <summary>
    /// GameObject.Find only returns active objects, so a hidden popup counts as not shown.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;
    static bool IsOn(string path) => GameObject.Find(path).GetComponent<Toggle>().isOn;

    [Fact]
    public void FirstLaunchShowsAttentionThenTitleMenu()
    {
        // After 1 s the Attention screen is up and touches are off.
        var game = Title("wait 1");
        Assert.True(Shown("Attention"));
        Assert.False(GameData.GetInstance().CanTouchFlg);
        Assert.Contains("**** 2D *****", game.Lines); // SetBackground of the saved SCENE_OP
        // In the next 1.6 s the services connection fails and the title loop 83 starts. The menu
        // then replaces Attention.
        var lines = game.Run("wait 1.6");
        Assert.Equal(new[] { "Cnnection failed with code: SERVICE_MISSING", "[sound] play 83 volume 0.5 loop" },
            lines.Where(l => l.StartsWith("Cnn") || l.StartsWith("[sound]")));
        Assert.True(Shown(Menu + "StartBtn"));
        Assert.False(Shown("Attention"));
        Assert.DoesNotContain(lines, l => l.StartsWith("Adfurikun"));
        // The interstitial is only requested in the following second.
        Assert.Contains(game.Run("wait 1"), l => l.StartsWith("Adfurikun: interstitial"));
    }

    [Fact]
    public void ContinueStartsTheGameInTheSavedScene()
    {
        var game = Title();
        GameData.GetInstance().SceneString = "SCENE_LOBBY";
        // 0.5 s after Start the title is still there. Within the next 0.6 s its BGM stops and the
        // game manager replaces it, keeping the saved scene.
        game.Run("click " + Menu + "StartBtn", "wait 0.5");
        Assert.True(Shown("TitleMain"));
        Assert.Contains("[sound] stop 83 volume 0.5", game.Run("wait 0.6"));
        Assert.False(Shown("TitleMain"));
        Assert.True(Shown("GameManager/Manager"));
        Assert.Equal("SCENE_LOBBY", GameData.GetInstance().SceneString);
    }

    [Fact]
    public void NewGameWipesProgressAndStartsAtOpening()
    {
        var game = Title();
        var gd = GameData.GetInstance();
        gd.SceneString = "SCENE_LOBBY";
        gd.SetEventFlg("FLG_GET_STAFFROOM_KEY");
        gd.SetItemGet("item_staffroom_key");
        gd.AddFreeMagatama(5);
        // No only closes the popup and leaves the save untouched.
        game.Run("click " + Menu + "NewGameBtn", "click FullImgCanvas/NewGamePop/No");
        Assert.False(Shown("NewGamePop"));
        Assert.Equal("SCENE_LOBBY", gd.SceneString);

        // Yes wipes flags and items and resets magatama to FIRST_FREE_MAGATAMA. The game manager
        // appears between 0.3 s and 0.6 s.
        game.Run("click " + Menu + "NewGameBtn", "click FullImgCanvas/NewGamePop/Yes", "wait 0.3");
        Assert.Equal("SCENE_OP", gd.SceneString);
        Assert.False(gd.GetEventFlg("FLG_GET_STAFFROOM_KEY"));
        Assert.False(gd.GetItem("item_staffroom_key"));
        Assert.Equal(GameData.FIRST_FREE_MAGATAMA, gd.GetAllMagatama());
        Assert.False(Shown("GameManager/Manager"));
        game.Run("wait 0.3");
        Assert.True(Shown("GameManager/Manager"));
        Assert.False(Shown("TitleMain"));
        Assert.False(Shown("NewGamePop"));
    }

    [Fact]
    public void NewGameOverASaved2DRoomDropsItsTouches()
    {
        GameFixture.Start();
        GameData.GetInstance().SceneString = "SCENE_STAFF_ROOM_DOOR";
        // Restart keeps the save folder, so the title loads the saved room's touch layer behind
        // it.
        var game = GameFixture.Restart();
        game.Run("wait 4");
        Assert.True(Shown("FullImgCanvas/TOUCH_STAFF_ROOM_DOOR(Clone)"));
        game.Run("click " + Menu + "NewGameBtn", "click FullImgCanvas/NewGamePop/Yes", "wait 1");
        Assert.True(Shown("FullImgCanvas/TOUCH_OP(Clone)"));
        // New Game replaces that touch layer with the opening's.
        Assert.False(Shown("FullImgCanvas/TOUCH_STAFF_ROOM_DOOR(Clone)"));
    }

    [Fact]
    public void SettingsAreKeptAcrossARestart()
    {
        var game = Title();
        // Creating the account first gives the config popup a user id starting with "No:".
        Client.GetInstance().CreateAccount(Client.GetInstance().CreateAccountSuccess);
        game.Run("wait 1", "click " + Menu + "ConfigBtn");
        Assert.True(IsOn(Config + "BGM/ON") && IsOn(Config + "SE/ON") && IsOn(Config + "VIBRATE/ON"));
        Assert.StartsWith("No:", GameObject.Find(Config + "UserID").GetComponent<Text>().text);
        // On the title, NotPush covers the top button, so clicking it reports it is not clickable.
        Assert.True(Shown(Config + "NotPush"));
        Assert.Contains("is not clickable", game.Run("click " + Config + "TopBtn/GraphicCast")[0]);

        var lines = game.Run("click " + Config + "BGM/OFF");
        // BGM OFF stops 83 and then plays the toggle sound 140, since SE is still on.
        Assert.Equal(new[] { "[sound] stop 83 volume 0.5", "[sound] play 140 volume 1" }, lines.Where(l => l.StartsWith("[sound]")));
        Assert.Contains("[sound] play 83 volume 0.5 loop", game.Run("click " + Config + "BGM/ON"));
        game.Run("click " + Config + "BGM/OFF", "click " + Config + "SE/OFF", "click " + Config + "VIBRATE/OFF", "click " + Config + "Close");
        Assert.False(Shown("ConfigPop"));

        // A restart of the app on the same save folder.
        game = GameFixture.Restart();
        lines = game.Run("wait 4", "click " + Menu + "ConfigBtn");
        // All three groups come back as OFF after the restart, and the title plays no sound.
        Assert.True(IsOn(Config + "BGM/OFF") && IsOn(Config + "SE/OFF") && IsOn(Config + "VIBRATE/OFF"));
        Assert.False(IsOn(Config + "BGM/ON"));
        Assert.DoesNotContain(lines, l => l.StartsWith("[sound] play"));
    }

    [Fact]
    public void SettingsInTheGameReturnToTitle()
    {
        var game = Title();
        GameData.GetInstance().SceneString = "SCENE_LOBBY";
        game.Run("click " + Menu + "StartBtn", "wait 2", "click Canvas/Header/ConfigBtn");
        const string Pop = "Canvas/ConfigPop/";
        // In the game NotPush is hidden, so the top button opens TopPopup.
        Assert.False(Shown(Pop + "NotPush"));
        game.Run("click " + Pop + "TopBtn/GraphicCast", "click " + Pop + "TopPopup/No");
        Assert.False(Shown(Pop + "TopPopup"));
        // Yes returns to the title menu without Attention and without the game manager.
        game.Run("click " + Pop + "TopBtn/GraphicCast", "click " + Pop + "TopPopup/Yes", "wait 0.5");
        Assert.True(Shown(Menu + "StartBtn"));
        Assert.False(Shown("Attention"));
        Assert.False(Shown("GameManager/Manager"));
    }

    [Fact]
    public void ShareOnTitleAndInGame()
    {
        var game = Title();
        game.Run("click " + Menu + "ShareBtn");
        // Share first saves image.jpg into the save folder.
        Assert.True(File.Exists(Path.Combine(GameFixture.SaveDir, "image.jpg")));
        // Each SharePop button hands its message to a sharing helper. The tests read the last
        // message kept there and the opened address.
        var lines = game.Run("click FullImgCanvas/SharePop/Twitter");
        Assert.StartsWith("【恐怖脱出】廃病院から", SWorker.SocialWorker.LastMessage);
        Assert.Contains(lines, l => l.StartsWith("[url] http://twitter.com/intent/tweet?text=%E3%80%90"));
        game.Run("click FullImgCanvas/SharePop/Facebook");
        Assert.EndsWith(".example/hp/store.php", SocialConnector.LastMessage);
        game.Run("click FullImgCanvas/SharePop/Close");
        Assert.False(Shown("SharePop"));

        // In the game (as the ending's share does): the completion rate goes into the message.
        var gd = GameData.GetInstance();
        gd.SceneString = "SCENE_LOBBY";
        gd.DiagnosisPlace = "Mortuary";
        gd.SetAchievement("1");
        game.Run("click " + Menu + "StartBtn", "wait 2");
        // The ending's share path is reached directly through PushSelect(true).
        new GameObject("ShareED").AddComponent<ShareEDScript>().PushSelect(true);
        game.Run("wait 0.1", "click FullImgCanvas/SharePop/Line");
        // The expected rate is the 50 base plus the points of every achievement held. Here only
        // achievement "1" is held.
        int rate = 50 + gd.GetAchievementDic().Where(a => gd.IsAchievement(a.Key)).Sum(a => int.Parse(a.Value.point));
        Assert.Contains("達成率 " + rate + "% で脱出", SWorker.SocialWorker.LastMessage);
        // The Mortuary diagnosis supplies the type text.
        Assert.Contains("直感タイプ", SWorker.SocialWorker.LastMessage);
        game.Run("click FullImgCanvas/SharePop/Twitter");
        Assert.Contains("達成率 " + rate + "% で脱出", SWorker.SocialWorker.LastMessage);
    }

    [Fact]
    public void LinksAndAchievements()
    {
        var game = Title();
        var lines = game.Run("click " + Menu + "PortalBtn", "click " + Menu + "LinkBtn", "click " + Menu + "AchievementBtn");
        // The three clicks give exactly these five lines, in order. The achievement button first
        // tries to sign in, fails to connect, then cannot show the list.
        Assert.Equal(new[] { "[url] http://portal.example/portal/public/index/?from=horror", "[url] market://details?id=YOUR_APP_ID",
            "Google Play: no Google Play services on this machine, sign-in failed", "Cnnection failed with code: SERVICE_MISSING",
            "Google Play: not connected, can't show the achievements" }, lines);
    }

    [Fact]
    public void TitleParameterPicksTheIntro()
    {
        var game = Title("wait 0.1");
        // The "title" parameter shows the menu without Attention.
        GlobalObject.LoadLevelWithString("test", "title"); // from the "Black" scene
        game.Run("wait 0.1");
        Assert.True(Shown(Menu + "StartBtn"));
        Assert.False(Shown("Attention"));

        // The "game" parameter goes straight to the game manager.
        GlobalObject.LoadLevelWithString("test", "game"); // from the debug list or a game over
        game.Run("wait 0.1");
        Assert.True(Shown("GameManager/Manager"));
        Assert.False(Shown("TitleMain"));
        Assert.False(Shown("Attention"));
        // An empty parameter (first launch) is FirstLaunchShowsAttentionThenTitleMenu.
    }

    [Fact]
    public void ConfigToggleGroupsKeepOneOnAndCallOncePerChange()
    {
        var game = Title();
        game.Run("click " + Menu + "ConfigBtn");
        var lines = game.Run("click " + Config + "SE/OFF");
        // Each real change of a group logs exactly one "selected " line.
        Assert.Single(lines, "selected ");
        Assert.False(IsOn(Config + "SE/ON"));
        Assert.False(GameData.GetInstance().IsSE);
        // The toggle already on stays on (the group allows no "none").
        game.Run("click " + Config + "SE/OFF");
        // Clicking the toggle that is already on keeps it on and leaves IsSE false.
        Assert.True(IsOn(Config + "SE/OFF"));
        Assert.False(GameData.GetInstance().IsSE);
        lines = game.Run("click " + Config + "SE/ON");
        // The "selected " line comes first. The toggle sound follows because SE is now on.
        Assert.Equal(new[] { "selected ", "[sound] play 140 volume 1" }, lines);
        Assert.True(GameData.GetInstance().IsSE && IsOn(Config + "SE/ON") && !IsOn(Config + "SE/OFF"));
    }
}

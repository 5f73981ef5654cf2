/*
 * These tests play the opening, the endings' record screen, the diagnosis panel and ShareEDPop by
 * clicks and waits. They check texts, animator states, sound lines and the analytics hits kept in
 * the GoogleAnalyticsV4 component's list. Endings are reached through Ending, which continues a
 * save in the FRIEND room and clicks that room's EVENT_ object for the chosen ending. An optional
 * callback edits GameData before the click, so flags and achievements set there count toward the
 * ending's rate. Each test starts its own fixture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The opening, the endings' record screen, the diagnosis and ShareEDPop.</summary>
public class StoryTests
{
    /// <summary>
    /// These are the paths of the instantiated opening and bad-ending touch layers.
    /// </summary>
    const string OP = "FullImgCanvas/TOUCH_OP(Clone)", BAD = "FullImgCanvas/TOUCH_ED_BAD(Clone)";

    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Reads the list of hits recorded by the GAv4 object. Entries look like "event
    /// Category/Action/Label/Value".
    /// </summary>
    static List<string> Hits() => GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>().hits;

    /// <summary>A saved game in the sample room FRIEND, continued; its event there loads the ending.</summary>
    static CommandRunner Ending(string which, Action<GameData> before = null)
    {
        // The background check confirms the continued save really opened the FRIEND room before
        // the event is triggered.
        var game = GameFixture.Continue("SCENE_FRIEND");
        Assert.Equal("friend", GameObject.Find("FullImgCanvas/Image").GetComponent<Image>().sprite.name);
        before?.Invoke(GameData.GetInstance());
        string root = "FullImgCanvas/TOUCH_" + which + "(Clone)";
        game.Run("wait 0.5", "click FullImgCanvas/TOUCH_FRIEND(Clone)/EVENT_" + which, "wait 1", "click " + root + "/Tap");
        // ED_BEST needs a second tap and a 6 s wait before its record screen. The other endings
        // reach it after 3 s.
        if (which == "ED_BEST") game.Run("click " + root + "/Tap", "wait 6");
        else game.Run("wait 3");
        Assert.True(GameObject.Find(root + "/Recode") != null);
        return game;
    }

    [Fact]
    public void NewGamePlaysTheOpeningRowsAndEndsInTheLobby()
    {
        var game = GameFixture.Start();
        game.Run("wait 3", "click FullImgCanvas/TitleMain/NewGameBtn", "click FullImgCanvas/NewGamePop/Yes");
        // BLACK appears immediately once the new game is confirmed.
        Assert.True(GameObject.Find("BLACK") != null);
        var text = GameObject.Find(OP + "/Text");
        // The opening text's animator starts closed and is open 0.6 s later.
        Assert.Equal("Anim_event_text_close", text.GetComponent<Animator>().currentState);
        game.Run("wait 0.6");
        Assert.Equal("Anim_event_text_open", text.GetComponent<Animator>().currentState);
        Assert.Equal("OP 1", Text(OP + "/Text"));

        game.Run("click " + OP + "/Tap");
        Assert.Equal("OP 2", Text(OP + "/sText/Text"));
        // The first tap shows OP 3. The second tap runs a DELAY row that plays sound 113.
        var lines = game.Run("click " + OP + "/Tap", "click " + OP + "/Tap");   // the 2nd hits the DELAY row
        Assert.Equal("OP 3", Text(OP + "/sText/Text"));
        Assert.Contains("[sound] play 113 volume 1", lines);
        // After 1.1 s the BLACK_IN_OUT transition starts and sText is removed. About 2 s later the
        // background is "op", track 83 loops at 0.7 and BLACK_FADE is present.
        game.Run("wait 1.1");
        Assert.True(GameObject.Find("BLACK_IN_OUT") != null);
        Assert.False(GameObject.Find(OP + "/sText") != null);
        lines = game.Run("wait 2");
        Assert.Equal("op", GameObject.Find("FullImgCanvas/Image").GetComponent<Image>().sprite.name);
        Assert.Contains("[sound] play 83 volume 0.7 loop", lines);
        Assert.True(GameObject.Find("BLACK_FADE") != null);
        game.Run("wait 2.6");
        Assert.Equal("OP 4", Text(OP + "/Text"));
        // The lobby stops the opening's loop.
        Assert.Contains("[sound] stop 83 volume 0.7", game.Run("click " + OP + "/Tap", "wait 0.5"));
        Assert.Equal("SCENE_LOBBY", GameData.GetInstance().SceneString);
        Assert.False(GameObject.Find(OP) != null);

        // The skip button goes to the lobby at once.
        game = GameFixture.Start();
        // The fixture is started again so the skip is taken from a fresh title.
        game.Run("wait 3", "click FullImgCanvas/TitleMain/NewGameBtn", "click FullImgCanvas/NewGamePop/Yes", "wait 0.1", "click " + OP + "/Skip", "wait 0.5");
        Assert.Equal("SCENE_LOBBY", GameData.GetInstance().SceneString);
        Assert.False(GameObject.Find(OP) != null);
    }

    [Fact]
    public void SkipMidOpeningStopsItsRows()
    {
        var game = GameFixture.Start();
        // This save starts in the opening, so Start leads into it. Skipping after two taps must
        // stop the pending rows: neither the opening's loop nor any exception appears during the
        // next 6 s.
        game.Run("wait 4", "click FullImgCanvas/TitleMain/StartBtn", "wait 2");
        var lines = game.Run("click " + OP + "/Tap", "click " + OP + "/Tap", "click " + OP + "/Skip", "wait 6");
        Assert.DoesNotContain("[sound] play 83 volume 0.7 loop", lines);
        Assert.DoesNotContain(lines, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void QuickTapsThroughTheOpeningReachTheLobby()
    {
        var game = GameFixture.Start();
        game.Run("wait 3", "click FullImgCanvas/TitleMain/NewGameBtn", "click FullImgCanvas/NewGamePop/Yes");
        // Each of the 40 entries holds a tap and a 0.2 s wait separated by a newline, about 8 s in
        // all. Fast tapping must still reach the lobby without an exception.
        var lines = game.Run(Enumerable.Repeat("click " + OP + "/Tap\nwait 0.2", 40).ToArray());
        Assert.Equal("SCENE_LOBBY", GameData.GetInstance().SceneString);
        Assert.DoesNotContain(lines, l => l.StartsWith("Exception"));
    }

    [Fact]
    public void EndingShowsTheRecordScreen()
    {
        var game = Ending("ED_BAD");
        const string R = BAD + "/Recode";
        var gd = GameData.GetInstance();
        // The ending counts one clear and sends the clear event and achievement 16. The rate shown
        // is the 50% base when no achievement points are held.
        Assert.Equal(1, gd.ClearCount);
        Assert.Contains("event Event/Clear/17 EVENT_END_BAD/1", Hits());
        Assert.Contains("event GameCenterAchievement/Unlocked/No:16/1", Hits());
        Assert.Equal("50%", Text(R + "/Point"));
        // The hint is whichever hint text the achievement table holds, so only membership is
        // checked.
        Assert.Contains(Text(R + "/Hint"), gd.GetAchievementDic().Values.Select(p => p.hint));
        Assert.False(GameObject.Find("BLACK_FADE") != null);
        Assert.Equal("Anim_point", GameObject.Find(BAD).GetComponent<Animator>().currentState);
    }

    [Fact]
    public void DiagnosisReadsTheFirstPlaceChosen()
    {
        // Placing the diagnosis at OpeRoom fills the title, type and content from that place's
        // entry.
        var game = Ending("ED_BAD", gd => gd.DiagnosisPlace = "OpeRoom");
        const string D = BAD + "/Diagnosis";
        game.Run("click " + BAD + "/Recode/DiagnosisBtn");
        Assert.Equal("手術室から探索を始めたあなたは", Text(D + "/TypeTitle"));
        Assert.Equal("臨機応変タイプ", Text(D + "/Type"));
        Assert.StartsWith("自分の身を守るために", Text(D + "/Content"));

        GameData.GetInstance().DiagnosisPlace = "FRIEND";
        // FRIEND has no diagnosis entry. The place-specific parts come out empty and only the
        // fixed text around them remains.
        game.Run("send " + BAD + " PushDiagnosis");
        Assert.Equal("から探索を始めたあなたは", Text(D + "/TypeTitle"));
        Assert.Equal("タイプ", Text(D + "/Type"));
        Assert.Equal("", Text(D + "/Content"));
    }

    [Fact]
    public void TopOpensShareEDPopWhoseNoWipesProgressAndReturnsToTitle()
    {
        // The flag set before the ending shows whether No wipes progress.
        var game = Ending("ED_BAD", gd => gd.SetEventFlg("FLG_GET_STAFFROOM_KEY"));
        game.Run("click " + BAD + "/Recode/TopBtn");
        Assert.True(GameObject.Find("FullImgCanvas/ShareEDPop") != null);
        // Share opens SharePop on top of ShareEDPop.
        game.Run("click FullImgCanvas/ShareEDPop/Share");
        Assert.True(GameObject.Find("FullImgCanvas/SharePop") != null);

        game.Run("click FullImgCanvas/ShareEDPop/No");
        var gd = GameData.GetInstance();
        // No resets the save to SCENE_OP and clears event flags, but ClearCount stays at 1.
        Assert.Equal("SCENE_OP", gd.SceneString);
        Assert.False(gd.GetEventFlg("FLG_GET_STAFFROOM_KEY"));
        Assert.Equal(1, gd.ClearCount);
        game.Run("wait 1");
        // The title is loaded with the "title" parameter, which skips the Attention screen.
        Assert.Equal("title", GlobalObject.getInstance().StringParam);
        Assert.True(GameObject.Find("FullImgCanvas/TitleMain") != null);
    }

    [Fact]
    public void RateAddsHeldPointsAndLateNightClearCounts()
    {
        // ED_BEST grants 14 (10 points) as it starts: 60%; no 100% achievement.
        var game = Ending("ED_BEST");
        // The ending grants achievement 14 as it starts: the 50 base plus 10 points gives 60%.
        Assert.Equal("60%", Text("FullImgCanvas/TOUCH_ED_BEST(Clone)/Recode/Point"));
        Assert.Contains("event GameCenterAchievement/Unlocked/No:17/1", Hits());
        Assert.DoesNotContain("event GameCenterAchievement/Unlocked/No:18/1", Hits());
        // 19 only between 0:00 and 4:59.
        Assert.Equal(DateTime.Now.Hour < 5, Hits().Contains("event GameCenterAchievement/Unlocked/No:19/1"));

        // Every achievement the game keeps: the points sum to 50, so 100% and 18.
        game = Ending("ED_BEST", gd => { foreach (var k in new[] { "2", "4", "6", "9", "10" }) gd.SetAchievement(k); });
        Assert.Equal("100%", Text("FullImgCanvas/TOUCH_ED_BEST(Clone)/Recode/Point"));
        Assert.Contains("event GameCenterAchievement/Unlocked/No:18/1", Hits());
    }
}

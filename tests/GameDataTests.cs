/*
 * Checks GameData rules in fresh games: lookups on unknown keys, how magatama are spent, what
 * AllInit resets and keeps, what a restart on the same save folder reads back, and that an
 * achievement is recorded once and shown briefly.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>GameData's rules that the rest of the game relies on.</summary>
public class GameDataTests
{
    /// <summary>
    /// A fixed ad time, so that equality after AllInit and after a restart proves the value was
    /// kept rather than set anew.
    /// </summary>
    private static readonly DateTime AdTime = new DateTime(2020, 1, 2, 3, 4, 5);

    [Fact]
    public void UnknownKeysAnswerEmpty()
    {
        GameFixture.Start();
        var gd = GameData.GetInstance();
        Assert.Equal(string.Empty, gd.GetTextEventContext("TEXT_NONE"));
        Assert.Null(gd.GetEventScene("NONE"));
        Assert.Equal(string.Empty, gd.GetStartEventNotFlg("NONE"));
        Assert.Equal(0, gd.GetEventTouchCount("NONE"));
        Assert.Equal(string.Empty, gd.GetItemDetailName("item_none"));
        Assert.Null(gd.GetItemUseEvent("item_none"));
        Assert.Equal(string.Empty, gd.GetHintMagatama("999"));
        // Each boolean lookup on an unknown key must answer false; the or chain fails if any one
        // is true.
        Assert.False(gd.GetEventFlg("FLG_NONE") || gd.GetItem("item_none") || gd.GetArchive("archive_none") || gd.IsAchievement("99"));
        Assert.Empty(gd.GetPlaceSceneArray("NOWHERE"));
        gd.SceneString = "SCENE_NONE";
        Assert.Equal(string.Empty, gd.GetNowPlaceKey());
    }

    [Fact]
    public void MagatamaSpendsFreeFirstAndNeverMoreThanHeld()
    {
        GameFixture.Start();
        var gd = GameData.GetInstance();
        Assert.Equal(GameData.FIRST_FREE_MAGATAMA, gd.GetAllMagatama());
        gd.AddPayMagatama(5);
        // Asking for more than is held spends nothing: free plus 5 is held and free plus 6 is
        // asked, so the total stays at free plus 5.
        gd.ReduceMagatama(GameData.FIRST_FREE_MAGATAMA + 6);
        Assert.Equal(GameData.FIRST_FREE_MAGATAMA + 5, gd.GetAllMagatama());
        // Free magatama go first: spending free plus 1 empties the free ones and takes 1 of the 5
        // paid, leaving 4, all of them paid.
        gd.ReduceMagatama(GameData.FIRST_FREE_MAGATAMA + 1);
        Assert.Equal(4, gd.GetPayMagatama());
        Assert.Equal(4, gd.GetAllMagatama());
    }

    [Fact]
    public void AllInitClearsProgressAndKeepsTheRest()
    {
        GameFixture.Start();
        var gd = GameData.GetInstance();
        gd.SceneString = "SCENE_LOBBY";
        gd.SetItem = "item_lamp_key";
        gd.SetItemGet("item_lamp_key");
        gd.SetArchiveGet("archive_diary_1");
        gd.SetEventFlg("FLG_STAFF_ROOM_MAP");
        gd.DiagnosisPlace = "WC";
        gd.MailNo = 3;
        gd.IsSE = false;
        gd.AddPayMagatama(5);
        gd.SetHintRelease("1");
        gd.SetAchievement("4");
        gd.ClearCount = 2;
        gd.ADsTime = AdTime;

        // Story progress (scene, set item, items, records, flags, place, mail) is reset, while
        // settings, magatama, hints, achievements, clear count and ad time are kept.
        gd.AllInit();

        Assert.Equal("SCENE_OP", gd.SceneString);
        Assert.Equal(string.Empty, gd.SetItem + gd.DiagnosisPlace);
        Assert.False(gd.GetItem("item_lamp_key") || gd.GetArchive("archive_diary_1") || gd.GetEventFlg("FLG_STAFF_ROOM_MAP"));
        Assert.Equal(0, gd.MailNo);
        // AllInit keeps six diary keys in the record table, although the first of them is no
        // longer held.
        Assert.Equal(6, gd.GetHasArchiveDic().Keys.Count(k => k.StartsWith("archive_diary_")));
        Assert.False(gd.IsSE);
        Assert.Equal(GameData.FIRST_FREE_MAGATAMA + 5, gd.GetAllMagatama());
        Assert.True(gd.IsHintRelease("1") && gd.IsAchievement("4"));
        Assert.Equal(2, gd.ClearCount);
        Assert.Equal(AdTime, gd.ADsTime);
    }

    [Fact]
    public void SaveIsReadBackAfterRestart()
    {
        GameFixture.Start();
        var gd = GameData.GetInstance();
        gd.SceneString = "SCENE_WC";
        gd.SetEventFlg("FLG_LAMP_KEY");
        gd.SetArchiveGet("archive_diary_2");
        gd.AddFreeMagatama(2);
        gd.IsBGM = false;
        gd.ADsTime = AdTime;
        gd.SetAchievement("20");
        gd.IsAds = true;

        // The static GameData is dropped and the app relaunched on the same save folder, so every
        // value below is read back from the save.
        GameFixture.Restart();
        gd = GameData.GetInstance();

        Assert.Equal("WC", gd.GetNowPlaceKey());
        Assert.True(gd.GetEventFlg("FLG_LAMP_KEY") && gd.GetArchive("archive_diary_2") && gd.IsAchievement("20"));
        Assert.False(gd.GetArchive("archive_diary_1"));
        Assert.Equal(GameData.FIRST_FREE_MAGATAMA + 2, gd.GetAllMagatama());
        Assert.False(gd.IsBGM);
        Assert.Equal(AdTime, gd.ADsTime);
        Assert.False(gd.IsAds);
    }

    [Fact]
    public void AchievementIsRecordedOnceAndShownInTheGame()
    {
        var game = GameFixture.Start();
        int from = game.Lines.Count;
        GameData.GetInstance().SetAchievement("11");
        GameData.GetInstance().SetAchievement("11");
        // The second call with the same number must add no further line.
        Assert.Single(game.Lines.Skip(from), l => l.Contains("実績解除"));
        Assert.NotNull(GameObject.Find("Canvas/Achievement"));
        // The achievement banner is gone after four seconds.
        game.Run("wait 4");
        Assert.Null(GameObject.Find("Canvas/Achievement"));
    }
}

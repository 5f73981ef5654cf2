/*
 * Covers the hint window in saved games continued in a room: which hint rows a room lists, buying
 * a hint with magatama, the shop and what each purchase outcome does, reward videos with the
 * 900-second ads timer, and the magatama counter. The tests drive the scene with the host's click,
 * wait, send and show commands, then check GameData, the log lines and the analytics hits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Hints, the magatama shop, reward videos, the ads timer, the magatama counter.</summary>
public class HintShopTests
{
    const string Pop = "Canvas/HintPop";

    /// <summary>
    /// GameObject.Find returns null for inactive objects as well as missing ones, so this is true
    /// only for an active object.
    /// </summary>
    static bool Active(string path) => GameObject.Find(path) != null;
    /// <summary>
    /// Picks the show line for exactly that path: either the path followed by a space and its
    /// attributes, or the bare path.
    /// </summary>
    static string ShowLine(CommandRunner game, string path) =>
        game.Run("show " + path).First(l => l.StartsWith(path + " ") || l == path);
    /// <summary>
    /// Skips the Content line itself and keeps only lines with exactly five slashes, the rows
    /// directly under Content, not their children such as Magatama or Title.
    /// </summary>
    static List<string> Rows(CommandRunner game) =>
        game.Run("show " + Pop + "/List/HintList/Content").Skip(1).Where(l => l.Count(c => c == '/') == 5).ToList();
    /// <summary>
    /// The hits recorded by the analytics object, used here to check achievement submissions.
    /// </summary>
    static List<string> Hits() => GameObject.Find("GAv4").GetComponent<GoogleAnalyticsV4>().hits;

    [Fact]
    public void HintButtonListsTheRowsOfThisPlace()
    {
        var game = GameFixture.Continue("SCENE_LOBBY");
        GameData.GetInstance().SetHintRelease("1");
        game.Run("click Canvas/Header/HintBtn", "wait 1");
        // With hint 1 released, the lobby lists rows 1 and 2 only, and the released row gets a
        // different sprite.
        Assert.Equal(new[] { Pop + "/List/HintList/Content/1 sprite=hint_cleared interactable=true",
                             Pop + "/List/HintList/Content/2 sprite=hint_thinking interactable=true" }, Rows(game));
        var lines = game.Run("show " + Pop + "/List/HintList/Content");
        Assert.Contains(Pop + "/List/HintList/Content/1/Magatama text=\"済\"", lines);
        Assert.Contains(Pop + "/List/HintList/Content/2/Title text=\"受付\"", lines);
        Assert.Contains(Pop + "/List/HintList/Content/2/Magatama text=\"×1\"", lines);
    }

    [Fact]
    public void BuyingTheLastHintSpendsFreeMagatamaFirstShowsItAndSubmitsAchievement13()
    {
        var game = GameFixture.Continue("SCENE_LOBBY");
        var d = GameData.GetInstance();
        // One paid magatama is added to the 3 free ones; releasing 1, 3, 4 and 5 leaves hint 2 as
        // the last one.
        d.AddPayMagatama(1);
        foreach (var no in new[] { "1", "3", "4", "5" }) d.SetHintRelease(no);
        game.Run("click Canvas/Header/HintBtn", "wait 1", "click " + Pop + "/List/HintList/Content/2");
        Assert.Equal(Pop + "/MagatamaPop/Count text=\"×1\"", ShowLine(game, Pop + "/MagatamaPop/Count"));
        game.Run("click " + Pop + "/MagatamaPop/Select/Yes");
        // The total of 4 drops to 3 while paid stays at 1, so the cost came out of the free ones.
        Assert.Equal(3, GameData.GetInstance().GetAllMagatama());
        Assert.Equal(1, GameData.GetInstance().GetPayMagatama());
        Assert.True(GameData.GetInstance().IsHintRelease("2"));
        Assert.Equal(Pop + "/Content/Text text=\"受付を調べよう\"", ShowLine(game, Pop + "/Content/Text"));
        // Releasing the last hint submits achievement 13 as this analytics event.
        Assert.Contains("event GameCenterAchievement/Unlocked/No:13/1", Hits());
        game.Run("click " + Pop + "/Content/Close");
        Assert.Contains(Pop + "/List/HintList/Content/2/Magatama text=\"済\"", game.Run("show " + Pop + "/List"));
        // A released row opens its text at once.
        game.Run("click " + Pop + "/List/HintList/Content/2");
        Assert.False(Active(Pop + "/MagatamaPop"));
        Assert.True(Active(Pop + "/Content/Text"));
    }

    [Fact]
    public void ShopShowsPricesAndFirstMakesAnAccount()
    {
        var game = GameFixture.Continue("SCENE_LOBBY");
        game.Run("click Canvas/Header/HintBtn", "wait 1", "click " + Pop + "/List/StoreBtn");
        Assert.False(Active(Pop + "/List"));
        for (int i = 1; i <= 5; i++)
            Assert.Equal(Pop + "/Shop/" + i + "/Price text=\"¥ 0\"", ShowLine(game, Pop + "/Shop/" + i + "/Price"));
        // No account exists before the first tap on a product. That tap makes one, and with no
        // payment nothing is added, so the total stays at 3.
        Assert.False(PlayerPrefs.HasKey("user_id"));
        game.Run("click " + Pop + "/Shop/1", "wait 1");
        Assert.True(PlayerPrefs.HasKey("user_id"));
        Assert.Equal(3, GameData.GetInstance().GetAllMagatama());
    }

    [Fact]
    public void RewardVideoAddsOneAndAdsComeBackAfter900Seconds()
    {
        var game = GameFixture.Continue("SCENE_LOBBY");
        game.Run("click Canvas/Header/HintBtn", "wait 1");
        Assert.True(Active("Canvas/Header/Ads") && Active(Pop + "/Ads"));
        game.Run("click " + Pop + "/Ads");
        // One video adds one magatama: 3 becomes 4.
        Assert.Equal(4, GameData.GetInstance().GetAllMagatama());
        Assert.True((DateTime.Now - GameData.GetInstance().ADsTime).TotalSeconds < 60);
        Assert.False(Active("Canvas/Header/Ads") || Active(Pop + "/Ads"));
        // The ads return after more than 899 and at most 901 seconds of game time, so the wait is
        // about 900 seconds.
        game.Run("wait 899");
        Assert.False(Active("Canvas/Header/Ads"));
        game.Run("wait 2");
        Assert.True(Active("Canvas/Header/Ads") && Active(Pop + "/Ads"));
        Assert.True(GameData.GetInstance().IsDisplayAdsPop);

        // A pause stops the count; the resume works it out again from the ad time.
        game.Run("click Canvas/Header/Ads", "send GameManager/Manager OnApplicationPause true", "wait 901");
        Assert.False(Active("Canvas/Header/Ads"));
        game.Run("send GameManager/Manager OnApplicationPause false", "wait 0.1");
        // On resume the wait is worked out from the ad time, which is only moments old, so the ads
        // stay hidden.
        Assert.False(Active("Canvas/Header/Ads"));
        // Moving the ad time 901 seconds into the past makes the next resume find the wait already
        // over.
        GameData.GetInstance().ADsTime = DateTime.Now.AddSeconds(-901);
        game.Run("send GameManager/Manager OnApplicationPause true", "send GameManager/Manager OnApplicationPause false", "wait 0.1");
        Assert.True(Active("Canvas/Header/Ads"));

        // Across a restart the count runs from the saved ad time.
        game.Run("click Canvas/Header/Ads");
        // Reloading the game scene starts the count again from the saved ad time.
        GlobalObject.LoadLevelWithString("test", "game");
        game.Run("wait 1");
        Assert.False(GameData.GetInstance().IsDisplayAds);
        GameData.GetInstance().ADsTime = DateTime.Now.AddSeconds(-901);
        GlobalObject.LoadLevelWithString("test", "game");
        game.Run("wait 1");
        Assert.True(GameData.GetInstance().IsDisplayAds);
        // An ad 800 seconds before the start leaves 100 to wait.
        game.Run("click Canvas/Header/Ads");
        // With 800 seconds already passed, 100 remain, so the ads are still off after 98 seconds
        // and back by 101.
        GameData.GetInstance().ADsTime = DateTime.Now.AddSeconds(-800);
        GlobalObject.LoadLevelWithString("test", "game");
        game.Run("wait 98");
        Assert.False(GameData.GetInstance().IsDisplayAds);
        game.Run("wait 3");
        Assert.True(GameData.GetInstance().IsDisplayAds);
    }

    [Fact]
    public void MagatamaCounterFollowsTheTotal()
    {
        var game = GameFixture.Continue("SCENE_LOBBY");
        game.Run("click Canvas/Header/HintBtn", "wait 1");
        Assert.Equal(Pop + "/Magatama text=\"3\"", ShowLine(game, Pop + "/Magatama"));
        game.Run("click " + Pop + "/Ads");
        Assert.Equal(Pop + "/Magatama text=\"4\"", ShowLine(game, Pop + "/Magatama"));
        // Buying hint 2 costs one magatama, bringing 4 back to 3.
        game.Run("click " + Pop + "/List/HintList/Content/2", "click " + Pop + "/MagatamaPop/Select/Yes");
        Assert.Equal(Pop + "/Magatama text=\"3\"", ShowLine(game, Pop + "/Magatama"));
    }

    // ---- which hints a room lists ----

    [Fact]
    public void HintFilterFollowsSceneFlagAndEquippedItem()
    {
        // Each call to names opens the window, reads the listed row numbers, then closes the
        // window again.
        var game = GameFixture.Continue("SCENE_STAFF_ROOM_DOOR");
        Func<string> names = () =>
        {
            game.Run("click Canvas/Header/HintBtn", "wait 1");
            // A row's number is the last path part of the first word of its line.
            string rows = string.Join(",", Rows(game).Select(l => l.Split(' ')[0].Split('/').Last()));
            game.Run("click " + Pop + "/Close", "wait 1");
            return rows;
        };
        Assert.Equal("1,4", names());                  // hint 3 only in SCENE_STAFF_ROOM
        GameData.GetInstance().SceneString = "SCENE_STAFF_ROOM";
        Assert.Equal("1,3,4", names());
        GameData.GetInstance().SetEventFlg("FLG_STAFF_ROOM_MAP");
        Assert.Equal("1,3", names());                  // hint 4 withdrawn by its flag
        GameData.GetInstance().SceneString = "SCENE_EXAMINATION_ROOM";
        Assert.Equal("1", names());                    // hint 5 needs the box key set
        GameData.GetInstance().SetItem = "item_box_key";
        Assert.Equal("1,5", names());
    }

    // ---- what the hint purchase, the store and the server answer ----

    [Fact]
    public void TooFewMagatamaOffersTheShop()
    {
        var game = GameFixture.Continue("SCENE_LOBBY");
        // Spending all 3 starting magatama leaves none, so the buy dialog shows a shop button in
        // place of the yes/no choice.
        GameData.GetInstance().ReduceMagatama(3);
        game.Run("click Canvas/Header/HintBtn", "wait 1", "click " + Pop + "/List/HintList/Content/2");
        Assert.False(Active(Pop + "/MagatamaPop/Select"));
        game.Run("click " + Pop + "/MagatamaPop/Shop/Store");
        // The shop button closes both the dialog and the list and opens the shop, and the hint
        // stays locked.
        Assert.False(Active(Pop + "/MagatamaPop") || Active(Pop + "/List"));
        Assert.True(Active(Pop + "/Shop/1"));
        Assert.False(GameData.GetInstance().IsHintRelease("2"));
    }

    [Fact]
    public void UnpaidPurchaseAddsNothing()
    {
        var game = GameFixture.Continue("SCENE_LOBBY");
        // The first tap makes the account; the second tries to buy, and with no payment it logs
        // the refusal and adds nothing.
        game.Run("click Canvas/Header/HintBtn", "wait 1", "click " + Pop + "/Shop/1", "wait 1");
        var lines = game.Run("click " + Pop + "/Shop/1", "wait 1");
        Assert.Contains(lines, l => l.StartsWith("Billing: no payment on this machine") && l.EndsWith("_magatama_5 not bought"));
        Assert.Equal(0, GameData.GetInstance().GetPayMagatama());
        Assert.True(Active(Pop));
    }

    [Fact]
    public void PaidPurchaseIsConsumedRecordedAndAdded()
    {
        var game = GameFixture.Continue("SCENE_LOBBY");
        game.Run("click Canvas/Header/HintBtn", "wait 1", "click " + Pop + "/Shop/3", "wait 1");
        // The purchase is marked paid after the account tap, so the mark is there for the tap that
        // buys.
        AndroidInAppPurchaseManager.MarkNextPurchasePaid();
        game.Run("click " + Pop + "/Shop/3", "wait 1");
        // Product 3 adds 18 paid magatama; with the 3 free ones the total is 21.
        Assert.Equal(18, GameData.GetInstance().GetPayMagatama());
        Assert.Equal(21, GameData.GetInstance().GetAllMagatama());
        // Each bought product has been consumed, so none is still marked purchased in the
        // inventory.
        Assert.DoesNotContain(AndroidInAppPurchaseManager.Instance.Inventory.Products, p => AndroidInAppPurchaseManager.Instance.Inventory.IsProductPurchased(p.SKU));
        Assert.False(Active(Pop));
    }

    [Fact]
    public void PurchaseTheServerRefusesAddsNothing()
    {
        var game = GameFixture.Continue("SCENE_LOBBY");
        // With an unknown user id the server refuses the paid purchase: its answer is logged,
        // nothing is added and the window stays open.
        PlayerPrefs.SetString("user_id", "no-such-user");
        game.Run("click Canvas/Header/HintBtn", "wait 1");
        AndroidInAppPurchaseManager.MarkNextPurchasePaid();
        var lines = game.Run("click " + Pop + "/Shop/1", "wait 1");
        Assert.Contains("NGNGNGNGN!!!", lines);
        Assert.Equal(0, GameData.GetInstance().GetPayMagatama());
        Assert.True(Active(Pop));
    }
}

/*
 * Drives the inventory and records popups of a continued game: GameFixture.Continue opens a scene
 * with the given flags, items and records held, and CommandRunner.Run plays scripted clicks, taps
 * and waits. Each test then reads the Unity hierarchy by path and the GameData singleton to check
 * what is shown, what is held and whether touch and UI input are allowed. Several checks sit
 * between a popup closing and touch coming back, so the waits are part of what is tested. A change
 * to a delay in the game moves these timings too.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The header popups, the item popup (use and combine) and the records.</summary>
public class InventoryTests
{
    /// <summary>
    /// GameObject.Find only returns active objects, so Shown is false both for a destroyed popup
    /// and for one that is merely deactivated.
    /// </summary>
    static GameObject Find(string path) => GameObject.Find(path);
    static string TextOf(string path) => Find(path).GetComponent<Text>().text;
    static bool Shown(string path) => Find(path) != null;
    /// <summary>
    /// Pop ends in a slash so child paths can be appended directly.
    /// </summary>
    const string Pop = "Canvas/ItemPop/";
    /// <summary>
    /// Four held entries shared by several tests; CombiningMakesTheNewItem takes only the first
    /// three, so it starts without item_bandage.
    /// </summary>
    static readonly string[] HeldItems = { "item_staffroom_key", "item_scissors", "item_bandage_roll", "item_bandage" };

    [Fact]
    public void HeaderButtonsOpenSwapAndClosePopups()
    {
        // FLG_EXAMINATION_DOOR_OPEN is what lets the interstitial appear;
        // RecordsListHeldOnesAndShowTheirText shows none without it.
        var game = GameFixture.Continue("SCENE_HOSPITAL_ROOM", "FLG_EXAMINATION_DOOR_OPEN");
        var gd = GameData.GetInstance();
        gd.IsDisplayAdsPop = true;
        game.Run("click Canvas/Header/ItemBtn");
        Assert.True(Shown("Canvas/ItemPop"));
        // An open popup takes touch away from the room.
        Assert.False(gd.CanTouchFlg);
        Assert.True(Shown("Canvas/AdsPop(Clone)"));
        Assert.False(gd.IsDisplayAdsPop);

        // ArchiveBtn while ItemPop is open swaps one popup for the other. Because the ads flag was
        // consumed above, no second interstitial comes.
        game.Run("click Canvas/AdsPop(Clone)/Close", "click Canvas/Header/ArchiveBtn", "wait 0.1");
        Assert.False(Shown("Canvas/ItemPop"));
        Assert.True(Shown("Canvas/ArchivePop"));
        Assert.False(Shown("Canvas/AdsPop(Clone)"));

        // The same button again: the interstitial closes at once, touch comes back 0.1 s later.
        game.Run("click Canvas/Header/ArchiveBtn", "wait 0.04");
        Assert.False(Shown("Canvas/ArchivePop"));
        Assert.False(gd.CanTouchFlg);
        game.Run("wait 0.1");
        Assert.True(gd.CanTouchFlg);

        // Locked UI: the header buttons turn off and nothing opens.
        gd.CanPushUIFlg = false;
        // The click comes after a 0.1 s wait, so the check covers the header once it has had
        // frames to react to the lock.
        game.Run("wait 0.1", "click Canvas/Header/ItemBtn");
        Assert.False(Shown("Canvas/ItemPop"));
    }

    [Fact]
    public void ItemsShowSelectAndUse()
    {
        // The two keys are passed before HeldItems, yet item_staffroom_key still comes first in
        // the list below. The icon order is therefore not the order given to Continue.
        var game = GameFixture.Continue("SCENE_HOSPITAL_ROOM", new[] { "item_lamp_key", "item_box_key" }.Concat(HeldItems).ToArray());
        game.Run("click Canvas/Header/ItemBtn");
        // One child per held item under ItemListBack, each named by its item id.
        var icons = Find(Pop + "ItemListBack").transform.Cast<Transform>().ToList();
        Assert.Equal(new[] { "item_staffroom_key", "item_lamp_key", "item_box_key", "item_scissors", "item_bandage_roll", "item_bandage" }, icons.Select(t => t.name));
        // The sixth icon's exact local position pins the grid layout, so any change to spacing or
        // columns shows here.
        Assert.Equal(new Vector3(-264f, -63f, 0f), icons[5].localPosition);
        // Icon sprites are named "icon_" plus the item id.
        Assert.Equal("icon_item_bandage", icons[5].GetComponent<Image>().sprite.name);

        // A first click on an icon selects it and fills ItemDetail from the item's data.
        game.Run("click " + Pop + "ItemListBack/item_bandage");
        Assert.Equal("包帯", TextOf(Pop + "ItemDetail/Name"));
        Assert.Equal("使いやすい長さの包帯", TextOf(Pop + "ItemDetail/Text"));
        // The detail image uses the bare item id as its sprite name, not the icon_ variant.
        Assert.Equal("item_bandage", Find(Pop + "ItemDetail/Image").GetComponent<Image>().sprite.name);
        // Clicking the selected item again deselects it, hiding both the detail and the Use and
        // Match buttons.
        game.Run("click " + Pop + "ItemListBack/item_bandage");
        Assert.False(Shown(Pop + "ItemDetail"));
        Assert.False(Shown(Pop + "ItemBtn"));

        // Use in the hospital room: equipped, shown on the header, its event starts, no interstitial close.
        game.Run("click " + Pop + "ItemListBack/item_bandage", "click " + Pop + "ItemBtn/Use", "wait 0.2");
        Assert.Equal("item_bandage", GameData.GetInstance().SetItem);
        Assert.Equal("icon_item_bandage", Find("Canvas/SetItemIcon/Item").GetComponent<Image>().sprite.name);
        Assert.Equal("包帯を使った", TextOf("Canvas/Message/Text"));
        Assert.False(Shown("Canvas/ItemPop"));
        // Touch stays off while the item's event plays out.
        Assert.False(GameData.GetInstance().CanTouchFlg);
        // The bandage is used up, and the second diary is found.
        game.Run("wait 7");
        Assert.True(GameData.GetInstance().CanTouchFlg);
        Assert.True(GameData.GetInstance().GetArchive("archive_diary_2") && !GameData.GetInstance().GetItem("item_bandage"));
    }

    [Fact]
    public void UseOutsideItsPlaceOnlyEquipsAndReopensSelected()
    {
        // SCENE_WC is not the bandage's room, so Use there only equips it.
        var game = GameFixture.Continue("SCENE_WC", HeldItems);
        game.Run("click Canvas/Header/ItemBtn", "click " + Pop + "ItemListBack/item_bandage", "click " + Pop + "ItemBtn/Use", "wait 0.2");
        Assert.Equal("item_bandage", GameData.GetInstance().SetItem);
        // No message means no event started.
        Assert.False(Shown("Canvas/Message"));
        Assert.True(GameData.GetInstance().CanTouchFlg);
        // Reopening the popup shows the equipped item already selected.
        game.Run("click Canvas/Header/ItemBtn");
        Assert.Equal("包帯", TextOf(Pop + "ItemDetail/Name"));

        // Taken equipped to its room, Use there runs its event once and uses it up.
        GameData.GetInstance().SceneString = "SCENE_HOSPITAL_ROOM";
        GlobalObject.LoadLevelWithString("test", "game");
        // No item is clicked before Use, because the equipped one is preselected. The wait of 1 s
        // lets the reloaded scene start.
        game.Run("wait 1", "click Canvas/Header/ItemBtn", "click " + Pop + "ItemBtn/Use", "wait 3.5");
        Assert.Equal("日記を手に入れた", TextOf("Canvas/Message/Text"));
    }

    [Fact]
    public void CombiningMakesTheNewItem()
    {
        var game = GameFixture.Continue("SCENE_HOSPITAL_ROOM", HeldItems.Take(3).ToArray());
        // Match with scissors selected enters combine mode, with scissors as the base.
        game.Run("click Canvas/Header/ItemBtn", "click " + Pop + "ItemListBack/item_scissors", "click " + Pop + "ItemBtn/Match");
        Assert.Equal("はさみ", TextOf(Pop + "MatchDetail/Before/Text"));
        // In combine mode the Use button shows item_back and acts as Back, as CombineBranches
        // checks.
        Assert.Equal("item_back", Find(Pop + "ItemBtn/Use").GetComponent<Image>().sprite.name);
        // The bandage roll picked as partner, then Match, completes a known recipe.
        var lines = game.Run("click " + Pop + "ItemListBack/item_bandage_roll", "click " + Pop + "ItemBtn/Match", "wait 0.1");
        Assert.Contains("[sound] play 113 volume 1", lines);
        Assert.Equal("包帯ができた", TextOf(Pop + "MatchEnd/Text"));
        Assert.Equal("包帯", TextOf(Pop + "ItemDetail/Name"));
        var gd = GameData.GetInstance();
        Assert.True(gd.GetItem("item_bandage"));
        Assert.False(gd.GetItem("item_bandage_roll"));   // isDeleteInMatch
        Assert.True(gd.GetItem("item_scissors"));        // kept
        Assert.True(gd.GetEventFlg("FLG_MAKE_BANDAGE")); // its match event
        // The rebuilt list drops the roll and adds the bandage at the end.
        Assert.Equal(new[] { "item_staffroom_key", "item_scissors", "item_bandage" }, Find(Pop + "ItemListBack").transform.Cast<Transform>().Select(t => t.name));
        // Combining does not equip the result.
        Assert.Equal("", gd.SetItem);
        // Back on the result leaves nothing picked.
        game.Run("click " + Pop + "MatchEnd/Back");
        Assert.False(Shown(Pop + "MatchEnd") || Shown(Pop + "ItemDetail") || Shown(Pop + "ItemBtn"));
    }

    [Fact]
    public void CombineBranches()
    {
        var game = GameFixture.Continue("SCENE_HOSPITAL_ROOM", HeldItems);
        game.Run("click Canvas/Header/ItemBtn", "click " + Pop + "ItemListBack/item_scissors", "click " + Pop + "ItemBtn/Match");
        // The failure text component is taken once here and read again after the wrong partner is
        // tried.
        var fail = Find(Pop + "MatchDetail/Text").GetComponent<Text>();
        // The base itself as partner clears the pick.
        game.Run("click " + Pop + "ItemListBack/item_scissors");
        Assert.False(Find(Pop + "ItemBtn/Match").GetComponent<Button>().interactable);
        // A wrong partner.
        game.Run("click " + Pop + "ItemListBack/item_staffroom_key", "click " + Pop + "ItemBtn/Match");
        Assert.True(fail.enabled);
        Assert.True(GameData.GetInstance().GetItem("item_bandage_roll"));
        // Back returns to the base item.
        game.Run("click " + Pop + "ItemBtn/Use");
        Assert.False(Shown(Pop + "MatchDetail"));
        Assert.Equal("はさみ", TextOf(Pop + "ItemDetail/Name"));
        // Transform.Find also reaches inactive children, unlike GameObject.Find. The Use button's
        // sprite is back to item_button_use after leaving combine mode.
        Assert.Equal("item_button_use", Find("Canvas/ItemPop").transform.Find("ItemBtn/Use").GetComponent<Image>().sprite.name);
        // An item without a partner.
        game.Run("click " + Pop + "ItemListBack/item_bandage", "click " + Pop + "ItemBtn/Match", "click " + Pop + "ItemListBack/item_scissors", "click " + Pop + "ItemBtn/Match");
        Assert.True(Find(Pop + "MatchDetail/Text").GetComponent<Text>().enabled);
    }

    [Fact]
    public void RecordsListHeldOnesAndShowTheirText()
    {
        var game = GameFixture.Continue("SCENE_LOBBY", "FLG_GET_STAFFROOM_KEY", "item_lamp_key", "archive_diary_2");
        // Tapping the shelf and clicking the diary picks up archive_diary_1 on top of the
        // archive_diary_2 already held. The wait of 4 s lets that event end before the header
        // click.
        game.Run("tap LOBBY_SHELF", "wait 1", "click FullImgCanvas/LOBBY_DIARY", "wait 4", "click Canvas/Header/ArchiveBtn");
        Assert.True(Shown("Canvas/ArchivePop"));
        Assert.False(Shown("Canvas/AdsPop(Clone)"));   // not before FLG_EXAMINATION_DOOR_OPEN
        Assert.False(GameData.GetInstance().CanTouchFlg);
        var icons = Find("Canvas/ArchivePop/ArchiveListBack").transform.Cast<Transform>().ToList();
        // Only the set of names is checked, sorted first, so the list order is free.
        Assert.Equal(new[] { "archive_diary_1", "archive_diary_2" }, icons.Select(t => t.name).OrderBy(n => n));
        // Record icons use the record id itself as the sprite name.
        Assert.Equal("archive_diary_2", Find("Canvas/ArchivePop/ArchiveListBack/archive_diary_2").GetComponent<Image>().sprite.name);
        game.Run("click Canvas/ArchivePop/ArchiveListBack/archive_diary_1");
        Assert.Equal("誰かの日記の1ページ目", TextOf("Canvas/ArchivePop/ArchiveDetail/Text"));
        Assert.Equal("日記1", TextOf("Canvas/ArchivePop/ArchiveDetail/Name"));
        // Closing gives touch back within the 0.2 s wait.
        game.Run("click Canvas/ArchivePop/Close", "wait 0.2");
        Assert.False(Shown("Canvas/ArchivePop"));
        Assert.True(GameData.GetInstance().CanTouchFlg);
    }
}

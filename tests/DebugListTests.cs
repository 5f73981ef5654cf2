/*
 * Checks the title screen's debug button in a fresh game. The scene list it opens must match
 * GameData's scene table, and picking a scene must replace the saved progress with that scene's
 * debug data before the game starts there.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The debug scene list on the title screen.</summary>
public class DebugListTests
{
    [Fact]
    public void SceneButtonStartsTheGameThereWithItsDebugData()
    {
        // A flag and an item are set before the click so that their absence afterwards shows the
        // debug start clears earlier progress rather than adding to it.
        var game = GameFixture.Start();
        var gd = GameData.GetInstance();
        gd.SetEventFlg("FLG_OLD");
        gd.SetItemGet("item_box_key");
        game.Run("wait 4", "click FullImgCanvas/TitleMain/DbgBtn");
        var content = GameObject.Find("FullImgCanvas/TitleMain/DbgList/Content").transform;
        // Labels are read in child order, so the comparison also checks that the list keeps the
        // scene table's order.
        var texts = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponentInChildren<Text>().text).ToList();
        Assert.Equal(gd.GetSceneDic().Values.Select(p => p.scene_content), texts);

        // The staff room's button (the list's buttons share one name).
        var lines = game.Run("click FullImgCanvas/TitleMain/DbgList/Content/DbgListBtn(Clone)#" + (texts.IndexOf("SCENE_STAFF_ROOM") + 1), "wait 0.5");
        Assert.Contains("[sound] stop 83 volume 0.5", lines);
        Assert.Equal("SCENE_STAFF_ROOM", gd.SceneString);
        Assert.False(gd.GetEventFlg("FLG_OLD"));
        Assert.False(gd.GetItem("item_box_key"));
        Assert.True(gd.GetEventFlg("FLG_GET_STAFFROOM_KEY"));
        Assert.True(gd.GetItem("item_staffroom_key"));
        Assert.True(gd.GetArchive("archive_diary_1"));
        Assert.True(GameObject.Find("GameManager/Manager") != null);
        Assert.False(GameObject.Find("TitleMain") != null);
    }
}

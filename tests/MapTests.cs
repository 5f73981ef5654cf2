/*
 * Opens the floor map from the header and checks which floor shows first and which place buttons
 * can be pressed. It also checks how Next and Prev cycle the floors and how a place button picks
 * and loads a scene. Scene choice depends on event flags and on the scene dictionary in GameData.
 * The tests therefore change a flag or a scene's decision flag between clicks and then read
 * SceneString and DiagnosisPlace.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The floor map, its floors and moving between places.</summary>
public class MapTests
{
    static GameObject Find(string path) => GameObject.Find(path);
    /// <summary>
    /// Reads Button.interactable and throws if the object is absent, so it is only used on buttons
    /// of the floor that is shown.
    /// </summary>
    static bool Clickable(string path) => Find(path).GetComponent<Button>().interactable;

    [Fact]
    public void MapOpensOnTheCurrentFloorAndTurnsRound()
    {
        // FLG_STAFF_ROOM_MAP is what puts MapButton on the header.
        var game = GameFixture.Continue("SCENE_EXAMINATION_ROOM", "FLG_STAFF_ROOM_MAP");
        game.Run("click Canvas/Header/MapButton");
        // The button of the room the player stands in is disabled; other places on the floor stay
        // pressable.
        Assert.False(Clickable("Canvas/MapPop/MAP_F1/ExaminationRoom"));
        Assert.True(Clickable("Canvas/MapPop/MAP_F1/Lobby"));
        Assert.False(GameData.GetInstance().CanTouchFlg);

        // Starting on F1, three Next presses show F2, B1 and then F1 again: the floors wrap round.
        foreach (var floor in new[] { "F2", "B1", "F1" })
        {
            game.Run("click Canvas/MapPop/Next", "wait 0.04");
            // Enumerating a Transform includes inactive children. Exactly one MAP_ child therefore
            // means the other floors' objects are removed, not just hidden.
            Assert.Equal(new[] { "MAP_" + floor }, Find("Canvas/MapPop").transform.Cast<Transform>().Select(t => t.name).Where(n => n.StartsWith("MAP_")));
        }
        Assert.False(Clickable("Canvas/MapPop/MAP_F1/ExaminationRoom"));
        // Prev runs the cycle backwards: F1 to B1, then B1 to F2.
        game.Run("click Canvas/MapPop/Prev", "wait 0.04");
        Assert.True(Clickable("Canvas/MapPop/MAP_B1/Mortuary"));
        game.Run("click Canvas/MapPop/Prev", "wait 0.04");
        Assert.True(new[] { "WC", "HospitalRoom", "OpeRoom" }.All(p => Clickable("Canvas/MapPop/MAP_F2/" + p)));

        // Close goes through the header rules: interstitial, then touch back 0.1 s later.
        game.Run("click Canvas/MapPop/Close", "wait 0.2");
        Assert.Null(Find("Canvas/MapPop"));
        Assert.True(GameData.GetInstance().CanTouchFlg);
    }

    [Fact]
    public void PlaceButtonMovesThere()
    {
        var game = GameFixture.Continue("SCENE_EXAMINATION_ROOM", "FLG_STAFF_ROOM_MAP");
        // The place button plays sound 28 and loads the place's scene within 0.1 s.
        var lines = game.Run("click Canvas/Header/MapButton", "click Canvas/MapPop/MAP_F1/Lobby", "wait 0.1");
        Assert.Contains("[sound] play 28 volume 1", lines);
        Assert.Equal("SCENE_LOBBY", GameData.GetInstance().SceneString);
        // The new room makes its own RoomName(Clone) with the place's name.
        Assert.Equal("受付", Find("Canvas/RoomName(Clone)").GetComponentInChildren<Text>().text);
        Assert.Null(Find("Canvas/MapPop"));
    }

    [Fact]
    public void SceneChoiceAndFirstPlace()
    {
        var game = GameFixture.Continue("SCENE_EXAMINATION_ROOM", "FLG_STAFF_ROOM_MAP");
        var gd = GameData.GetInstance();
        // Without the key the staff room is its door; the first place chosen stays DiagnosisPlace.
        game.Run("click Canvas/Header/MapButton", "click Canvas/MapPop/MAP_F1/StaffRoom", "wait 0.1");
        Assert.Equal("SCENE_STAFF_ROOM_DOOR", gd.SceneString);
        Assert.Equal("StaffRoom", gd.DiagnosisPlace);
        // A later move to the lobby leaves DiagnosisPlace at the first place chosen.
        game.Run("click Canvas/Header/MapButton", "click Canvas/MapPop/MAP_F1/Lobby", "wait 0.1");
        Assert.Equal("SCENE_LOBBY", gd.SceneString);
        Assert.Equal("StaffRoom", gd.DiagnosisPlace);

        // With its flag the higher scene_no wins.
        gd.SetEventFlg("FLG_GET_STAFFROOM_KEY");
        game.Run("click Canvas/Header/MapButton", "click Canvas/MapPop/MAP_F1/StaffRoom", "wait 0.1");
        Assert.Equal("SCENE_STAFF_ROOM", gd.SceneString);

        // A place none of whose scenes is allowed: nothing happens.
        gd.GetSceneDic()["SCENE_WC"].scene_decisioin_flg = "FLG_NOT_SET";
        // From F1 one Next press shows F2, where WC is. No sound and the map staying open show
        // that the press was ignored.
        var lines = game.Run("click Canvas/Header/MapButton", "click Canvas/MapPop/Next", "click Canvas/MapPop/MAP_F2/WC", "wait 0.1");
        Assert.Equal("SCENE_STAFF_ROOM", gd.SceneString);
        Assert.DoesNotContain("[sound] play 28 volume 1", lines);
        Assert.NotNull(Find("Canvas/MapPop"));
    }
}

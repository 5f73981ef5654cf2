/*
 * These tests check the sound rules by filtering the "[sound]" log lines for track ids. BGM
 * switched off and on resumes the last loop, SE off silences the toggle click, and the map
 * button's blinking stops once the map opens. Each test starts its own fixture and opens the
 * config popup, either on the title or in the game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The sound rules (settings honoured, the last track played again) and the map button's blink.</summary>
public class SoundTests
{
    /// <summary>
    /// This is the title screen's config popup. In the game the same popup sits under Canvas
    /// instead.
    /// </summary>
    private const string Config = "FullImgCanvas/ConfigPop/";

    [Fact]
    public void BgmOffThenOnResumesTheLastTrack()
    {
        var game = GameFixture.Start();
        // Only lines that mention track 83 are kept. The expected sequence is play, stop on OFF,
        // then play again on ON, all at the title's volume of 0.5.
        var lines = game.Run("wait 4", "click FullImgCanvas/TitleMain/ConfigBtn", "wait 0.5", "click " + Config + "BGM/OFF", "click " + Config + "BGM/ON");
        Assert.Equal(new[] { "[sound] play 83 volume 0.5 loop", "[sound] stop 83 volume 0.5", "[sound] play 83 volume 0.5 loop" },
            lines.Where(l => l.StartsWith("[sound]") && l.Contains(" 83 ")));

        // A silent room forgets the track, so turning BGM on again plays nothing.
        SoundController.GetInstance().StopEnvironmentalBGM();
        // Stopping the environmental BGM and then resetting it clears the remembered track, so ON
        // has nothing to resume.
        SoundController.GetInstance().ResetEnvironmentalBGM();
        lines = game.Run("click " + Config + "BGM/OFF", "click " + Config + "BGM/ON");
        Assert.DoesNotContain(lines, l => l.Contains(" 83 "));
    }

    [Fact]
    public void BgmOnDoesNotReplayALoopTheGameStopped()
    {
        // The offering event leaves track 84 as the current loop. Track 70 at volume 1, which the
        // game stopped itself, must not come back on ON.
        var game = GameFixture.Continue("SCENE_LOBBY");
        game.Run("tap View/TOUCH_LOBBY(Clone)/LOBBY_OFFERING", "wait 3", "click Canvas/Header/ConfigBtn");
        var lines = game.Run("click Canvas/ConfigPop/BGM/OFF", "click Canvas/ConfigPop/BGM/ON");
        Assert.Contains("[sound] play 84 volume 0.5 loop", lines);
        Assert.DoesNotContain("[sound] play 70 volume 1 loop", lines);
        // A loop that the switch's own OFF stopped comes back on ON.
        SoundController.GetInstance().PlayBGMWithVolume("70", 1f);
        // This loop is playing when OFF is clicked, so OFF stops it and ON resumes it.
        Assert.Contains("[sound] play 70 volume 1 loop", game.Run("click Canvas/ConfigPop/BGM/OFF", "click Canvas/ConfigPop/BGM/ON"));
    }

    [Fact]
    public void SeOffPlaysNothing()
    {
        var game = GameFixture.Start();
        game.Run("wait 4", "click FullImgCanvas/TitleMain/ConfigBtn", "wait 0.5");
        // each toggle click plays "140" unless SE is off
        var lines = game.Run("click " + Config + "SE/OFF", "click " + Config + "VIBRATE/OFF");
        // Neither click, SE/OFF nor VIBRATE/OFF, produces any play line.
        Assert.DoesNotContain(lines, l => l.StartsWith("[sound] play"));
        lines = game.Run("click " + Config + "SE/ON");
        // Once SE is back on, the ON click itself plays the toggle sound 140.
        Assert.Contains("[sound] play 140 volume 1", lines);
    }

    [Fact]
    public void BlinkStopsWhenTheMapOpens()
    {
        var game = GameFixture.Start();
        GameData.GetInstance().SceneString = "SCENE_LOBBY";
        // The map flag is set before the load so the lobby's header has a map button to blink.
        GameData.GetInstance().SetEventFlg("FLG_STAFF_ROOM_MAP");
        GlobalObject.LoadLevelWithString("test", "game");
        game.Run("wait 1");
        // what an UPDATE_UI MAP row does
        GameObject.Find("Canvas").GetComponent<UIController>().UpdateUI("MAP");
        // From here the image's enabled state is sampled every 0.05 s for 1.5 s. Seeing both true
        // and false means it is blinking.
        var image = GameObject.Find("Canvas/Header/MapButton").GetComponent<Image>();
        var seen = new HashSet<bool>();
        for (int i = 0; i < 30; i++) { game.Run("wait 0.05"); seen.Add(image.enabled); }
        Assert.Equal(2, seen.Count);

        game.Run("click Canvas/Header/MapButton", "wait 1");
        Assert.NotNull(GameObject.Find("Canvas/MapPop"));
        // Opening the map removes the Blinker and leaves the image enabled, so the button is not
        // left hidden.
        Assert.Null(image.GetComponent<Blinker>());
        Assert.True(image.enabled);
    }
}

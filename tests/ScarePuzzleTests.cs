/*
 * Covers the timed random scares and the orb shown when play resumes. It also checks the lock,
 * dial, lamp and block puzzles and the buttons and timers of event prefabs under FullImgCanvas.
 * Each test continues a game in a room, plays clicks, taps, sends, tilts and waits through
 * CommandRunner, and checks flags, held items, achievement hits, messages and the hierarchy.
 * Prefab paths are built from the constants below. Several checks land inside a timer window, so
 * the waits must match the game's delays.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Random scares, the resume orb, the puzzles and the event prefabs' actions.</summary>
public class ScarePuzzleTests
{
    static GameData Gd => GameData.GetInstance();
    static GameObject Go(string path) => GameObject.Find(path);
    static bool Shown(string path) => Go(path) != null;
    /// <summary>
    /// Reads the text directly and throws when Message is absent, so it is only used when a message
    /// must be showing.
    /// </summary>
    static string Message => Go("Canvas/Message/Text").GetComponent<Text>().text;
    static string Sprite(string path) => Go(path).GetComponent<Image>().sprite.name;
    /// <summary>
    /// Counts the analytics hits that end with this achievement number, so repeated submissions can
    /// be told apart.
    /// </summary>
    static int Hits(string no) => Go("GAv4").GetComponent<GoogleAnalyticsV4>().hits.Count(h => h.EndsWith("/No:" + no + "/1"));
    /// <summary>
    /// Builds n copies of the same click, for repeated presses of one button.
    /// </summary>
    static string[] Clicks(string path, int n) => Enumerable.Repeat("click " + path, n).ToArray();
    const string F = "FullImgCanvas/", Box = F + "PREFAB_BOX_KEY/", X = F + "PREFAB_X_CONTROLL/", Puzzle = "PREFAB_BLOCK_PUZZLE/";
    /// <summary>
    /// A resume from pause, sent as OnApplicationPause false to the game manager.
    /// </summary>
    const string Resume = "send GameManager/Manager OnApplicationPause false";

    /// <summary>
    /// Each number presses that icon of the box lock once.
    /// </summary>
    static void PressBox(CommandRunner game, params int[] icons) => game.Run(icons.Select(i => "click " + Box + "Icon_" + i).ToArray());
    // From 1,2,3,4,5 to 4,2,1,5,3.
    static readonly int[] Combination = { 1, 1, 1, 3, 3, 3, 4, 5, 5, 5 };

    /// <summary>Turns the dials by so many steps (negative: down).</summary>
    static void Turn(CommandRunner game, int red, int green, int blue)
    {
        // Each dial is turned in its own batch of presses: Next for positive steps, Prev for
        // negative.
        foreach (var (c, n) in new[] { ("Red", red), ("Green", green), ("Blue", blue) })
            game.Run(Clicks(X + c + (n < 0 ? "/Prev" : "/Next"), System.Math.Abs(n)));
    }
    /// <summary>
    /// The red dial's Memory knob moves in x with the dial value, so its position gives the value.
    /// </summary>
    static float Knob => Go(X + "Red/Memory").transform.localPosition.x;

    /// <summary>Drags a block to the screen point: down, pointer moved, drag, up.</summary>
    static void Drag(CommandRunner game, string block, int x, int y) =>
        game.Run("send " + Puzzle + block + " OnMouseDown", $"mouse {x} {y}", "send " + Puzzle + block + " OnMouseDrag", "send " + Puzzle + block + " OnMouseUp");

    [Fact]
    public void RandomScareIsTheMailElsewhereAndTheBlindfoldInTheWc()
    {
        var game = GameFixture.Continue("SCENE_EXAMINATION_ROOM");
        // Nothing comes in the first 59 s; by 151 s, after 92 s more, the mail scare has vibrated
        // and shown.
        game.Run("wait 59");
        Assert.False(Shown("MAIL"));
        Assert.Contains("[vibrate]", game.Run("wait 92"));
        Assert.Equal("うしろ", Go("MAIL/Text").GetComponent<Text>().text);
        // While the mail is up both touch and UI input are off; closing it restores them within 1
        // s.
        Assert.False(Gd.CanTouchFlg || Gd.CanPushUIFlg);
        game.Run("click MAIL/CloseBtn", "wait 1");
        Assert.True(!Shown("MAIL") && Gd.CanTouchFlg && Gd.CanPushUIFlg);

        // The fifth mail submits achievement 15; none while a popup is open.
        Gd.MailNo = 4;
        GlobalObject.LoadLevelWithString("test", "game");
        game.Run("wait 152");
        Assert.Equal("ゆ　　　び", Go("MAIL/Text").GetComponent<Text>().text);
        Assert.Equal(1, Hits("15"));
        game.Run("click MAIL/CloseBtn");
        GlobalObject.LoadLevelWithString("test", "game");
        // The item popup stays open through 151 s, so no mail comes.
        game.Run("wait 1", "click Canvas/Header/ItemBtn", "wait 151");
        Assert.False(Shown("MAIL"));

        game = GameFixture.Continue("SCENE_WC");
        int t = 1;
        // Counts whole seconds until the blindfold shows, giving up at 152. The blindfold must
        // come between 60 and 151 s, and no mail comes in the WC.
        while (!Shown("BLINDFOLD") && t < 152) { game.Run("wait 1"); t++; }
        Assert.InRange(t, 60, 151);
        Assert.False(Gd.CanTouchFlg || Gd.CanPushUIFlg || Shown("MAIL"));
        Assert.Equal(1, Hits("4"));
        // The blindfold lasts under 5.1 s and then gives back input.
        game.Run("wait 5.1");
        Assert.True(!Shown("BLINDFOLD") && Gd.CanTouchFlg && Gd.CanPushUIFlg);
    }

    [Fact]
    public void ResumeShowsAnOrbThatATapOrItsEndRemoves()
    {
        var game = GameFixture.Continue("SCENE_EXAMINATION_ROOM");
        // Two resumes in a row still leave one orb.
        game.Run(Resume, Resume);
        Assert.Single(Object.FindObjectsOfType<OrbScript>());
        game.Run("click ORB/Screen");
        // Tapping the orb's screen removes it and sends achievement 20; letting it run 5.1 s ends
        // it too, for a second hit.
        Assert.True(!Shown("ORB") && Hits("20") == 1);
        game.Run(Resume, "wait 5.1");
        Assert.True(!Shown("ORB") && Hits("20") == 2);

        // Not after an ad (once), nor with a popup open, nor in the story places.
        Gd.IsAds = true;
        game.Run(Resume);
        Assert.False(Shown("ORB") || Gd.IsAds);
        game.Run("click Canvas/Header/ItemBtn", Resume);
        Assert.False(Shown("ORB"));
        // SCENE_FRIEND is one of the places where the orb never shows on resume.
        GameFixture.Continue("SCENE_FRIEND").Run(Resume);
        Assert.False(Shown("ORB"));
    }

    [Fact]
    public void BoxLockOpensOnTheCombinationWithAllDiaries()
    {
        // All six diaries are held, which the lock needs besides the right combination.
        var game = GameFixture.Continue("SCENE_EXAMINATION_ROOM", Enumerable.Range(1, 6).Select(i => "archive_diary_" + i).ToArray());
        game.Run("tap EVENT_DESK_BOX");
        PressBox(game, Combination);
        // On the right combination the flag is set and the lock's Back button goes.
        Assert.True(Gd.GetEventFlg("FLG_EXAMINATION_CLEAR_DESK_BOX_KEY") && !Shown(Box + "Back"));
        Assert.Equal("箱が開いた", Message);
        PressBox(game, 1);
        // Icon 1 reached 4 after three presses and a further press leaves it at 4, so the lock
        // ignores presses once open.
        Assert.Equal("box_icon_04", Sprite(Box + "Icon_1"));
        game.Run("wait 6.5");
        Assert.False(Shown(F + "PREFAB_BOX_KEY"));
        // After 6.5 s the prefab is gone, achievement 6 is set and the box key is held.
        Assert.True(Gd.IsAchievement("6") && Gd.CanTouchFlg && Gd.GetItem("item_box_key"));
    }

    [Fact]
    public void XControlPanelReleasesTheKeyOn472WithTheMannequin()
    {
        var game = GameFixture.Continue("SCENE_MORTUARY", "FLG_MORTUARY_LIGHT_ON");
        // The mannequin event gives the third diary within 3.5 s.
        game.Run("tap EVENT_MANNEQUIN", "wait 3.5");
        Assert.True(Gd.GetEventFlg("FLG_MANNEQUIN_PUT") && Gd.GetArchive("archive_diary_3"));
        game.Run("tap EVENT_X_CONTROLL");
        // Dials start at 0, so turning 4, 7 and 2 steps sets 4-7-2.
        Turn(game, 4, 7, 2);
        game.Run("click " + X + "SetBtn");
        // With the mannequin in place 4-7-2 shows the key and sets the flag; the message follows
        // 1.1 s later.
        Assert.True(Shown(X + "Key") && Gd.GetEventFlg("FLG_X_CONTROLL_MANNEQUIN") && !Shown("Canvas/Message"));
        game.Run("wait 1.1");
        Assert.Equal("どこかで鍵の外れる音がした", Message);
        // Closing the panel then leads on to the story's last scene.
        game.Run("click " + X + "Back", "wait 1");
        Assert.Equal("SCENE_FRIEND", Gd.SceneString);
    }

    [Fact]
    public void LampFallsAfterTheThirdSwing()
    {
        var game = GameFixture.Continue("SCENE_OPE_ROOM");
        Assert.True(Shown("View/Lamp") && Gd.CanTouchFlg);
        // Two swings, tilting one way and then back, do not drop the lamp.
        game.Run("tilt -1", "wait 1.5", "tilt 1", "wait 1.5");
        Assert.False(Gd.GetEventFlg("FLG_LAMP_KEY"));
        // A third swing and tilt 0 drop it at once: the flag is set and the fall prefab shows, but
        // the key is not yet given.
        game.Run("tilt -1", "wait 1.5", "tilt 0");
        Assert.True(Gd.GetEventFlg("FLG_LAMP_KEY") && Shown(F + "PREFAB_LAMP_FALL") && !Gd.GetItem("item_lamp_key"));
        // The fall prefab goes after 2 s; without the key held the event goes on to give it.
        game.Run("wait 2");
        Assert.False(Shown(F + "PREFAB_LAMP_FALL"));
        Assert.True(Gd.GetItem("item_lamp_key") && Gd.IsAchievement("10") && Gd.CanTouchFlg);
        // Once the lamp has fallen, the space key does not start the fall again.
        Assert.DoesNotContain(game.Run("key space", "wait 1"), l => l.Contains("PREFAB_LAMP_FALL"));

        // In a fresh room the space key alone drops the lamp.
        GameFixture.Continue("SCENE_OPE_ROOM").Run("key space");
        Assert.True(Gd.GetEventFlg("FLG_LAMP_KEY"));

        // With the key already held the fall ends at once.
        GameFixture.Continue("SCENE_OPE_ROOM", "item_lamp_key").Run("key space", "wait 0.1");
        Assert.True(Gd.GetEventFlg("FLG_LAMP_KEY") && Gd.GetItem("item_lamp_key") && Gd.CanTouchFlg && !Shown(F + "PREFAB_LAMP_FALL"));
    }

    [Fact]
    public void BlockPuzzleSolvedOpensTheMortuary()
    {
        var game = GameFixture.Continue("SCENE_MORTUARY_DOOR");
        // Back on the puzzle removes both the puzzle and its back panel and returns to the room's
        // image with touch on.
        game.Run("click EVENT_MORTUARY_PUZZLE", "wait 0.2", "click " + F + "PREFAB_BLOCK_PUZZLE_BACK/Back");
        Assert.False(Shown("PREFAB_BLOCK_PUZZLE") || Shown(F + "PREFAB_BLOCK_PUZZLE_BACK"));
        Assert.True(Gd.CanTouchFlg && Go(F + "Image").GetComponent<Image>().enabled);
        game.Run("click EVENT_MORTUARY_PUZZLE", "wait 0.2");
        Assert.True(Shown(F + "PREFAB_BLOCK_PUZZLE_BACK"));
        Drag(game, "Block1", 470, 620);
        // A drop at screen point (470, 620) snaps Block1 to (1.5, 0.5, 0.5); one block alone does
        // not solve it.
        Assert.Equal(new Vector3(1.5f, 0.5f, 0.5f), Go(Puzzle + "Block1").transform.position);
        Assert.False(Gd.GetEventFlg("FLG_MORTUARY_CLEAR_PUZZLE"));
        Drag(game, "Block2", 270, 420);
        // Placing Block2 too solves it, sets the flag and sends achievement 11 once.
        Assert.True(Gd.GetEventFlg("FLG_MORTUARY_CLEAR_PUZZLE") && Hits("11") == 1);
        Assert.Equal("扉が開いた", Message);
        game.Run("wait 6.5");
        // After 6.5 s the mortuary is entered as a 3D room and the fifth diary is held.
        Assert.True(Gd.SceneString == "SCENE_MORTUARY" && Shown("View/TOUCH_MORTUARY(Clone)") && Gd.GetArchive("archive_diary_5"));
    }

    [Fact]
    public void BinOnItsThirdSightAndGhostBetweenItsFlags()
    {
        var game = GameFixture.Continue("SCENE_EXAMINATION_ROOM");
        string see = "send EVENT_BIN_GHOST OnBecameVisible";
        // The bin ghost shows on the third sight.
        game.Run(see, see, see);
        Assert.True(Shown("EVENT_BIN_GHOST"));
        game.Run("tap EVENT_BIN", "wait 3.5", see, "send EVENT_BIN_GHOST OnBecameInvisible", see);
        Assert.True(Gd.GetItem("item_bandage_roll"));
        // After the bin event the scene is SCENE_EXAMINATION_ROOM_BIN, and the ghost is shown
        // again across a hide and a sight.
        Assert.True(Gd.SceneString == "SCENE_EXAMINATION_ROOM_BIN" && Shown("EVENT_BIN_GHOST"));
        game.Run(see);
        // One more sight removes the ghost and shows its message.
        Assert.False(Shown("EVENT_BIN_GHOST"));
        Assert.Equal("…目が合った", Message);

        game = GameFixture.Continue("SCENE_OPE_ROOM");
        string ghost = "send EVENT_OPE_ROOM_GHOST OnBecameVisible";
        game.Run(ghost);
        // The operating room ghost shows on its first sight.
        Assert.True(Shown("EVENT_OPE_ROOM_GHOST"));
        game.Run("tap EVENT_OPE_ROOM_BED", "wait 3.5", ghost);
        Assert.True(Gd.GetItem("item_scissors"));
        // Seen after the bed event, the ghost goes, the lamp goes and UI input is locked for the
        // scare.
        Assert.False(Shown("EVENT_OPE_ROOM_GHOST") || Shown("View/Lamp") || Gd.CanPushUIFlg);
        game.Run("wait 5.1");
        // After 5.1 s the end flag is set, input is back and the sixth diary is held.
        Assert.True(Gd.GetEventFlg("FLG_OPE_ROOM_BED_GHOST_END") && Gd.CanTouchFlg && Gd.CanPushUIFlg && Gd.GetArchive("archive_diary_6"));
        Assert.False(Shown(F + "PREFAB_GHOST_SCARE"));
    }

    [Fact]
    public void EventPrefabsBackButtonMultiTapImageViewAndTimedNext()
    {
        var game = GameFixture.Continue("SCENE_MORTUARY");
        const string Sw = F + "PREFAB_LIGHT_SWITCH/";
        // Back on the light switch prefab closes the switch and leaves the room's BackBtn.
        game.Run("tap EVENT_MORTUARY_LIGHT", "click " + Sw + "Back");
        Assert.True(!Shown(Sw + "Switch") && Shown(F + "BackBtn"));
        game.Run("click " + F + "BackBtn");
        Assert.True(Gd.CanTouchFlg);

        game.Run("tap EVENT_MORTUARY_LIGHT", "click " + Sw + "Switch", "click " + Sw + "Switch");
        // Two presses are not enough; the third vibrates and turns the light on.
        Assert.False(Gd.GetEventFlg("FLG_MORTUARY_LIGHT_ON"));
        Assert.Contains("[vibrate]", game.Run("click " + Sw + "Switch", "wait 0.1"));
        Assert.True(Gd.GetEventFlg("FLG_MORTUARY_LIGHT_ON"));
        Assert.Equal("switch_on", Sprite(F + "PREFAB_LIGHT_ON/Image"));
        // Light on swaps the sphere texture to mortuary_light.
        Assert.Equal("mortuary_light", Go("View/Sphere").GetComponent<MeshRenderer>().material.mainTexture.name);
        game.Run("wait 1");
        // The light-on prefab goes after 1 s and the event moves on to give the diary.
        Assert.False(Shown(F + "PREFAB_LIGHT_ON"));
        Assert.Equal("日記を手に入れた", Message);
        game.Run("wait 3.5");
        Assert.False(Shown(Sw + "Switch"));
        // After the diary's 3.5 s the light object's collider is off, so it cannot be tapped
        // again.
        Assert.True(Gd.CanTouchFlg && !Go("EVENT_MORTUARY_LIGHT").GetComponent<BoxCollider>().enabled && Gd.GetArchive("archive_diary_4"));

        // Ended early by a call of its own, the prefab's timer goes with it: the event moves on once.
        game = GameFixture.Continue("SCENE_MORTUARY");
        game.Run("tap EVENT_MORTUARY_LIGHT");
        game.Run(Clicks(Sw + "Switch", 3));
        // Ending the prefab by its own call 0.1 s in, then waiting 1.5 s, past its 1 s timer,
        // still gives one diary message.
        game.Run("wait 0.1", "send " + F + "PREFAB_LIGHT_ON EndEventInDestoryPrefabAndNextEvent", "wait 1.5");
        Assert.Equal("日記を手に入れた", Message);
    }

    [Fact]
    public void LockAndDialRules()
    {
        // Right combination without the diaries: a message, and the lock stays usable.
        var game = GameFixture.Continue("SCENE_EXAMINATION_ROOM", "archive_diary_1");
        game.Run("tap EVENT_DESK_BOX");
        // Only one diary is held, so the right combination gives a message and sets no flag.
        PressBox(game, Combination);
        Assert.Equal("まだ何かが足りない気がする", Message);
        Assert.False(Gd.GetEventFlg("FLG_EXAMINATION_CLEAR_DESK_BOX_KEY"));
        game.Run("wait 3.5");
        PressBox(game, 1, 1);
        // Icon 1 stood at 4, and two presses take it to 5 and then wrap round to 1: the lock is
        // still usable.
        Assert.Equal("box_icon_01", Sprite(Box + "Icon_1"));

        // No power: the text, and the dial stays.
        game = GameFixture.Continue("SCENE_MORTUARY");
        game.Run("tap EVENT_X_CONTROLL", "click " + X + "Red/Next");
        Assert.Equal("電源が入っていない", Message);
        // Without power Next leaves red at 0, whose knob sits at x -204.
        Assert.Equal(-204f, Knob);

        // Dials stop at 0 and 10; 4-7-2 without the mannequin does nothing; 5-2-1 shows the display 3 s.
        game = GameFixture.Continue("SCENE_MORTUARY", "FLG_MORTUARY_LIGHT_ON");
        game.Run("tap EVENT_X_CONTROLL", "click " + X + "Red/Prev");
        // Prev at 0 stays at 0.
        Assert.Equal(-204f, Knob);
        Turn(game, 11, 0, 0);
        // Eleven Next presses stop at 10, knob x 206: 410 over ten steps, 41 per step.
        Assert.Equal(206f, Knob);
        // Red goes from 10 to 4, green to 7, blue to 2. Without the mannequin 4-7-2 shows no key.
        Turn(game, -6, 7, 2);
        game.Run("click " + X + "SetBtn");
        Assert.False(Shown(X + "Key"));
        // From 4-7-2 this gives 5-2-1, which shows the display, sets achievement 4 and sends hit 5
        // once; the display goes after 3 s.
        Turn(game, 1, -5, -1);
        game.Run("click " + X + "SetBtn");
        Assert.True(Shown(X + "EventDisplay") && Gd.IsAchievement("4") && Hits("5") == 1);
        game.Run("wait 3.1");
        Assert.False(Shown(X + "EventDisplay"));
    }

    [Fact]
    public void BlockPuzzleRulesAndTheEndPopup()
    {
        var game = GameFixture.Continue("SCENE_MORTUARY_DOOR");
        game.Run("click EVENT_MORTUARY_PUZZLE", "wait 0.2");
        // A block held by another's trigger stays where it was; wrong places do not solve it.
        game.Run("send " + Puzzle + "Block1/Trigger OnTriggerEnter " + Puzzle + "Block2/Trigger");
        Drag(game, "Block1", 470, 620);
        Assert.Equal(new Vector3(-1.5f, 0.5f, 0.5f), Go(Puzzle + "Block1").transform.position);
        game.Run("send " + Puzzle + "Block1/Trigger OnTriggerExit " + Puzzle + "Block2/Trigger");
        // After the trigger exits, dropping Block2 where it is logs the wrong-place marker.
        Assert.Contains("NGNGNG", game.Run("send " + Puzzle + "Block2 OnMouseUp"));
        Drag(game, "Block1", 470, 620);
        // Block1 now reports its solved spot, but the puzzle is not cleared until every block is
        // placed.
        Assert.True(Go(Puzzle + "Block1").GetComponent<SnappingUnits>().IsCollectPosition());
        Assert.False(Gd.GetEventFlg("FLG_MORTUARY_CLEAR_PUZZLE"));

        // Giving up with enough magatama: spend 3, the puzzle is cleared.
        const string Pop = F + "PREFAB_BLOCK_PUZZLE_POP/", GiveUp = "click " + F + "PREFAB_BLOCK_PUZZLE_BACK/GiveUp";
        game.Run(GiveUp);
        // With enough magatama the give-up popup offers the choice and no store button.
        Assert.False(Shown(Pop + "ShopBtn"));
        game.Run("click " + Pop + "MagatamaSelect/Yes");
        // Yes spends three magatama, leaving 0, clears the puzzle and sends the hint release hit
        // 34.
        Assert.True(Gd.GetAllMagatama() == 0 && Gd.GetEventFlg("FLG_MORTUARY_CLEAR_PUZZLE"));
        Assert.Contains("event Hint/Release/No:34/1", Go("GAv4").GetComponent<GoogleAnalyticsV4>().hits);

        // Too few: the store button removes the puzzle, ends the event and opens the store.
        game = GameFixture.Continue("SCENE_MORTUARY_DOOR");
        // One magatama fewer is too few to give up, so the popup shows only the store button.
        Gd.ReduceMagatama(1);
        game.Run("click EVENT_MORTUARY_PUZZLE", "wait 0.2", GiveUp);
        Assert.False(Shown(Pop + "MagatamaSelect"));
        game.Run("click " + Pop + "ShopBtn", "wait 0.1");
        Assert.False(Shown("PREFAB_BLOCK_PUZZLE") || Shown(F + "PREFAB_BLOCK_PUZZLE_BACK") || Shown(Pop + "ShopBtn"));
        // The store button removes the puzzle and its panels, goes back to the room's image and
        // opens HintPop.
        Assert.True(Go(F + "Image").GetComponent<Image>().enabled && Shown("Canvas/HintPop"));

        // The cube's store button does the same for the cube.
        game = GameFixture.Continue("SCENE_MORTUARY");
        Gd.ReduceMagatama(1);
        game.Run("tap EVENT_RUBIC_CUBE", "click " + F + "PREFAB_CUBE_BACK/GiveUp", "click " + F + "PREFAB_CUBE_POP/ShopBtn", "wait 0.1");
        Assert.True(!Shown(F + "PREFAB_CUBE_BACK") && Shown("Canvas/HintPop"));
    }
}

/*
 * Enters rooms of a continued game and checks how each is set up: 3D sphere view or 2D full image,
 * the header, the tap helper and the room's music. It then taps or clicks room objects and follows
 * their event rows through the log lines Run returns, the Message text, held items, flags, camera
 * pose and achievement hits. Theories encode the expected outcome as keywords or a message, and
 * each assert maps one keyword to one feature. Waits are sized to the rows' timings, for example
 * 3.2 s for a message and its item panel to go.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Entering rooms, tapping their objects, the event rows and TEXT_ messages (the Lobby, 3D, and the staff room door, 2D).</summary>
public class RoomEventTests
{
    /// <summary>A saved game continued in a room with these space-separated held entries.</summary>
    static CommandRunner Enter(string scene, string setup = "") => GameFixture.Continue(scene, setup.Split(' ', System.StringSplitOptions.RemoveEmptyEntries));

    static GameObject Find(string path) => GameObject.Find(path);
    static bool Shown(string path) => Find(path) != null;
    /// <summary>
    /// Null when the Message object is inactive or absent, so tests can assert that no message is
    /// shown.
    /// </summary>
    static string Message => Shown("Canvas/Message") ? Find("Canvas/Message/Text").GetComponent<Text>().text : null;
    static Image FullImage => Find("FullImgCanvas/Image").GetComponent<Image>();
    static Transform Cam => Find("CameraObject").transform;
    static float Fov => Find("CameraObject/Main Camera").GetComponent<Camera>().fieldOfView;
    static GameData Data => GameData.GetInstance();
    /// <summary>
    /// Euler angles read back through floats, so camera angles are compared within 0.1 degrees.
    /// </summary>
    static bool Near(float a, float b) => System.Math.Abs(a - b) < 0.1f;
    static string SphereTexture => Find("View/Sphere").GetComponent<MeshRenderer>().material.mainTexture.name;
    /// <summary>
    /// True when GoogleAnalyticsV4 recorded the unlock event for the achievement with this number.
    /// </summary>
    static bool Hit(string no) => Find("GAv4").GetComponent<GoogleAnalyticsV4>().hits.Contains("event GameCenterAchievement/Unlocked/No:" + no + "/1");

    [Fact]
    public void EnteringTheLobbySetsUpThe3DRoom()
    {
        var game = Enter("SCENE_LOBBY");
        // A 3D room: field of view 60, the sphere textured "lobby", no full image and the lobby's
        // touch prefab under View.
        Assert.True(Fov == 60f && SphereTexture == "lobby" && !FullImage.enabled && Shown("View/TOUCH_LOBBY(Clone)/LOBBY_COUNTER"));
        // The map button is missing because FLG_STAFF_ROOM_MAP is not held.
        Assert.True(Shown("TAP_OBJECT(Clone)") && Shown("Canvas/Header/ItemBtn") && !Shown("Canvas/Header/MapButton") && !Shown("FLASH_LIGHT"));
        Assert.Equal("受付", Find("Canvas/RoomName(Clone)/Text").GetComponent<Text>().text);
        // Sibling index 0 puts the room name first among Canvas children, so later siblings draw
        // over it.
        Assert.Equal(0, Find("Canvas/RoomName(Clone)").transform.GetSiblingIndex());
        Assert.True(Data.CanTouchFlg && Data.CanPushUIFlg);
        // Lines holds what was logged while the room was entered, here the lobby's looping track
        // at volume 0.5.
        Assert.Contains("[sound] play 84 volume 0.5 loop", game.Lines);
        // The first tutorial appears after 1 s and a click closes it.
        game.Run("wait 1");
        Assert.True(Shown("Canvas/Tutrial1(Clone)"));
        game.Run("click Canvas/Tutrial1(Clone)", "wait 0.1");
        Assert.False(Shown("Canvas/Tutrial1(Clone)"));
    }

    [Theory]
    [InlineData("SCENE_STAFF_ROOM_DOOR", "", "2d tap room entry")]
    [InlineData("SCENE_STAFF_ROOM", "", "tap room flash")]
    [InlineData("SCENE_MORTUARY_DOOR", "", "2d room")]
    [InlineData("SCENE_ED_BAD", "", "2d tap locked")]
    [InlineData("SCENE_LOBBY", "FLG_GET_STAFFROOM_KEY FLG_STAFF_ROOM_MAP", "tap room map")]
    public void EnteringOtherRoomsFollowsTheirRules(string scene, string setup, string expect)
    {
        var game = Enter(scene, setup);
        // Each expect keyword turns one check on: 2d, tap, flash, room, locked or map. Any word
        // not present means that feature must be off.
        bool is2D = expect.Contains("2d");
        // A 2D room has neither CameraObject nor View and shows the full image instead.
        Assert.Equal(is2D, !Shown("CameraObject") && !Shown("View"));
        Assert.Equal(is2D, FullImage.enabled);
        if (scene == "SCENE_STAFF_ROOM_DOOR")
        {
            Assert.True(FullImage.sprite.name == "staff_room_door" && Shown("FullImgCanvas/TOUCH_STAFF_ROOM_DOOR(Clone)/STAFF_DOOR"));
            Assert.Equal("スタッフルームの前に来た", Message);         // its scene event
        }
        Assert.Equal(expect.Contains("tap"), Shown("TAP_OBJECT(Clone)"));
        Assert.Equal(expect.Contains("flash"), Shown("FullImgCanvas/FLASH_LIGHT"));
        Assert.Equal(expect.Contains("room"), Shown("Canvas/RoomName(Clone)") && Shown("Canvas/Header"));
        Assert.Equal(expect.Contains("locked"), !Data.CanPushUIFlg);
        Assert.Equal(expect.Contains("map"), Shown("Canvas/Header/MapButton"));
        // None of these rooms shows the first tutorial after 1 s, unlike the lobby above.
        game.Run("wait 1");
        Assert.False(Shown("Canvas/Tutrial1(Clone)"));
    }

    [Fact]
    public void TappingTheCounterRunsItsEventToTheEnd()
    {
        var game = Enter("SCENE_LOBBY");
        var lines = game.Run("tap LOBBY_COUNTER");
        // Sound 113 and the key arrive at once, before any wait.
        Assert.True(lines.Contains("[sound] play 113 volume 1") && Data.GetItem("item_staffroom_key"));
        Assert.Equal("item_staffroom_key", Find("Canvas/Item/Image").GetComponent<Image>().sprite.name);
        Assert.Equal("スタッフルームの鍵を手に入れた", Message);
        Assert.False(Data.CanTouchFlg);
        // After 3.2 s the message and item panel are gone, the flag is set and touch is back.
        game.Run("wait 3.2");
        Assert.True(Message == null && !Shown("Canvas/Item") && Data.GetEventFlg("FLG_GET_STAFFROOM_KEY") && Data.CanTouchFlg);
        // SET_FLG told the room: the counter is done, the shelf opens up.
        Assert.Contains("host: LOBBY_COUNTER is not tappable", game.Run("tap LOBBY_COUNTER"));
        Assert.Contains("EVENT:LOBBY_SHELF", game.Run("tap LOBBY_SHELF"));
    }

    [Theory]
    [InlineData("LOBBY_COUNTER", "FLG_GET_STAFFROOM_KEY", "not tappable")]   // its start-not flag
    [InlineData("LOBBY_LAMP", "item_lamp_key", "")]                          // its start-not item
    [InlineData("LOBBY_SHELF", "", "not tappable")]                          // no start flag
    [InlineData("LOBBY_SHELF", "FLG_GET_STAFFROOM_KEY", "EVENT:")]
    [InlineData("LOBBY_BACK_DOOR", "", "not tappable")]                      // outside its scenes
    [InlineData("LOBBY_POSTER", "ui-locked", "")]
    [InlineData("LOBBY_POSTER", "touch-off", "")]
    [InlineData("LOBBY_POSTER", "image", "")]
    public void TapsAreRefusedUnlessTheirConditionsHold(string obj, string setup, string expect)
    {
        // The markers ui-locked, touch-off and image are not held entries, so they are replaced by
        // an empty setup; the hyphen check catches the first two.
        var game = Enter("SCENE_LOBBY", setup.Contains('-') || setup == "image" ? "" : setup);
        if (setup == "ui-locked") Data.CanPushUIFlg = false;
        // Tapping the chair starts its event, which keeps touch off for the tap under test.
        if (setup == "touch-off") game.Run("tap LOBBY_CHAIR");          // an event running
        // The poster's image stays open after 3.2 s. Touch is forced back on so that only the open
        // image can refuse the tap.
        if (setup == "image") { game.Run("tap LOBBY_POSTER", "wait 3.2"); Data.CanTouchFlg = true; }
        var lines = game.Run("tap " + obj);
        // Only the shelf row with its start flag runs the event.
        Assert.Equal(expect == "EVENT:", lines.Contains("EVENT:" + obj));
        // In the silent rows only the lamp with its key still logs TouchEvent. The handler sees
        // the tap, but its start-not item stops the event.
        if (expect == "") Assert.Equal(setup == "item_lamp_key", lines.Contains("TouchEvent:" + obj));
        if (expect == "not tappable") Assert.Contains("host: " + obj + " is not tappable", lines);
    }

    [Fact]
    public void TouchCountVibratesUntilItsTapAndMagatamaIsGivenOnce()
    {
        var game = Enter("SCENE_LOBBY");
        var window = Find("LOBBY_WINDOW");
        // Turning the window off and on again must not register a second tap handler, or the
        // vibrate count below would double.
        window.SetActive(false);                 // enabled again: still one handler
        window.SetActive(true);
        var lines = game.Run("tap LOBBY_WINDOW", "tap LOBBY_WINDOW");
        // Two taps give four vibrate lines, two per tap, and no event. The third tap starts it.
        Assert.True(lines.Count(l => l == "[vibrate]") == 4 && !lines.Contains("EVENT:LOBBY_WINDOW"));
        Assert.Contains("EVENT:LOBBY_WINDOW", game.Run("tap LOBBY_WINDOW"));

        game = Enter("SCENE_LOBBY");
        int before = Data.GetAllMagatama();
        // The first tap shows the 3D magatama effect, sets MAGATAMA_LOBBY and plays sound 150.
        lines = game.Run("tap MAGATAMA_LOBBY");
        Assert.True(Shown("GET_MAGATAMA_3D(Clone)") && Data.GetEventFlg("MAGATAMA_LOBBY") && lines.Contains("[sound] play 150 volume 0.3"));
        game.Run("tap MAGATAMA_LOBBY");
        // The second tap adds nothing: the count is one above the figure taken before the first.
        Assert.Equal(before + 1, Data.GetAllMagatama());

        game = Enter("SCENE_STAFF_ROOM_DOOR", "FLG_STAFF_DOOR_SEEN");
        // In a 2D room the magatama is clicked, not tapped, and its effect goes under the magatama
        // object with a BackBtn.
        game.Run("click MAGATAMA_STAFF_DOOR");
        Assert.True(Shown("MAGATAMA_STAFF_DOOR/GET_MAGATAMA(Clone)") && Shown("FullImgCanvas/BackBtn"));
        Assert.Contains("host: MAGATAMA_STAFF_DOOR is not clickable", game.Run("click MAGATAMA_STAFF_DOOR"));
        // Counted against the lobby's starting figure, the total is again one higher.
        Assert.Equal(before + 1, Data.GetAllMagatama());
        // BackBtn closes the view and keeps the room's full image.
        game.Run("click FullImgCanvas/BackBtn");
        Assert.True(FullImage.enabled && !Shown("FullImgCanvas/BackBtn"));
    }

    [Fact]
    public void FullImageCameraAndScreenRows()
    {
        var game = Enter("SCENE_LOBBY");
        game.Run("tap LOBBY_POSTER");
        // The poster row puts its sprite on the full image at once.
        Assert.True(FullImage.enabled && FullImage.sprite.name == "poster");
        game.Run("wait 3.2");
        Assert.True(Shown("FullImgCanvas/BackBtn") && FullImage.enabled);
        game.Run("click FullImgCanvas/BackBtn");
        Assert.True(!FullImage.enabled && !Shown("FullImgCanvas/BackBtn") && Data.CanTouchFlg);

        game.Run("tap LOBBY_CHAIR", "wait 0.1");               // no image: CHECK_FULL_IMAGE jumps to the camera rows
        // After 0.1 s the camera has turned to 90 degrees and the field of view is shrinking
        // toward 40.
        Assert.True(Near(Cam.eulerAngles.y, 90f) && Fov < 60f);
        game.Run("wait 1.2");                                   // END_EVENT camera keeps the view
        Assert.True(Fov == 40f && Near(Cam.eulerAngles.x, 20f) && Data.CanTouchFlg);

        // With vibration turned off the window's taps log no vibrate lines.
        Data.IsVIBRATE = false;
        var lines = game.Run("tap LOBBY_WINDOW", "tap LOBBY_WINDOW", "tap LOBBY_WINDOW");
        // The window's event swaps in the dark lobby texture and shows BLACK and BLACK_IN.
        Assert.True(SphereTexture == "lobby_dark" && Shown("BLACK") && Shown("BLACK_IN") && !lines.Contains("[vibrate]"));
        game.Run("wait 0.1");
        // The camera keeps turning past 90 degrees.
        Assert.True(Cam.eulerAngles.y > 90f);
        game.Run("wait 0.5");                                   // BLACK_IN's half second, then the shake's
        Assert.False(Data.CanTouchFlg);
        game.Run("wait 0.6");                                   // then the end resets the camera
        // The lobby default of field of view 60 and pitch 0 is restored, and touch comes back.
        Assert.True(Fov == 60f && Near(Cam.eulerAngles.x, 0f) && Data.CanTouchFlg);
    }

    [Theory]
    [InlineData("LOBBY_LAMP", "", "ランプは消えている")]
    [InlineData("LOBBY_LAMP", "item_box_key set:item_box_key", "箱の鍵は合わない")]     // CHECK_USE_ITEM
    [InlineData("LOBBY_LAMP", "FLG_LOBBY_LAMP_LIT", "ランプの鍵を手に入れた")]           // CHECK_FLG
    [InlineData("LOBBY_SWITCH", "", "ランプの鍵を手に入れた")]                          // SET_FLG, JUMP_EVENT into the lamp
    [InlineData("LOBBY_SHELF", "FLG_GET_STAFFROOM_KEY", "棚には鍵がかかっている")]      // CHECK_NOT_FLG without the item
    public void CheckRowsPickTheBranch(string obj, string setup, string message)
    {
        // The setup keyword set:item_box_key equips that item, which the CHECK_USE_ITEM row reads.
        var game = Enter("SCENE_LOBBY", setup);
        var lines = game.Run("tap " + obj);
        Assert.Equal(message, Message);
        // The rows that give the lamp key are recognised by their message's prefix.
        bool key = message.StartsWith("ランプの鍵");
        Assert.Equal(key, Data.GetItem("item_lamp_key"));
        // Only those rows show the achievement banner and send achievement 10.
        Assert.Equal(key, Shown("Canvas/Achievement") && Hit("10"));
        // Only the switch row plays sound 12 and sets FLG_LOBBY_LAMP_LIT before jumping into the
        // lamp's rows.
        Assert.Equal(obj == "LOBBY_SWITCH", lines.Contains("[sound] play 12 volume 0.5") && Data.GetEventFlg("FLG_LOBBY_LAMP_LIT"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ShelfRowsMakePrefabsSpritesAndArchives(bool allOthers)
    {
        var game = Enter("SCENE_LOBBY", "FLG_GET_STAFFROOM_KEY item_lamp_key");
        // Marks every record except archive_diary_1 as held, so picking up the diary completes the
        // set. ToList copies the keys before SetArchiveGet changes the dictionary.
        if (allOthers) foreach (var k in Data.GetHasArchiveDic().Keys.ToList()) if (k != "archive_diary_1") Data.SetArchiveGet(k);
        game.Run("tap LOBBY_SHELF");
        // Opening the shelf spends the lamp key.
        Assert.True(!Data.GetItem("item_lamp_key") && FullImage.sprite.name == "shelf");
        Assert.True(Shown("FullImgCanvas/LOBBY_DIARY"));             // from Prefab/Lobby/, under FullImgCanvas
        var lines = game.Run("click LOBBY_DIARY");
        // Taking the diary swaps the shelf image for its empty version.
        Assert.Equal("shelf_empty", FullImage.sprite.name);
        Assert.True(Data.GetArchive("archive_diary_1") && lines.Contains("[sound] play 25 volume 1"));
        Assert.Equal("archive_diary_1", Find("Canvas/Item/Image").GetComponent<Image>().sprite.name);
        // Achievements 12 and 14 are sent only when this diary completes the set.
        Assert.Equal(allOthers, Hit("12") && Hit("14"));
        // The second, short wait lets the image and item panel close after the message.
        game.Run("wait 3.2", "wait 0.1");
        Assert.False(FullImage.enabled || Shown("LOBBY_DIARY") || Shown("Canvas/Item"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OfferingSpendsMagatamaPlaysSoundsAndMayJump(bool laugh)
    {
        var game = Enter("SCENE_LOBBY");
        // Takes the first seed from 0 to 99 for which System.Random's first draw is under 0.2
        // exactly when laugh is wanted, and gives it to UnityEngine.Random.
        int seed = Enumerable.Range(0, 100).First(s => new System.Random(s).NextDouble() < 0.2 == laugh);
        Random.InitState(seed);
        var lines = game.Run("tap LOBBY_OFFERING");
        // The offering spends one magatama, leaving 2.
        Assert.Equal(2, Data.GetAllMagatama());
        Assert.Equal(laugh ? "何かが笑った" : "勾玉を一つ供えた", Message);
        // The offering's loop replaces the lobby track.
        Assert.True(lines.Contains("[sound] play 70 volume 1 loop") && lines.Contains("[sound] stop 84 volume 0.5"));
        // The laugh branch runs longer, so it gets 6.3 s instead of 3.2 s.
        lines = game.Run("wait " + (laugh ? 6.3 : 3.2));
        // At the end the two sound lines come in this order: stop 70, then the lobby track
        // restarts.
        Assert.Equal(new[] { "[sound] stop 70 volume 1", "[sound] play 84 volume 0.5 loop" }, lines.Where(l => l.StartsWith("[sound]")));
        Assert.True(Data.CanTouchFlg && Message == null);
    }

    [Fact]
    public void SceneRowsChangeTheAreaAndLoadScenes()
    {
        var game = Enter("SCENE_LOBBY", "item_staffroom_key MAGATAMA_LOBBY");
        var lines = game.Run("tap LOBBY_CORRIDOR");     // EVENT_SHADOW (shared folder) goes on at its Start, then is deleted
        // The log line is matched exactly as the game writes it, prefix included.
        Assert.True(lines.Contains("crete:Prefab/Lobby/EVENT_SHADOW") && !Shown("EVENT_SHADOW"));
        // The corridor moves to SCENE_LOBBY_BACK and turns the camera to 180 degrees.
        Assert.True(Data.SceneString == "SCENE_LOBBY_BACK" && Near(Cam.eulerAngles.y, 180f));
        Assert.Contains("host: LOBBY_CORRIDOR is not tappable", game.Run("tap LOBBY_CORRIDOR"));
        // Back in the lobby, the magatama already taken stays off.
        Assert.Contains("host: MAGATAMA_LOBBY is not tappable", game.Run("tap LOBBY_BACK_DOOR", "tap MAGATAMA_LOBBY"));
        lines = game.Run("tap LOBBY_STAFF_DOOR", "wait 0.1");
        Assert.True(Data.SceneString == "SCENE_STAFF_ROOM_DOOR" && Shown("FullImgCanvas/TOUCH_STAFF_ROOM_DOOR(Clone)"));
        Assert.Contains("[sound] stop 84 volume 0.5", lines);            // a room without a track is silent
        // The 3.2 s wait lets the door's scene message end before STAFF_DOOR is clicked.
        lines = game.Run("wait 3.2", "click STAFF_DOOR", "wait 0.1");
        Assert.Contains("[sound] play 28 volume 0.5", lines);
        // Opening the door sends achievement 2 and spends the staff room key.
        Assert.True(Data.IsAchievement("2") && !Data.GetItem("item_staffroom_key"));
        Assert.True(Data.SceneString == "SCENE_STAFF_ROOM" && Shown("FullImgCanvas/FLASH_LIGHT"));
    }

    [Fact]
    public void UiRowsMapRowsSpecialEventAndTextMessages()
    {
        var game = Enter("SCENE_STAFF_ROOM_DOOR", "FLG_STAFF_DOOR_SEEN");
        game.Run("click STAFF_DOOR_FLOORMAP");
        // The floor map is got by clicking it: GET_MAP shows and the header's map button appears
        // with a Blinker on it.
        Assert.True(Shown("Canvas/GET_MAP") && Shown("Canvas/Header/MapButton") && Find("Canvas/Header/MapButton").GetComponent<Blinker>() != null);
        int magatama = Data.GetAllMagatama();
        game.Run("wait 3.2", "click Canvas/Header/ItemBtn", "click STAFF_DOOR_NOTICE");
        Assert.False(Data.CanPushUIFlg || Shown("Canvas/Header/MapButton") || Shown("Canvas/ItemPop"));
        // NOTICE_PAPER sits at sibling index 1 under FullImgCanvas, just above the first child.
        Assert.Equal(1, Find("FullImgCanvas/NOTICE_PAPER").transform.GetSiblingIndex());
        game.Run("wait 0.1");
        // The notice's text comes after 0.1 s.
        Assert.Equal("「5月21日限定」と書いてある", Message);
        game.Run("click TEXT_STAFF_DOOR_PLATE", "click Canvas/Message");   // neither while the UI is locked
        Assert.Equal("「5月21日限定」と書いてある", Message);
        game.Run("wait 3.2");
        Assert.Equal(magatama, Data.GetAllMagatama());                   // not 5/21: the next row, no gift
        Assert.True(Data.CanPushUIFlg && Shown("Canvas/Header/MapButton") && !Shown("NOTICE_PAPER") && FullImage.enabled); // END_EVENT image keeps the 2D room

        // Once the notice's event ends the plate can be clicked, and a click on the message closes
        // it.
        game.Run("click TEXT_STAFF_DOOR_PLATE");
        Assert.Equal("スタッフ以外立入禁止", Message);
        game.Run("click Canvas/Message");
        Assert.Null(Message);
        game = Enter("SCENE_LOBBY");
        // TEXT_ messages last 3 s: still shown at 2.8 s, gone by 3.2 s.
        game.Run("tap TEXT_LOBBY_SIGN", "wait 2.8");                  // TEXT_: 3 s
        Assert.Equal("受付の看板だ", Message);
        game.Run("wait 0.4");
        Assert.Null(Message);
    }
}

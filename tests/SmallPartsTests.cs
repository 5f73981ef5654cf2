/*
 * These tests drive the game through GameFixture's command runner. The runner loads levels, moves
 * time forward with "wait", clicks, taps or sends messages to objects found by path, and returns
 * the log lines those commands produce. GameData is a singleton that every test reads and writes.
 * Setting its SceneString before a level load picks the room that comes up. Alongside the game's
 * small components, the file checks the polar grid example's mesh and drag snapping, and the name,
 * size and sort order of SPSpriteInfo.
 */
using System.Collections.Generic;
using System.Linq;
using SimpleSpritePacker;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The small components and the grid examples.</summary>
public class SmallPartsTests
{
    /// <summary>
    /// Starts a fresh game whose saved room is the given scene, loads the "game" level and waits
    /// 0.1 s so the room's objects exist before callers look them up by path. SceneString is set
    /// before the load so the loaded level comes up in that room.
    /// </summary>
    static CommandRunner Continue(string scene)
    {
        var game = GameFixture.Start();
        GameData.GetInstance().SceneString = scene;
        GlobalObject.LoadLevelWithString("test", "game");
        game.Run("wait 0.1");
        return game;
    }

    [Fact]
    public void TapShowsTheTouchEffectAtTheTapPointForAMoment()
    {
        var game = Continue("SCENE_LOBBY");
        game.Run("tap TAP_OBJECT(Clone)");
        var tap = GameObject.Find("TAP_OBJECT(Clone)");
        var at = tap.GetComponent<TapGesture>().ScreenPosition;
        var effect = GameObject.Find("TOUCH_EFFECT(Clone)");
        // The effect sits at the tap's screen point pushed 5 units in front of the tap object's
        // camera and turned into world space. The comparison therefore fails if that depth
        // changes.
        Assert.Equal(tap.GetComponent<Camera>().ScreenToWorldPoint(new Vector3(at.x, at.y, 5f)), effect.transform.position);
        // `effect != null` relies on Unity's overloaded equality, which reports a destroyed object
        // as null. Here the effect still exists 0.3 s after the tap and is gone by 0.4 s.
        game.Run("wait 0.3");
        Assert.True(effect != null);
        game.Run("wait 0.1");
        Assert.False(effect != null);
    }

    [Fact]
    public void ShakeRowShakesTheImageAndItComesBack()
    {
        var game = GameFixture.Start();
        var image = GameObject.Find("FullImgCanvas/Image").transform;
        // The position is taken before the room loads, so home is where the image rests when no
        // shake is running.
        var home = image.position;
        GameData.GetInstance().SceneString = "SCENE_FRIEND";   // its entry event shakes
        GlobalObject.LoadLevelWithString("test", "game");
        // After 0.5 s the shake is running, with an intensity above 0.1, and has moved the image.
        // By 4 s in total it has settled back within 0.01 of home.
        game.Run("wait 0.5");
        image = GameObject.Find("FullImgCanvas/Image").transform;
        Assert.True(image.GetComponent<CameraScript>().shake_intensity > 0.1f);
        Assert.NotEqual(home, image.position);
        game.Run("wait 3.5");
        Assert.True((image.position - home).magnitude < 0.01f);
    }

    [Fact]
    public void ScenePartsSetUpTheCamerasMessageTimersAndMaterial()
    {
        var game = GameFixture.Start();
        GameData.GetInstance().SceneString = "SCENE_LOBBY";   // a 360 room behind the title: the sphere shows
        game.Run("load test");
        var ui = GameObject.Find("UICamera").GetComponent<Camera>();
        Assert.Equal(6.67f, ui.orthographicSize, 3);
        // The UI camera keeps a 750-wide slice of a screen scaled to 1334 high, centred with bars
        // on each side. For a 750x1334 screen w is 1 and x is 0. For a 1500x1334 screen w is 0.5
        // and x is 0.25.
        float w = 750f / (Screen.width * (1334f / Screen.height));
        Assert.Equal(w, ui.rect.width, 4);
        Assert.Equal((1 - w) / 2, ui.rect.x, 4);
        Assert.Same(ui, GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera);
        Assert.Same(ui, GameObject.Find("FullImgCanvas").GetComponent<Canvas>().worldCamera);

        // The message is hidden at start; once shown, a tap closes it only while UI input is on.
        Assert.False(GameObject.Find("Canvas/Message") != null);
        // Transform.Find reaches the inactive Message child, which GameObject.Find cannot see.
        var message = GameObject.Find("Canvas").transform.Find("Message").gameObject;
        message.SetActive(true);
        GameData.GetInstance().CanPushUIFlg = false;
        // With CanPushUIFlg false the click is ignored and the message stays open.
        game.Run("click Canvas/Message");
        Assert.True(message.activeSelf);
        GameData.GetInstance().CanPushUIFlg = true;
        game.Run("click Canvas/Message");
        Assert.False(message.activeSelf);

        // DestoryObject: a time removes the object then; 0 keeps it.
        var inOut = Object.Instantiate(Resources.Load<GameObject>("Prefab/BLACK_IN_OUT"));
        // BLACK_IN_OUT is removed somewhere between 1.9 s and 4.9 s after it appears. BLACK_FADE
        // carries a time of 0 and stays until Destory is called.
        var fade = Object.Instantiate(Resources.Load<GameObject>("Prefab/BLACK_FADE"));
        game.Run("wait 1.9");
        Assert.True(inOut != null);
        game.Run("wait 3");
        Assert.False(inOut != null);
        Assert.True(fade != null);
        fade.GetComponent<DestoryObject>().Destory();
        game.Run("wait 0.1");
        Assert.False(fade != null);

        // DefaultMaterial: null puts the default back.
        var sphere = GameObject.Find("View/Sphere").GetComponent<Renderer>();
        // SetMaterial with an actual material swaps it onto the renderer.
        var other = new Material(Shader.Find("Other"));
        sphere.GetComponent<DefaultMaterial>().SetMaterial(other);
        Assert.Same(other, sphere.material);
        // The sent message carries no argument, so SetMaterial gets null and the renderer goes
        // back to its default material, named Sphere.
        game.Run("send View/Sphere SetMaterial");
        Assert.Equal("Sphere", sphere.material.name);

        // RemoveComponent on a component: gone at the end of the frame.
        ui.RemoveComponent<CameraAspect>();
        // The removal is deferred, so the component is still attached right after the call and
        // gone one wait later.
        Assert.True(ui.GetComponent<CameraAspect>() != null);
        game.Run("wait 0.1");
        Assert.False(ui.GetComponent<CameraAspect>() != null);
    }

    [Fact]
    public void GridExampleBuildsTheDiscAlignsDraggedPointsAndDescribes()
    {
        var game = GameFixture.Start();
        var lines = game.Run("load Grid", "show PolarGrid");
        Assert.Equal("PolarGrid vertices=34 triangles=32", lines.Last());   // 8 sectors x 4 + centre (+ closing copy)
        // The filter and the collider share one mesh object, so clicks hit exactly the drawn disc.
        var mesh = GameObject.Find("PolarGrid").GetComponent<MeshFilter>().sharedMesh;
        Assert.Same(mesh, GameObject.Find("PolarGrid").GetComponent<MeshCollider>().sharedMesh);
        // Vertex 0 is the centre, and every other vertex lies on radius 4 within 1e-3.
        Assert.True(mesh.vertices.Skip(1).All(v => Mathf.Abs(v.magnitude - 4f) < 1e-3f));

        // Before OnMouseDown there is no drag, so moving the mouse draws no gizmos.
        Assert.Empty(game.Run("mouse 400 700", "send PolarGrid OnDrawGizmos"));
        // During a drag two spheres are drawn: a green one at the raw pointer point and a red one
        // at the snapped point. The raw point (0.8, 1.3) has radius about 1.53 and angle about 58
        // degrees. It snaps to ring 2 and the 45 degree line, giving about (1.41, 1.41).
        lines = game.Run("send PolarGrid OnMouseDown", "mouse 400 700", "send PolarGrid OnDrawGizmos");
        Assert.Equal(2, lines.Count);
        Assert.StartsWith("[Gizmos] Sphere (0.8, 1.3, 0.0) r 0.3 RGBA(0.000, 1.000, 0.000", lines[0]);
        // aligned to the nearest ring (2) and sector line (1 of 8): 2 at 45 degrees
        Assert.StartsWith("[Gizmos] Sphere (1.4, 1.4, 0.0) r 0.3 RGBA(1.000, 0.000, 0.000", lines[1]);
        // OnMouseUp ends the drag, so nothing more is drawn.
        Assert.Empty(game.Run("send PolarGrid OnMouseUp", "send PolarGrid OnDrawGizmos"));

        lines = game.Run("send Description OnGUI");
        Assert.StartsWith("[GUI] TextArea (10,10,400,200) Click and drag a block over the grid", lines[0]);
    }

    [Fact]
    public void SpriteInfoTakesNameAndSizeAsItsCommentsSayAndSortsByName()
    {
        // When both are set, the name comes from the target and the size from the source texture,
        // 64x32.
        var both = new SPSpriteInfo { source = new Texture2D(64, 32) { name = "a_source" }, targetSprite = new Sprite { name = "b_target" } };
        Assert.Equal("b_target", both.name);
        Assert.Equal(new Vector2(64, 32), both.sizeForComparison);
        var onlySource = new SPSpriteInfo { source = new Sprite { name = "c" } };
        var onlyTarget = new SPSpriteInfo { targetSprite = new Sprite { name = "a" } };
        Assert.Equal("c", onlySource.name);
        // A Sprite with no texture, as source or target, compares as 1x1. A source of any other
        // type gives zero. An empty info is named "".
        Assert.Equal(new Vector2(1, 1), onlySource.sizeForComparison);
        Assert.Equal(new Vector2(1, 1), onlyTarget.sizeForComparison);
        Assert.Equal("", new SPSpriteInfo().name);
        Assert.Equal(Vector2.zero, new SPSpriteInfo { source = new Material(Shader.Find("x")) }.sizeForComparison);

        var list = new List<SPSpriteInfo> { onlySource, both, onlyTarget };
        // Sort orders the entries by name, whichever of target or source supplies it.
        list.Sort();
        Assert.Equal(new[] { "a", "b_target", "c" }, list.Select(i => i.name));
    }
}

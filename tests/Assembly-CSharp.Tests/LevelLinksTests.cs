/*
 * Builds levels in the editor scene that EditorTests sets up, saves them, loads them in the game
 * scene through a LevelFilesTests loader, and checks that links between objects survive. One test
 * links a switch's activation signal to a filter and a counter, then turns the switch on after
 * loading. The other builds a patrol by adding, inserting and deleting waypoints, attaches
 * timeline actions, and checks the order and neighbour links of the loaded waypoints. Play moves
 * to the game scene in Play mode with a fresh loader, and Part adds a component on a new child of
 * a prefab.
 */
using System;
using System.Linq;
using Framework.Events;
using Rotorz.Tile;
using SOLVAZO.LevelEditor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static SceneParts;

/// <summary>Links between a level's objects, made in the editor, after the level file is saved and loaded again.</summary>
public class LevelLinksTests : IDisposable
{
    private readonly EditorTests scene = new EditorTests(); // the editor scene, level folders and Steam, as EditorTests sets them up

    /// <summary>
    /// xUnit builds a new instance for each test, so the embedded EditorTests is disposed once per
    /// test.
    /// </summary>
    void IDisposable.Dispose() => ((IDisposable)scene).Dispose();

    [Fact]
    public void ASwitchLinkedInTheEditorToTwoReceiversReachesBothWhenTurnedOnInPlay()
    {
        GameObject switchPrefab = EditorLinkTests.Prefab("Switch", typeof(Switch));
        var trigger = Part<Trigger>(switchPrefab, "Trigger");
        // The switch prefab is wired by hand: a trigger with an EmptyDetection, a sprite animator
        // holding a tk2dSpriteAnimator, and both set on the Switch.
        trigger.Detection = trigger.gameObject.AddComponent<EmptyDetection>();
        var animator = Part<SpriteAnimator>(switchPrefab, "Sprite");
        Set(animator, "animator", animator.gameObject.AddComponent<tk2dSpriteAnimator>());
        Set(switchPrefab.GetComponent<Switch>(), "trigger", trigger);
        Set(switchPrefab.GetComponent<Switch>(), "animator", animator);
        LevelElement switchElement = EditorLinkTests.Element("Switch", switchPrefab);
        LevelElement filterElement = EditorLinkTests.Element("Filter", EditorLinkTests.Prefab("Filter", typeof(ActivationFilter)));
        LevelElement counterElement = EditorLinkTests.Element("Counter", EditorLinkTests.Prefab("Counter", typeof(Counter)));

        // A new level named Vault, the name Play's loader later looks it up by.
        LevelEditorManager editor = scene.OpenEditor("new_level", new LevelLoaderManager.NewLevelParams("Vault", 10, 10, Vector3.one));
        TileSystem tiles = editor.TileSystems[TileSystemLayer.LayerType.Gameplay];
        // The three elements go at (2, 2), (2, 5) and (2, 8), so each can be found again by its
        // cell after loading.
        editor.PaintTile(tiles, switchElement, new TileIndex(2, 2), Toolbox.PaintShape.Square, 1);
        editor.PaintTile(tiles, filterElement, new TileIndex(2, 5), Toolbox.PaintShape.Square, 1);
        editor.PaintTile(tiles, counterElement, new TileIndex(2, 8), Toolbox.PaintShape.Square, 1);
        EngineLoop.Frame();
        SignalSender onTurnOn = tiles.GetTileOrNull(2, 2).gameObject.GetComponent<Switch>().OnActivate;
        // as the Signals tool's link menus add them (SenderLink)
        Assert.True(onTurnOn.AddReceiver(tiles.GetTileOrNull(2, 5).gameObject, "ActivationFilter", "SetActive", Vector2.zero, out _));
        Assert.True(onTurnOn.AddReceiver(tiles.GetTileOrNull(2, 8).gameObject, "Counter", "Increment", Vector2.zero, out _));
        // Play replaces the editor scene, so the level comes back only from the saved file.
        editor.SaveLevel();

        LevelFilesTests.LevelLoader game = Play();
        game.Load(LevelManager.GetLevelByName("Vault"));
        tiles = game.TileSystems[TileSystemLayer.LayerType.Gameplay];
        // Calling OnEnter turns the switch on without any detection. Each receiver should respond
        // once: the filter becomes active and the counter reaches 1.
        tiles.GetTileOrNull(2, 2).gameObject.GetComponent<Switch>().OnEnter();

        Assert.True(tiles.GetTileOrNull(2, 5).gameObject.GetComponent<ActivationFilter>().IsActive);
        Assert.Equal(1, Get<int>(tiles.GetTileOrNull(2, 8).gameObject.GetComponent<Counter>(), "currentCount"));
    }

    [Fact]
    public void APatrolSavedAndLoadedInPlayKeepsItsWaypointsLinkedToTheListsOwn()
    {
        GameObject human = EditorLinkTests.Prefab("Human", typeof(Patroller));
        Set(human.GetComponent<Patroller>(), "root", human);
        LevelElement humanElement = EditorLinkTests.Element("Human", human);
        LevelEditorManager editor = scene.OpenEditor("new_level", new LevelLoaderManager.NewLevelParams("Beat", 10, 10, Vector3.one));
        TileSystem tiles = editor.TileSystems[TileSystemLayer.LayerType.Gameplay];
        editor.PaintTile(tiles, humanElement, new TileIndex(5, 1), Toolbox.PaintShape.Square, 1);
        var patroller = tiles.GetTileOrNull(5, 1).gameObject.GetComponent<Patroller>();
        // as the patrol editor and the timeline make them: placed, inserted, deleted, with actions
        PatrolWaypoint first = patroller.AddWaypoint(new Vector3(1, -5)), last = patroller.AddWaypoint(new Vector3(7, -5));
        // Waypoint x values step by step: adding 1 and 7 gives 1, 7; inserting 3 after first gives
        // 1, 3, 7; inserting 6 before last and deleting it leaves 1, 3, 7; inserting 5 before last
        // gives 1, 3, 5, 7, the order asserted after loading.
        patroller.InsertWaypointAfter(first, new Vector3(3, -5), out _);
        patroller.DeleteWaypoint(patroller.InsertWaypointBefore(last, new Vector3(6, -5), out _));
        patroller.InsertWaypointBefore(last, new Vector3(5, -5), out _);
        foreach (PatrolAction action in new PatrolAction[] { new PatrolOrientation(), new PatrolActivation() })
        {
            action.OnCreate();
            // At this point Waypoints[2] is the waypoint at x 5, and both actions go on its
            // timeline.
            action.Initiliaze(patroller.Waypoints[2]);
            patroller.Waypoints[2].AddToTimeline(action);
        }
        editor.SaveLevel();

        LevelFilesTests.LevelLoader game = Play();
        game.Load(LevelManager.GetLevelByName("Beat"));

        var waypoints = game.TileSystems[TileSystemLayer.LayerType.Gameplay].GetTileOrNull(5, 1).gameObject.GetComponent<Patroller>().Waypoints;
        Assert.Equal(new[] { 1f, 3f, 5f, 7f }, waypoints.Select(waypoint => waypoint.Position.x));
        // Each waypoint's previous and next must be the same objects as its list neighbours, with
        // null at both ends.
        for (int i = 0; i < waypoints.Count; i++)
        {
            Assert.Same(i > 0 ? waypoints[i - 1] : null, waypoints[i].PreviousWaypoint);
            Assert.Same(i < waypoints.Count - 1 ? waypoints[i + 1] : null, waypoints[i].NextWaypoint);
        }
        Assert.Equal(2, waypoints[2].Actions.Count);
        // Each loaded action must point back to a patroller.
        Assert.All(waypoints[2].Actions, action => Assert.NotNull(action.Patroller));
    }

    /// <summary>Leaves the editor for the game scene, in play, with its level loader.</summary>
    private static LevelFilesTests.LevelLoader Play()
    {
        // No parameters are passed here, unlike PlayLevel in LevelCompletionTests; the caller
        // loads the level afterwards through the returned loader.
        SceneLoader.Instance.LoadNextScene("GameScene");
        SceneLoader.Instance.ReadyToLoad();
        for (int i = 0; i < 20 && SceneManager.GetActiveScene().name != "GameScene"; i++)
            EngineLoop.Frame();
        Execution.SceneMode = Execution.Mode.Play;
        return LevelFilesTests.CreateLevelLoader(new GameObject("GameObjects").transform);
    }

    /// <summary>A component on a new child of the prefab, with the values Unity's serializer gives its fields.</summary>
    private static T Part<T>(GameObject prefab, string name) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(prefab.transform, false);
        return Serialized(child.AddComponent<T>());
    }
}

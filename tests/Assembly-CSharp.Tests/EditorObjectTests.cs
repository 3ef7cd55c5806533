using System;
using System.Reflection;
using Rotorz.Tile;
using UnityEngine;
using Xunit;

/// <summary>The selection menu's copy and reset of an object painted in the editor.</summary>
public class EditorObjectTests : IDisposable
{
    private readonly EditorTests scene = new EditorTests(); // the editor scene, level folders and Steam, as EditorTests sets them up

    void IDisposable.Dispose() => ((IDisposable)scene).Dispose();

    /// <summary>A component with one setting the reset restores and one it is told to leave.</summary>
    public class Dial : BaseComponent
    {
        [SerializeInEditor] public int Turns;
        [SerializeInEditor, IgnoreReset] public int Marks;
    }

    [Fact]
    public void CopyingAPaintedObjectOntoAnEmptyCellPaintsItThereWithItsSettings()
    {
        GameObject counter = Paint(typeof(Counter), out TileSystem tiles);
        counter.GetComponent<Counter>().CountToReach = 3;

        typeof(ObjectSettings).GetMethod("CopyObject", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(counter.GetComponent<ObjectSettings>(), new object[] { new TileIndex(5, 5) }); // the mouse release in copy mode

        Assert.Equal(3f, tiles.GetTileOrNull(5, 5)?.gameObject.GetComponent<Counter>().CountToReach);
    }

    [Fact]
    public void ResettingAnObjectKeepsTheSettingsMarkedToBeIgnored()
    {
        var dial = Paint(typeof(Dial), out _).GetComponent<Dial>();
        dial.Turns = 4;
        dial.Marks = 7;

        dial.GetComponent<ObjectSettings>().ResetComponents();

        Assert.Equal((0, 7), (dial.Turns, dial.Marks));
    }

    private GameObject Paint(Type component, out TileSystem tiles)
    {
        LevelElement element = EditorLinkTests.Element(component.Name, EditorLinkTests.Prefab(component.Name, component));
        element.AddObjectSettings = true;
        LevelEditorManager editor = scene.OpenEditor("new_level", new LevelLoaderManager.NewLevelParams("Workshop", 10, 10, Vector3.one));
        tiles = editor.TileSystems[TileSystemLayer.LayerType.Gameplay];
        editor.PaintTile(tiles, element, new TileIndex(2, 2), SOLVAZO.LevelEditor.Toolbox.PaintShape.Square, 1);
        return tiles.GetTileOrNull(2, 2).gameObject;
    }
}

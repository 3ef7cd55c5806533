/*
 * Checks that signal links drawn in the level editor survive a save and reload, and that erasing a
 * linked tile hides its preview. The constructor registers an empty editor pool and its settings
 * as resources before any editor scene opens. PaintLinkedCounterAndFilter builds counter and
 * filter prefabs, paints them at (2, 2) and (2, 6), and links OnCountReached to ToggleActivation
 * through the linker components. CreateLinkCanvas builds the editor scene's link canvas: the
 * helper calls it directly for the first scene, and one test hooks it to sceneLoaded for the
 * reopened scene. Dispose unhooks it before the EditorTests disposal resets the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Framework.Events;
using Rotorz.Tile;
using SOLVAZO.LevelEditor;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static SceneParts;

/// <summary>
/// There is no EngineTest base here; the EditorTests field initializer runs before the constructor
/// body, so the engine is already reset when the pool is registered.
/// </summary>
public class EditorLinkTests : IDisposable
{
    private readonly EditorTests scene = new EditorTests(); // the editor scene, level folders and Steam, as EditorTests sets them up

    public EditorLinkTests()
    {
        // Pool settings with an empty prefab list.
        var settings = ScriptableObject.CreateInstance<PoolSettingsAsset>();
        settings.Prefabs = new List<PoolSettingsAsset.PoolPrefab>();
        Resources.Register("Assets/EditorPoolSettings", settings);
        var pool = new GameObject("EditorPool").AddComponent<PathologicalGames.SpawnPool>();
        pool.poolName = "EditorPool";
        // Kept across scene loads, since the editor scene is loaded more than once in a test.
        UnityEngine.Object.DontDestroyOnLoad(pool.gameObject);
        Resources.Register("Prefabs/EditorPool", pool.gameObject);
    }

    void IDisposable.Dispose()
    {
        // sceneLoaded is a static event, so without this the handler would stay subscribed and
        // build canvases in later tests' scenes.
        SceneManager.sceneLoaded -= CreateLinkCanvas;
        ((IDisposable)scene).Dispose();
    }

    [Fact]
    public void ASenderLinkedInTheEditorKeepsItsLinkThroughSaveAndLoad()
    {
        LevelEditorManager editor = PaintLinkedCounterAndFilter("Relay", out TileSystem tiles);
        editor.SaveLevel();
        SceneLoader.Instance.LoadNextScene("EditorStartScene"); // quit the editor as its main menu does, then open the level again
        SceneLoader.Instance.ReadyToLoad();
        // Up to 20 frames for the start scene to become active; the loop ends as soon as it is.
        for (int i = 0; i < 20 && SceneManager.GetActiveScene().name != "EditorStartScene"; i++)
            EngineLoop.Frame();
        EngineLoop.Run(2);
        SceneManager.sceneLoaded += CreateLinkCanvas; // the reopened scene has its canvas before the loaded linkers start

        LevelEditorManager reopened = scene.OpenEditor("level", LevelManager.GetLevelByName("Relay"));
        tiles = reopened.TileSystems[TileSystemLayer.LayerType.Gameplay];
        // The same indices as painted: the counter at (2, 2), the filter at (2, 6).
        GameObject sender = tiles.GetTileOrNull(2, 2).gameObject, receiver = tiles.GetTileOrNull(2, 6).gameObject;
        // Exactly one receiver must come back on the counter's sender, pointing at the reloaded
        // filter object and naming its method.
        SignalReceiver link = Assert.Single(sender.GetComponent<Counter>().OnCountReached.GetReceivers());
        Assert.Same(receiver, link.Target);
        Assert.Equal("ToggleActivation", link.MethodName);

        // With CountToReach set to 1 on the prefab, this single increment reaches the count, fires
        // OnCountReached and so must switch the filter to active.
        sender.GetComponent<Counter>().Increment();
        Assert.True(receiver.GetComponent<ActivationFilter>().IsActive);
    }

    [Fact]
    public void ErasingALinkedReceiverInTheEditorTakesAwayItsLinkPreview()
    {
        LevelEditorManager editor = PaintLinkedCounterAndFilter("Erase", out TileSystem tiles);
        // The preview spawned for the helper's link, found under the canvas.
        SignalPreviewMenu preview = LinkCanvas.Instance.GetComponentInChildren<SignalPreviewMenu>();
        Assert.NotNull(preview);

        // Erases the filter's tile at (2, 6) with a square brush of size 1.
        editor.EraseTile(tiles, new TileIndex(2, 6), Toolbox.PaintShape.Square, 1);
        EngineLoop.Run(2);

        Assert.False(preview.gameObject.activeSelf); // despawned to the editor pool, no longer drawn
    }

    /// <summary>Opens a new level in the editor, paints a counter and a filter on it, and links the counter's OnCountReached to the filter as the link menu does.</summary>
    private LevelEditorManager PaintLinkedCounterAndFilter(string levelName, out TileSystem tiles)
    {
        // Each prefab carries the game component and its linker; the counter's two senders get new
        // SignalSender objects the linker can list.
        GameObject counterPrefab = Prefab("Counter", typeof(Counter), typeof(SignalSenderLinker));
        var counter = counterPrefab.GetComponent<Counter>();
        // A count of 1 lets one Increment reach it in the reload test.
        counter.CountToReach = 1;
        counter.OnCountReached = new SignalSender();
        counter.OnCountReachZero = new SignalSender();
        GameObject filterPrefab = Prefab("Filter", typeof(ActivationFilter), typeof(SignalReceiverLinker));
        filterPrefab.GetComponent<ActivationFilter>().OnFiltered = new SignalSender();
        LevelElement counterElement = Element("Counter", counterPrefab), filterElement = Element("Filter", filterPrefab);

        LevelEditorManager editor = scene.OpenEditor("new_level", new LevelLoaderManager.NewLevelParams(levelName, 10, 10, Vector3.one));
        // The first editor scene loads before any handler is hooked, so its canvas is built here
        // directly.
        CreateLinkCanvas(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        tiles = editor.TileSystems[TileSystemLayer.LayerType.Gameplay];
        editor.PaintTile(tiles, counterElement, new TileIndex(2, 2), Toolbox.PaintShape.Square, 1);
        editor.PaintTile(tiles, filterElement, new TileIndex(2, 6), Toolbox.PaintShape.Square, 1);
        // A frame lets the painted objects run their Start before links are drawn.
        EngineLoop.Frame();
        GameObject sender = tiles.GetTileOrNull(2, 2).gameObject, receiver = tiles.GetTileOrNull(2, 6).gameObject;
        // The sender's OnCountReached link is shown first, then the receiver's ToggleActivation
        // link is set, joining the two.
        sender.GetComponent<SignalSenderLinker>().Signals[sender.GetComponent<Counter>()].Single(s => s.Name == "OnCountReached").ShowLink();
        receiver.GetComponent<SignalReceiverLinker>().GetReceiverLink(receiver.GetComponent<ActivationFilter>(), "ToggleActivation").SetLink();
        return editor;
    }

    /// <summary>
    /// The template sits under an inactive holder, so its components do not awake while it stays a
    /// template; copies made from it, whose own active flag is set, start normally.
    /// </summary>
    internal static GameObject Prefab(string name, params Type[] components)
    {
        var holder = new GameObject(name + " prefab");
        holder.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(holder); // an asset: the editor scene's reload leaves it
        var prefab = new GameObject(name);
        prefab.transform.SetParent(holder.transform, false);
        foreach (Type type in components)
            prefab.AddComponent(type);
        foreach (var linker in prefab.GetComponents<BaseComponent>())
            Serialized(linker);
        return prefab;
    }

    /// <summary>
    /// Wraps the prefab in an oriented brush with one orientation holding it as the only variation,
    /// then adds a gameplay-only element with identifiers on to the current element index, which
    /// EditorTests replaces for each test.
    /// </summary>
    internal static LevelElement Element(string name, GameObject prefab)
    {
        var brush = ScriptableObject.CreateInstance<OrientedBrush>();
        brush.name = name;
        brush.Orientations.Add(new BrushOrientation { Variations = new UnityEngine.Object[] { prefab } });
        var element = ScriptableObject.CreateInstance<LevelElement>();
        element.name = name;
        element.Brush = brush;
        element.AllowedTileSystems = TileSystemLayer.LayerType.Gameplay;
        element.AddIdentifier = true;
        LevelElementIndex.Index.AddAssetElement(element);
        return element;
    }

    /// <summary>The editor scene's link canvas, hidden until the Signals tool opens it, with the link preview its links spawn from the editor pool.</summary>
    private static void CreateLinkCanvas(Scene loaded, LoadSceneMode mode)
    {
        // Other scenes, such as the start scene loaded on the way back, are skipped.
        if (loaded.name != "EditorMainScene")
            return;
        // The preview prefab gets its two texts, remove button and four corner images as children.
        GameObject preview = Prefab("SignalPreview", typeof(SignalPreviewMenu));
        var menu = preview.GetComponent<SignalPreviewMenu>();
        Set(menu, "senderText", Child<TextMeshProUGUI>(preview));
        Set(menu, "receiverText", Child<TextMeshProUGUI>(preview));
        Set(menu, "removeButton", Child<Button>(preview));
        foreach (string anchor in new[] { "topLeftAnchor", "bottomLeftAnchor", "topRightAnchor", "bottomRightAnchor" })
            Set(menu, anchor, Child<Image>(preview));

        // The canvas is inactive while its fields are set, so it awakes with them in place, and is
        // hidden at once after activation.
        var canvasObject = new GameObject("LinkCanvas");
        canvasObject.SetActive(false);
        var canvas = canvasObject.AddComponent<LinkCanvas>();
        Set(canvas, "canvasGroup", canvasObject.AddComponent<CanvasGroup>());
        Set(canvas, "rootCanvasGroup", Child<CanvasGroup>(canvasObject));
        canvas.SignalPreviewPrefab = menu;
        canvasObject.SetActive(true);
        canvas.Hide();
    }

    /// <summary>
    /// Each call adds a new child named after the component type, so two calls with the same type
    /// give two children with the same name.
    /// </summary>
    private static T Child<T>(GameObject parent) where T : Component
    {
        var child = new GameObject(typeof(T).Name);
        child.transform.SetParent(parent.transform, false);
        return child.AddComponent<T>();
    }
}

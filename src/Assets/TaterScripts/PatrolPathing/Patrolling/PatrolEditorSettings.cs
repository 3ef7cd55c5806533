/*
 * Holds the scene references shared by PatrolEditor and WaypointEditor. On enable, it takes the UI
 * camera from CameraManager when one exists and assigns that camera to the editor canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class PatrolEditorSettings : ComponentSingleton<PatrolEditorSettings>
{
    public WaypointEditor WaypointEditorPrefab;
    public Canvas Canvas;
    public CanvasGroup CanvasGroup;
    public ToggleGroup ToggleGroup;
    public LayerMask GroundLayers;
    [SortingLayer]
    public string SortingLayer;
    public Material LineMaterial;

    public Camera Camera { get; private set; }

    public void OnEnable()
    {
        // Without a CameraManager, Camera keeps its earlier value, which is null before the first
        // assignment, and the canvas receives that value.
        if (ComponentSingleton<CameraManager>.HasInstance())
        {
            Camera = ComponentSingleton<CameraManager>.Instance.UiCamera;
        }

        Canvas.worldCamera = Camera;
    }
}

/*
 * Picks editor objects under the mouse and keeps one as the current selection, outlined by a
 * sliced-sprite overlay. Each frame, while the Select tool is active, a left click runs
 * SelectGameObject and passes its result to SetCurrentSelection, and a mouse move beyond a
 * threshold moves a highlight between objects by sending them messages. SelectGameObject casts
 * rays from cameras chosen by the selection mode and filters the hits by tag and sorting layer. It
 * orders them front to back, then by texture alpha at the hit point, and maps editor selector
 * proxies to their targets. The selected object and its renderer are cached so the overlay can be
 * resized every frame until Deselect clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SOLVAZO.LevelEditor
{
    public class ObjectSelectionManager : ComponentSingleton<ObjectSelectionManager>
    {
        // Private fields in Inspector
        [SerializeField]
        private tk2dSlicedSprite visualSelection;

        /// <summary>
        /// Layer mask for terrain (non-decor) raycasts; decor raycasts use each camera's culling
        /// mask instead.
        /// </summary>
        [SerializeField]
        private LayerMask brushSelectionLayer;

        /// <summary>
        /// Movement threshold handed to Utils.IsMouseMoving; the highlight is only re-evaluated
        /// when the mouse moves past it.
        /// </summary>
        [SerializeField]
        private float mouseMoveThreshold = 0.2f;
        // Private fields
        private GameObject selectedObject;
        /// <summary>
        /// Object currently showing the hover highlight, kept so it can be reset before the next
        /// one is highlighted.
        /// </summary>
        private GameObject highlightedObject;
        /// <summary>
        /// Renderer found when the selection was set, cached so UpdateVisualSelection can resize
        /// the overlay each frame without searching the hierarchy again.
        /// </summary>
        private Renderer selectedRenderer;
        // Public Fields
        public static bool PreventSelection = false;
        // Properties
        public GameObject SelectedObject
        {
            get { return selectedObject; }
        }
        // Events
        public static Action<GameObject> OnSelectObject;
        // Methods
        private void Start()
        {
            // Replaces the serialized prefab reference with an instance parented under the editor
            // UI, so every later overlay change acts on that instance.
            visualSelection = Instantiate(visualSelection, ComponentSingleton<LevelEditorUi>.Instance.transform) as tk2dSlicedSprite;
        }

        private void OnEnable()
        {
            // Hides the overlay whenever the component is enabled; it is shown again only by
            // SetVisualSelection.
            visualSelection.gameObject.SetActive(false);
        }

        // Update is called once per frame
        private void Update()
        {
            // Selection runs before highlighting, so a click in the same frame is handled first
            // and UpdateSelection's unhighlight of the selection happens before the hover pass.
            UpdateSelection();
            UpdateHighlight();
        }

        private void UpdateHighlight()
        {
            if (ComponentSingleton<Toolbox>.Instance.CurrentToolType == Toolbox.ToolType.Select &&
                Utils.IsMouseMoving(mouseMoveThreshold))
            {
                // Resets the previous hover target before picking a new one; a null pick clears
                // the highlight.
                Unhighlight(highlightedObject);
                highlightedObject = SelectGameObject();
                Highlight(highlightedObject);
            }
        }

        private void UpdateSelection()
        {
            if (ComponentSingleton<Toolbox>.Instance.CurrentToolType == Toolbox.ToolType.Select &&
                MouseHelper.GetMouseButtonDown(MouseButton.Left))
            {
                // Clears any hover tint on the previous selection before the new pick replaces it.
                Unhighlight(SelectedObject);
                var selection = SelectGameObject();
                SetCurrentSelection(selection);
            }

            // With nothing selected the overlay stays hidden; otherwise it is resized every frame
            // to follow the selected renderer's bounds.
            if (SelectedObject == null)
            {
                visualSelection.gameObject.SetActive(false);
                return;
            }

            UpdateVisualSelection(selectedRenderer);
        }

        private void Highlight(GameObject selection)
        {
            if (selection != null)
            {
                // DontRequireReceiver lets objects without a HighlightSprite handler be passed
                // here without raising an error.
                selection.SendMessage("HighlightSprite", SendMessageOptions.DontRequireReceiver);
            }
        }

        private void Unhighlight(GameObject selection)
        {
            if (selection != null)
            {
                selection.SendMessage("ResetColor", SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// Sets the current object for visual selection.
        /// </summary>
        /// <param name="selection">The object to be highlighted.</param>
        public void SetCurrentSelection(GameObject selection)
        {
            // A null selection is ignored, so the previous selection stays in place; Deselect is
            // the way to clear it.
            if (selection != null)
            {
                selectedObject = selection;
                selectedRenderer = SetVisualSelection(SelectedObject);

                if (OnSelectObject != null)
                {
                    OnSelectObject(selection);
                }
            }
        }
        /// <summary>
        /// Clears both cached fields so UpdateSelection hides the overlay and stops resizing it.
        /// </summary>
        public void Deselect()
        {
            selectedObject = null;
            selectedRenderer = null;
            visualSelection.gameObject.SetActive(false);
        }
        /// <summary>
        /// Positions and sizes the overlay from the first child renderer's world bounds and returns
        /// that renderer. If the object has no renderer, null is returned and the overlay is not
        /// touched.
        /// </summary>
        private Renderer SetVisualSelection(GameObject selection)
        {
            if (selection != null)
            {
                var renderer = selection.GetComponentInChildren<Renderer>();

                if (renderer != null)
                {
                    // Enable the selection.
                    visualSelection.gameObject.SetActive(true);

                    // Determine the bounds of the sprite.
                    var selectionBounds = renderer.bounds;

                    // Set the visual selection position.
                    visualSelection.transform.position = selectionBounds.center;

                    // Give the visual selection a leader on the z-axis.
                    var selectionPosition = visualSelection.transform.position;
                    // Shifts the overlay 0.01 toward negative z so it does not sit in the same
                    // plane as the selected sprite.
                    selectionPosition.z -= 0.01f;
                    visualSelection.transform.position = selectionPosition;

                    // Set the visual selection layer to match the orginal sprite.
                    visualSelection.gameObject.layer = selection.layer;
                    visualSelection.GetComponent<Renderer>().sortingLayerID = renderer.sortingLayerID;
                    visualSelection.GetComponent<Renderer>().sortingLayerName = renderer.sortingLayerName;
                    // One above the target's sorting order on the same sorting layer, so the
                    // outline draws over the selected sprite.
                    visualSelection.GetComponent<Renderer>().sortingOrder = renderer.sortingOrder + 1;

                    //Set sprite size and offset to match both the box collider and the size of the selected object.
                    visualSelection.dimensions = new Vector2(selectionBounds.size.x * 100, selectionBounds.size.y * 100);

                    visualSelection.Follow(selection);

                    return renderer;
                }
            }
            else
            {
                // Reached only with a null selection: collapses and hides the overlay.
                visualSelection.dimensions = Vector2.zero;
                visualSelection.transform.position = Vector3.zero;
                visualSelection.gameObject.SetActive(false);
            }

            return null;
        }
        /// <summary>
        /// Bounds are re-read every frame so the outline tracks size changes; bounds of 1.5 by 0.5
        /// give dimensions of 150 by 50.
        /// </summary>
        private void UpdateVisualSelection(Renderer selectionRenderer)
        {
            if (selectionRenderer != null && visualSelection.gameObject.activeInHierarchy)
            {
                // Determine the bounds of the sprite.
                var selectionBounds = selectionRenderer.bounds;

                visualSelection.dimensions = new Vector2(selectionBounds.size.x * 100, selectionBounds.size.y * 100);
            }
        }
        /// <summary>
        /// Divides the x and y of the sprite definition's second untrimmed bounds entry by its
        /// texel size; for example 2.0 / 0.02 gives 100.
        /// </summary>
        public static Vector2 GetSourcePixelSize(tk2dBaseSprite sprite)
        {
            tk2dSpriteDefinition currSpriteDef = sprite.CurrentSprite;

            Vector3 v = currSpriteDef.untrimmedBoundsData[1];
            return new Vector2(v.x / currSpriteDef.texelSize.x, v.y / currSpriteDef.texelSize.y);
        }

        /// <summary>
        /// Selects the first game object of type casted underneath the mouse.
        /// </summary>
        /// <returns>The first game object of type casted underneath the mouse.</returns>
        public GameObject SelectGameObject(Tag tags = Tag.Untagged, LevelSystem currentLevelSystem = null)
        {
            // Returns null when the mouse is not usable or PreventSelection is set, so callers
            // always get null in those states.
            if (MouseHelper.IsMouseUseable() && !PreventSelection)
            {
                bool selectingDecors;
                Tag filterTag;
                // In Any mode or when decor tags are requested, the level system (if given)
                // decides between solid decor and solid terrain tags. Without one, the passed tags
                // are the filter. Otherwise the toolbox mode alone picks decor or terrain.
                if (ComponentSingleton<Toolbox>.Instance.CurrentSelectionMode == Toolbox.ToolMode.Any ||
                    tags == Tag.Decor)
                {
                    if (currentLevelSystem != null)
                    {
                        filterTag = currentLevelSystem.IsDecorSystem() ? Tag.SolidDecor : Tag.SolidTerrain;
                        selectingDecors = currentLevelSystem.IsDecorSystem();
                    }
                    else
                    {
                        filterTag = tags;
                        selectingDecors = tags == Tag.Decor;
                    }
                }
                else
                {
                    selectingDecors = ComponentSingleton<Toolbox>.Instance.CurrentSelectionMode == Toolbox.ToolMode.Decors;
                    filterTag = selectingDecors ? Tag.SolidDecor : Tag.SolidTerrain;
                }

                // Decor picks may query several cameras; terrain picks use only the main camera.
                var selectionCameras = GetSelectionCameras(selectingDecors, currentLevelSystem);

                GameObject result = null;
                var allHitList = new RaycastHit[0];
                foreach (var cam in selectionCameras)
                {
                    // Ray length covers the camera's full clip range, for example far 100 and near
                    // 0.3 give 100.3.
                    float camDist = Mathf.Abs(cam.farClipPlane) + Mathf.Abs(cam.nearClipPlane);
                    Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                    // Casting the same segment from its far end back toward the camera also
                    // reports colliders that contain one end of the ray, which Physics.RaycastAll
                    // skips for its own origin; duplicates are removed later.
                    var flippedRay = new Ray(ray.origin + ray.direction * camDist, -ray.direction);
                    // Decors are hit on whatever layers the camera renders, terrain only on the
                    // brush selection layer.
                    int layerMask = selectingDecors ? cam.cullingMask : (int)brushSelectionLayer;
                    Physics.RaycastAll(ray, camDist, layerMask).CopyToEnd(ref allHitList);
                    Physics.RaycastAll(flippedRay, camDist, layerMask).CopyToEnd(ref allHitList);
                }
                // Hits are reduced to one per game object, filtered, then ordered by ascending z
                // and, within the same z, by higher sorting order first.
                if (allHitList.Length > 0)
                {
                    // Get the z-index of the closest distance.
                    var selectedFilter = allHitList
                        .DistinctBy(raycastHit => raycastHit.collider.gameObject)
                        .Where(raycastHit =>
                        {
                            // Skips a selector proxy of the object already selected, so a repeated
                            // click reaches whatever lies beneath the current selection.
                            var selector = raycastHit.collider.gameObject.GetComponent<EditorSelector>();
                            if (selector != null && selector.Target == SelectedObject)
                                return false;

                            bool containsTags = raycastHit.collider.HasAnyTags(filterTag);

                            bool sameLayer = true;

                            if (currentLevelSystem != null)
                            {
                                var allRenderers = raycastHit.collider.GetComponentInChildren<Renderer>();
                                if (allRenderers != null)
                                {
                                    // With a level system given, only hits whose first renderer is
                                    // on that system's decor sorting layer pass; hits without a
                                    // renderer pass.
                                    sameLayer = allRenderers.sortingLayerName == currentLevelSystem.DecorSystem.SortingLayer;
                                }
                            }

                            return containsTags && sameLayer;
                        })
                        .OrderBy(raycastHit => raycastHit.collider.transform.position.z)
                        .ThenByDescending(raycastHit =>
                        {
                            var renderer = raycastHit.collider.GetComponentInChildren<Renderer>();
                            if (renderer != null)
                            {
                                return renderer.sortingOrder;
                            }
                            return 0;
                        });

                    // First tries the z and sorting order ranking; the alpha pass below only runs
                    // if that finds a match.
                    result = GetFirst(selectedFilter, tags);
                    if (result != null)
                    {
                        // OrderByDescending is stable, so hits with equal alpha keep the z and
                        // sorting order ranking. For example, a transparent texel at z 0 and an
                        // alpha 0.8 texel at z 1 make the second hit win.
                        selectedFilter = selectedFilter.
                        OrderByDescending(raycastHit =>
                        {
                            var renderer = raycastHit.collider.GetComponentInChildren<Renderer>();
                            if (renderer != null)
                            {
                                return GetPixelAlpha(raycastHit, renderer);
                            }
                            // A hit without a renderer counts as fully opaque and ranks first.
                            return 1;
                        });
                        result = GetFirst(selectedFilter, tags);
                    }
                }

                if (result != null)
                {
                    // A selector proxy resolves to its target, which can be null; a null target is
                    // logged and returned as null.
                    var selector = result.GetComponent<EditorSelector>();
                    if (selector != null)
                    {
                        if (selector.Target == null)
                            Debug.Log("SelectObjectGUI::SelectGameObject - Selector target not set.");
                        return selector.Target;
                    }
                }

                return result;
            }

            return null;
        }

        private GameObject GetFirst(IEnumerable<RaycastHit> orderer, Tag tags)
        {
            // Untagged disables tag filtering; a default RaycastHit has no collider, so an empty
            // or unmatched sequence yields null.
            RaycastHit hit = orderer.FirstOrDefault(raycastHit => tags == Tag.Untagged || (raycastHit.collider != null && raycastHit.collider.gameObject.HasAnyTags(tags)));
            if (hit.collider != null)
                return hit.collider.gameObject;
            return null;
        }

        private float GetPixelAlpha(RaycastHit hit, Renderer renderer)
        {
            // Returns 0 for a missing renderer, material or texture, a non-Texture2D texture, or a
            // texture that cannot be read (GetPixel throws UnityException), so such hits rank as
            // transparent.
            if (renderer == null || renderer.material == null || renderer.material.mainTexture == null)
                return 0;
            Texture2D tex = renderer.material.mainTexture as Texture2D;
            if (tex != null)
            {
                try
                {
                    // Texture coordinates scale to texel indices; (0.5, 0.25) on a 256 by 128
                    // texture samples texel (128, 32).
                    Color pixel = tex.GetPixel((int)(hit.textureCoord.x * tex.width), (int)(hit.textureCoord.y * tex.height));
                    if (pixel.a > 0)
                    {
                        return pixel.a;
                    }
                }
                catch (UnityException)
                {

                }
            }
            return 0;
        }

        /// <summary>
        /// Decor picks with a level system use only that system's render-layer camera; without one
        /// they use six cameras in fixed order. Terrain picks use only the main camera.
        /// </summary>
        private List<Camera> GetSelectionCameras(bool selectingDecors, LevelSystem levelSystem)
        {
            var list = new List<Camera>();
            if (selectingDecors)
            {
                if (levelSystem != null)
                {
                    var renderLayer = levelSystem.DecorSystem.RenderLayer;
                    var cam = ComponentSingleton<CameraManager>.Instance.GetCamera((Layer)renderLayer);
                    // Falls back to the main camera when no camera is registered for the render
                    // layer.
                    list.Add(cam != null ? cam : ComponentSingleton<CameraManager>.Instance.MainCamera);
                }
                else
                {
                    list.Add(ComponentSingleton<CameraManager>.Instance.ForegroundCamera);
                    list.Add(ComponentSingleton<CameraManager>.Instance.MainCamera);
                    list.Add(ComponentSingleton<CameraManager>.Instance.ExteriorCamera);
                    list.Add(ComponentSingleton<CameraManager>.Instance.MiddlegroundCamera);
                    list.Add(ComponentSingleton<CameraManager>.Instance.BackgroundCamera);
                    list.Add(ComponentSingleton<CameraManager>.Instance.SkyCamera);
                }
            }
            else
            {
                list.Add(ComponentSingleton<CameraManager>.Instance.MainCamera);
            }
            return list;
        }
    }
}

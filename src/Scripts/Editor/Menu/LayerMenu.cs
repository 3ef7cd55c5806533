/*
 * Builds a layer visibility panel for the level editor and a grid overlay switch. At Start, one
 * toggle button is made for each tile and decor layer not excluded by PaintMenu. A layer is shown
 * only when its own toggle and its group-wide flag are both on, so each layer's own state is kept
 * apart from the group flag. Scene events drive the rest: the grid overlay is looked up after a
 * scene loads in edition mode, and the grid and menu are closed when a scene starts loading.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SOLVAZO.LevelEditor {

	public class LayerMenu : EditorBaseMenu {

		[SerializeField] private Toggle showGridButton;
		[SerializeField] private GameObject menuContainer;
		[SerializeField] private GameObject menuButton;
		[SerializeField] private GameObject tilesContainer;
		[SerializeField] private GameObject decorsContainer;
		[SerializeField] private Transform buttonPrefab;
        [SerializeField] private TileLayerNamesDictionary tileLayers;
        [SerializeField] private DecorLayerNamesDictionary decorLayers;

		/// <summary>
		/// Group-wide switches; each is ANDed with the per-layer toggles before the editor is told
		/// what to show.
		/// </summary>
		private bool showAllTiles = true;
		private bool showAllDecors = true;

		private GridOverlay grid;

		/// <summary>
		/// Each layer's own toggle state, keyed by its layer enum cast to int. It is stored apart
		/// from the group flag so turning a group back on restores each layer's earlier choice.
		/// </summary>
		private readonly Dictionary<int, bool> visibleTileSystems = new Dictionary<int, bool>();
		private readonly Dictionary<int, bool> visibleDecorSystems = new Dictionary<int, bool>();

        protected override void OnCreate() {
			showGridButton.onValueChanged.RemoveAllListeners();
			showGridButton.onValueChanged.AddListener(ShowGrid);
			
			SceneLoader.OnLoadScene += Close;
			SceneLoader.OnSceneLoaded += OnSceneLoaded;
        }

		private void OnDestroy() {
			SceneLoader.OnSceneLoaded -= OnSceneLoaded;
			SceneLoader.OnLoadScene -= Close;
		}

		private void Close() {
			// While the application is closing, the grid and menu objects are left alone.
			if (ApplicationClosing) {
				return;
			}

			if (grid != null) {
				grid.enabled = false;
			}

			OpenMenu(false);
		}

		private void OnSceneLoaded() {
			if (Execution.SceneMode != Execution.Mode.Edition) {
				return;
			}

			if (grid == null) {
				// The grid is only looked up once; later loads keep the first overlay found.
				grid = FindObjectOfType<GridOverlay>();
			}
		}

		private void ShowGrid(bool show) {
			grid.enabled = show;
		}

		private void Start() {
			foreach (KeyValuePair<TileSystemLayer.LayerType, string> layer in tileLayers) {
				TileSystemLayer.LayerType type = layer.Key;

				if (!PaintMenu.ExcludedTilesLayers.Contains(type)) {
					AddLayerButton(layer.Value, (int) type, tilesContainer, true);
				}
			}

			foreach (KeyValuePair<DecorSystemLayer.LayerType, string> layer in decorLayers) {
				DecorSystemLayer.LayerType type = layer.Key;

				if (!PaintMenu.ExcludedDecorsLayers.Contains(type)) {
					AddLayerButton(layer.Value, (int) type, decorsContainer, false);
				}
			}
		}

		public void OpenMenu(bool open) {
			menuContainer.SetActive(open);
			menuButton.SetActive(!open);
		}

		private void AddLayerButton(string itemName, int layerType, GameObject container, bool isTile) {
            GameObject button = Instantiate(buttonPrefab, container.transform).gameObject;
			button.transform.localScale = Vector3.one;
			// The listener captures this layer's type and kind, so every button updates only its
			// own layer.
			button.GetComponentInChildren<Toggle>().onValueChanged.AddListener((value) => ShowLayer(value, layerType, isTile));
			
			button.GetComponentInChildren<Text>().text = itemName;

            if (isTile) {
			    // Dictionary.Add throws on a repeated key. Tile and decor states live in separate
			    // dictionaries, so the same int value may appear in both.
			    visibleTileSystems.Add(layerType, true);
            }
            else {
			    visibleDecorSystems.Add(layerType, true);
            }
		}

		private void ShowLayer(bool show, int layerType, bool isTile) {
            if (isTile) {
			    // For example, with showAllTiles false, switching a layer on sends false to the
			    // editor but stores true, so ShowAllTiles(true) later reveals it.
			    LevelEditor.ShowTileSystem((TileSystemLayer.LayerType) layerType, show && showAllTiles);
			    visibleTileSystems[layerType] = show;
            }
            else {
			    LevelEditor.ShowDecorSystem((DecorSystemLayer.LayerType) layerType, show && showAllDecors);
			    visibleDecorSystems[layerType] = show;
            }
		}

		public void ShowAllTiles(bool show) {
			showAllTiles = show;

			foreach (TileSystemLayer.LayerType type in LevelEditor.TileSystems.Keys) {
				if (!PaintMenu.ExcludedTilesLayers.Contains(type)) {
					// Every non-excluded key in TileSystems needs an entry made by AddLayerButton,
					// or this lookup throws.
					LevelEditor.ShowTileSystem(type, visibleTileSystems[(int) type] && showAllTiles);
				}
			}
		}

		public void ShowAllDecors(bool show) {
			showAllDecors = show;

			foreach (DecorSystemLayer.LayerType type in LevelEditor.DecorSystems.Keys) {
				if (!PaintMenu.ExcludedDecorsLayers.Contains(type)) {
					LevelEditor.ShowDecorSystem(type, visibleDecorSystems[(int) type] && showAllDecors);
				}
			}
		}
	}
}

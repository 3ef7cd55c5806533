/*
 * Builds a level-editor brush palette with one accordion section, holding an icon list, for each
 * layer of either the tile or the decor layer enum, as paintType chooses, and skips excluded
 * layers. OnAwake creates the sections and lists, then FillAccordion caches, per layer,
 * descriptions of the indexed level elements that CanPaint accepts. The visible lists stay empty
 * until FilterList refills them from that cache. Picking an icon, or calling SelectElement, goes
 * through SetBrush, which updates the selected-brush label and image, raises OnSelectBrush and
 * passes the element's painting mode to the Toolbox singleton. Level-load events trigger the first
 * unfiltered fill and the default brush.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UIWidgets;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace SOLVAZO.LevelEditor
{
    public class PaintMenu : EditorBaseMenu
    {
        /// <summary>
        /// Blood layers of the tile enum get no section; IsLayerExcluded checks this set in both
        /// OnAwake and FillAccordion, so the two loops skip the same layers.
        /// </summary>
        public static readonly HashSet<TileSystemLayer.LayerType> ExcludedTilesLayers = new HashSet<TileSystemLayer.LayerType>
        {
            TileSystemLayer.LayerType.BloodDown,
            TileSystemLayer.LayerType.BloodLeft,
            TileSystemLayer.LayerType.BloodRight,
            TileSystemLayer.LayerType.BloodUp
        };
        
        /// <summary>
        /// Empty, so every decor layer gets a section.
        /// </summary>
        public static readonly HashSet<DecorSystemLayer.LayerType> ExcludedDecorsLayers = new HashSet<DecorSystemLayer.LayerType>
        {

        };

        // Sub classes

        [Serializable]
        private class Events
        {
            /// <summary>
            /// Raised by SetBrush with the layer as an int and the chosen element.
            /// </summary>
            public LayerElementEvent OnSelectBrush; // (layer, levelElement) => Set the refered tiles with this levelElement on this layer
        }

        /// <summary>
        /// Set in the Inspector; decides which layer enum drives the sections and which element
        /// type CanPaint rejects.
        /// </summary>
        private enum PaintType
        {
            Tiles,
            Decors
        }

        // Fields

        [SerializeField]
        private PaintType paintType;

        /// <summary>
        /// Element whose list entry sets defaultList in FillAccordion and which SelectDefaultBrush
        /// applies after a level loads; may be left null.
        /// </summary>
        [SerializeField]
        private LevelElement defaultElement;

        [SerializeField]
        private Accordion brushList;
        [SerializeField]
        private Transform brushListHeader;
        [SerializeField]
        private Transform brushListContent;

        [SerializeField]
        private Text selectedBrushLabel;
        [SerializeField]
        private Image selectedBrushImage;

        [SerializeField]
        private Events events;

        /// <summary>
        /// Values of whichever layer enum paintType selects, set in OnAwake and iterated as ints so
        /// both enums share the same code paths.
        /// </summary>
        private Array layers;
        
        /// <summary>
        /// These dictionaries are all keyed by the layer's int value: listViews and accordionItems
        /// hold each layer's UI, while elements holds the full unfiltered descriptions that
        /// FilterList copies from.
        /// </summary>
        private readonly Dictionary<int, ListViewIcons> listViews = new Dictionary<int, ListViewIcons>();
        private readonly Dictionary<int, AccordionItem> accordionItems = new Dictionary<int, AccordionItem>();

        private readonly Dictionary<int, List<ListViewIconsItemDescription>> elements = new Dictionary<int, List<ListViewIconsItemDescription>>();

        /// <summary>
        /// List of the layer where defaultElement was last found; SelectBrush reads from it when
        /// called with a null item, and it stays null if defaultElement never passes CanPaint.
        /// </summary>
        private ListViewIcons defaultList;

        // Overrides
        protected override void OnAwake()
        {
            layers = Enum.GetValues(paintType == PaintType.Tiles ? typeof(TileSystemLayer.LayerType) : typeof(DecorSystemLayer.LayerType));
            foreach (int layerType in layers)
            {
                if (IsLayerExcluded(layerType))
                {
                    continue;
                }

                // AddSection must come first, because AddSectionItem looks the section up in
                // accordionItems and returns early if it is absent.
                AddSection(layerType);
                AddSectionItem(layerType);
            }

            // Both handlers are removed in OnDestroy, and each returns early while the menu is
            // inactive in the hierarchy.
            LevelLoaderManager.OnLevelLoaded += FilterOnFirstLoad;
            LevelLoaderManager.OnLevelLoaded += SelectDefaultBrush;
            
            // Relies on the loop above, since it indexes listViews[layerType] for every
            // non-excluded layer and would throw on a missing key.
            FillAccordion();
        }

        /// <summary>
        /// Lets the first fill happen when the menu is shown after the level editor exists, not
        /// only when a level loads.
        /// </summary>
        private void OnEnable()
        {
            FilterOnFirstLoad();
        }

        /// <summary>
        /// The bool parameter only fits the OnLevelLoaded signature and is ignored. firstLoad
        /// limits this to one successful fill; a call while inactive or before LevelEditor exists
        /// leaves it true, so a later call retries.
        /// </summary>
        private void FilterOnFirstLoad(bool b = true)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (LevelEditor == null || !firstLoad)
            {
                return;
            }

            // An empty filter matches every name, because any string contains the empty string.
            FilterList("");
            
            firstLoad = false;
        }

        /// <summary>
        /// Casts the int back to the enum that paintType picks; any other paintType value counts as
        /// not excluded.
        /// </summary>
        private bool IsLayerExcluded(int layerType)
        {
            switch (paintType)
            {
                case PaintType.Tiles:
                    return ExcludedTilesLayers.Contains((TileSystemLayer.LayerType) layerType);
                case PaintType.Decors:
                    return ExcludedDecorsLayers.Contains((DecorSystemLayer.LayerType) layerType);
                default:
                    return false;
            }
        }

        private string GetLayerName(int layerType)
        {
            switch (paintType)
            {
                case PaintType.Tiles:
                    return ((TileSystemLayer.LayerType)layerType).ToString();
                case PaintType.Decors:
                    return ((DecorSystemLayer.LayerType)layerType).ToString();
            }

            return "";
        }

        private bool firstLoad = true;
        private void FillAccordion()
        {
            foreach (int layerType in layers)
            {
                if (IsLayerExcluded(layerType))
                {
                    continue;
                }
                // Creates the cache list the first time a layer is seen; entries are appended to
                // it below.
                if (!elements.ContainsKey(layerType))
                {
                    elements.Add(layerType, new List<ListViewIconsItemDescription>());
                }

                ListViewIcons list = listViews[layerType];
                // Every indexed element is tested against each layer, so one element can appear in
                // several sections when its allowed layers cover them.
                foreach (LevelElement element in LevelElementIndex.Index.Elements.Values)
                {
                    if (!CanPaint(element, layerType))
                    {
                        continue;
                    }
                    
                    // The BrushData stored in Data is what SelectBrush casts back to recover the
                    // layer and the element.
                    var elementForList = new ListViewIconsItemDescription
                    {
                        Icon = element.Preview,
                        Name = element.Title,
                        Data = new BrushData
                        {
                            LevelElement = element,
                            Layer = layerType
                        }
                    };

                    elements[layerType].Add(elementForList);

                    // If defaultElement passes for several layers, the list of the last such layer
                    // in enum order is kept.
                    if (defaultElement != null && defaultElement == element)
                    {
                        defaultList = list;
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the static events so a destroyed menu is not called on later level
        /// loads.
        /// </summary>
        public void OnDestroy()
        {
            LevelLoaderManager.OnLevelLoaded -= SelectDefaultBrush;
            LevelLoaderManager.OnLevelLoaded -= FilterOnFirstLoad;
        }
        
        private void AddSection(int layerType)
        {
            string layerName = GetLayerName(layerType);
            // Header and content are cloned from the template transforms as children of the
            // accordion; the Id is the layer's enum name.
            var accordionItem = new AccordionItem
            {
                Id = layerName, 
                ToggleObject = Instantiate(brushListHeader, brushList.transform).gameObject, 
                ContentObject = Instantiate(brushListContent, brushList.transform).gameObject
            };

            // Forces unit scale on both clones after parenting them under the accordion.
            accordionItem.ToggleObject.transform.localScale = Vector3.one;
            accordionItem.ContentObject.transform.localScale = Vector3.one;

            if (!accordionItems.ContainsKey(layerType))
            {
                accordionItems.Add(layerType, accordionItem);
            }
            brushList.DataSource.Add(accordionItem);
            
            accordionItem.ToggleObject.GetComponentInChildren<Text>().text = layerName;
            
            // The section named after the Gameplay value of the current enum is toggled so that it
            // starts open.
            string value = paintType == PaintType.Tiles ? TileSystemLayer.LayerType.Gameplay.ToString() : DecorSystemLayer.LayerType.Gameplay.ToString();
            if (layerName == value)
            {
                brushList.ToggleItem(accordionItem);
            }
        }

        private void AddSectionItem(int layerType)
        {
            if (!accordionItems.ContainsKey(layerType))
            {
                return;
            }

            // The content template must contain a ListViewIcons in its children; its selections
            // are routed to SelectBrush.
            ListViewIcons listView = accordionItems[layerType].ContentObject.GetComponentInChildren<ListViewIcons>();
            listView.OnSelect.AddListener(SelectBrush);
            
            if (!listViews.ContainsKey(layerType))
            {
                listViews.Add(layerType, listView);
            }
        }
        
        /// <summary>
        /// Rejects null elements, elements of the type that belongs to the other paint mode,
        /// unusable elements, and elements whose allowed-layer field fails BitMask.HasAny against
        /// this layer. Brush elements are checked against AllowedTileSystems, all others against
        /// AllowedDecorSystems.
        /// </summary>
        private bool CanPaint(LevelElement element, int layerType)
        {
            if (element == null)
            {
                return false;
            }

            bool isBrushElement = element.ElementType == LevelElement.Type.Brush;
            bool isDecorElement = element.ElementType == LevelElement.Type.Decor;

            // Element types that are neither Brush nor Decor pass both of these checks.
            if (paintType == PaintType.Tiles && isDecorElement)
            {
                return false;
            }

            if (paintType == PaintType.Decors && isBrushElement)
            {
                return false;
            }

            if (!element.Useable)
            {
                return false;
            }

            if (!BitMask.HasAny((int) (isBrushElement ? (DecorSystemLayer.LayerType) element.AllowedTileSystems : element.AllowedDecorSystems), layerType))
            {
                return false;
            }

            return true;
        }

        public void SetOpen(bool open)
        {

        }

        // Actions
        private void SelectDefaultBrush(bool b = true)
        {
            // Same guards as FilterOnFirstLoad, but there is no first-load flag, so this runs on
            // every level load while the menu is active.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (LevelEditor == null)
            {
                return;
            }

            // Passes layer value 2 with defaultElement; SetBrush returns at once when
            // defaultElement is null.
            SetBrush(2, defaultElement);
        }

        /// <summary>
        /// Handler on every layer list's OnSelect; with a null item, index is read from defaultList
        /// instead of from the clicked component.
        /// </summary>
        public void SelectBrush(int index, ListViewItem item)
        {
            ListViewIconsItemDescription itemDescription = item == null
                ? defaultList.DataSource[index]
                : item.GetComponent<ListViewIconsItemComponent>().Item;
            
            var brushData = (BrushData)itemDescription.Data;

            // Clears the selection in every list not holding this item, so only one icon appears
            // selected across all sections.
            foreach (ListViewIcons list in listViews.Values)
            {
                if (list.SelectedItem != itemDescription)
                {
                    list.DeselectCurrent();
                }
            }

            SetBrush(brushData.Layer, brushData.LevelElement);
        }

        public void SelectElement(int layer, LevelElement levelElement)
        {
            SetBrush(layer, levelElement);
        }

        /// <summary>
        /// Null or destroyed elements are ignored through Unity's object bool check; otherwise the
        /// label and image update before the event fires and the Toolbox is told the painting mode.
        /// </summary>
        private void SetBrush(int layer, LevelElement levelElement)
        {
            if (!levelElement)
            {
                return;
            }

            selectedBrushLabel.text = levelElement.Title;
            selectedBrushImage.sprite = levelElement.Preview;
            events.OnSelectBrush.Invoke(layer, levelElement);

            ComponentSingleton<Toolbox>.Instance.PreventOtherPaintMode(levelElement.PaintingMode);
        }

        // Filtering
        public void FilterList(string filter)
        {
            // Restarting drops any pending or running filter pass, including the per-layer
            // coroutines, so rapid typing applies only the last filter after the 0.1 second delay.
            StopAllCoroutines();
            StartCoroutine(FilterListsAsync(filter));
        }

        private IEnumerator FilterListsAsync(string filter)
        {
            yield return new WaitForSeconds(0.1f);

            // Filter and names are both upper-cased invariantly, so matching ignores case: "gr"
            // matches "Grass".
            string formattedFilter = filter.ToUpperInvariant();

            // Empties every list and hides and closes every section before refilling; a section
            // reappears in FilterList only once it has a match.
            foreach (KeyValuePair<int, ListViewIcons> lists in listViews)
            {
                lists.Value.Clear();
                AccordionItem accordion = accordionItems[lists.Key];
                accordion.SetActive(false);
                accordion.Open = false;
            }

            foreach (KeyValuePair<int, ListViewIcons> list in listViews)
            {
                // One coroutine per layer, all running side by side, each adding at most one item
                // per frame.
                StartCoroutine(FilterList(list, formattedFilter));
            }
        }

        private IEnumerator FilterList(KeyValuePair<int, ListViewIcons> listView, string formattedFilter)
        {
            // Reads from the unfiltered cache in elements; the list receives only the matches.
            List<ListViewIconsItemDescription> items = elements[listView.Key];
            ListViewIcons list = listView.Value;
            for (int i = 0; i < items.Count; i++)
            {
                ListViewIconsItemDescription elementForList = items[i];
                if (elementForList.Name.ToUpperInvariant().Contains(formattedFilter))
                {
                    list.Add(elementForList);
                }

                // Yields after every cached item, matched or not, so a layer with 30 cached
                // elements takes 30 frames to finish.
                yield return null;
                
                var accordion = accordionItems[listView.Key];
                // Re-evaluated after each item: the section becomes visible with its first match
                // and stays hidden if nothing matches.
                bool accordionActive = list.DataSource.Count > 0;
                accordion.SetActive(accordionActive);
                if (accordionActive)
                {
                    // Opens this section only while no section is open, so the first layer to get
                    // a match is the one left open.
                    bool anyOpen = accordionItems.Values.Any(acc => acc.Open);
                    if (!anyOpen)
                    {
                        brushList.Open(accordion);
                    }
                }
            }
        }
    }
}

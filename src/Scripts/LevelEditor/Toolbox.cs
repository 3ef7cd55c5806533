/*
 * Keeps the editor's current tool state (tool type, tool mode, paint mode, selection mode, and the
 * brush, line and rectangle settings) in step with the toggles, tool panels and cursor. Tool type
 * and tool mode changes raise the static OnCurrentToolChanged. Toolbox handles that event itself
 * in UpdateTools to swap the tile or decor panel and refresh the cursor, and other listeners such
 * as the selection menu react to it too. Paint-mode changes refresh the cursor, and
 * SelectCurrentPaintMode also raises OnCurrentPaintModeChanged. OnEnable and SetDefault reset the
 * state by first writing sentinel values into the backing fields, so the property setters see a
 * change and fire.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVAZO.LevelEditor
{
    public class Toolbox : ComponentSingleton<Toolbox>
    {
        /// <summary>
        /// These events are static, so subscribers must detach them. Both the tool type and the
        /// tool mode are passed even when only one of them changed.
        /// </summary>
        public static System.Action<ToolType, ToolMode> OnCurrentToolChanged;
        public static System.Action<PaintMode> OnCurrentPaintModeChanged;

        public enum ToolType
        {
            None = -1,
            Paint = 0,
            Select = 1,
            Signals = 2
        }

        public enum ToolMode
        {
            Tiles,
            Decors,
            Any
        }

        public enum PaintMode
        {
            Brush,
            Picker,
            Line,
            Rectangle
        }

        public enum PaintShape
        {
            Square,
            Circle
        }

        public enum FillMode
        {
            Fill,
            Outline
        }

        private ToolType currentToolType;
        private ToolMode currentToolMode;
        private PaintMode currentPaintMode;
        private ToolMode currentSelectionMode;

        /// <summary>
        /// Brush and line sizes start at 1, and the shapes start at Square, the first enum value.
        /// </summary>
        private uint brushSize = 1;
        private PaintShape brushShape;

        private uint lineSize = 1;
        private PaintShape lineShape;

        private FillMode rectFillMode;
        /// <summary>
        /// Nothing shown here changes this field, so FillMaxSize stays at 100.
        /// </summary>
        private uint fillMaxSize = 100;

        public PaintShape BrushShape
        {
            get { return brushShape; }
        }

        public PaintShape LineShape
        {
            get { return lineShape; }
        }

        public uint BrushSize
        {
            get { return brushSize; }
        }

        public uint LineSize
        {
            get { return lineSize; }
        }

        public FillMode RectFillMode
        {
            get { return rectFillMode; }
        }

        public ToolMode CurrentSelectionMode
        {
            get { return currentSelectionMode; }
        }

        public uint FillMaxSize
        {
            get { return fillMaxSize; }
        }

        [SerializeField]
        private Toggle paintButton;

        [SerializeField]
        private Toggle selectButton;

        [SerializeField]
        private Toggle signalButton;
        
        [SerializeField]
        private Toggle brushButton;

        [SerializeField]
        private Toggle pickerButton;

        [SerializeField]
        private Toggle lineButton;

        [SerializeField]
        private Toggle rectangleButton;

        [SerializeField]
        private Slider snapSlider;

        [SerializeField]
        private GameObject tileTools;

        [SerializeField]
        private GameObject decorTools;

        /// <summary>
        /// The slider starts from the configured snap value.
        /// </summary>
        protected override void OnCreate()
        {
            SceneLoader.OnSceneLoaded += SetDefault;

            OnCurrentToolChanged += UpdateTools;

            // set the first snap value
            snapSlider.value = GameConf.SnapValue;
        }

        private void OnDestroy()
        {
            SceneLoader.OnSceneLoaded -= SetDefault;
            OnCurrentToolChanged -= UpdateTools;
        }

        /// <summary>
        /// Acts only in edition mode and clears any signal link preview. Writing None before Paint
        /// matters: if the tool is already Paint, the setter's equality check would otherwise
        /// return early, leaving the toggles and listeners unrefreshed. The paint mode is forced
        /// the same way through the -1 cast.
        /// </summary>
        private void SetDefault()
        {
            if (Execution.SceneMode != Execution.Mode.Edition) return;

            SignalLinkerMenu.DestroyLinkPreview();

            // Reset tool type, in this order to force tools update
            currentToolType = ToolType.None;
            CurrentToolType = ToolType.Paint;

            // Reset tool mode, in this order to force tools update
            currentPaintMode = (PaintMode)(-1);
            CurrentPaintMode = PaintMode.Brush;
        }

        public float MaxDecorSnapValue
        {
            get { return snapSlider.maxValue; }
        }

        /// <summary>
        /// Panels change only for the Paint tool in Tiles or Decors mode; with Any mode or other
        /// tools they are left as they were. The cursor is refreshed in every case.
        /// </summary>
        private void UpdateTools(ToolType toolType, ToolMode toolMode)
        {
            if(toolType == ToolType.Paint)
            {
                switch (toolMode)
                {
                    case ToolMode.Tiles:
                        tileTools.SetActive(true);
                        decorTools.SetActive(false);
                        break;
                    case ToolMode.Decors:
                        tileTools.SetActive(false);
                        decorTools.SetActive(true);
                        break;
                }
            }
            UpdateCursor();
        }

        /// <summary>
        /// Uses the default cursor when LevelEditorUi's LevelEditor tests false. Paint picks the
        /// picker or brush cursor, so Line and Rectangle show the paintbrush. Select follows
        /// currentSelectionMode rather than the tool mode. A mode of Any sets nothing and keeps the
        /// previous cursor.
        /// </summary>
        private void UpdateCursor()
        {
            if (!LevelEditorUi.Instance.LevelEditor)
            {
                CursorManager.SetCursor(CursorType.Default);
                return;
            }

            switch (CurrentToolType)
            {
                case ToolType.Paint:
                    switch (CurrentToolMode)
                    {
                        case ToolMode.Tiles:
                            CursorManager.SetCursor(currentPaintMode == PaintMode.Picker ? CursorType.TileColorPicker : CursorType.TilePaintbrush);
                            break;

                        case ToolMode.Decors:
                            CursorManager.SetCursor(currentPaintMode == PaintMode.Picker ? CursorType.DecorColorPicker : CursorType.DecorPaintbrush);
                            break;
                    }
                    break;

                case ToolType.Select:
                    switch (CurrentSelectionMode)
                    {
                        case ToolMode.Tiles:
                            CursorManager.SetCursor(CursorType.TileSelector);
                            break;

                        case ToolMode.Decors:
                            CursorManager.SetCursor(CursorType.DecorSelector);
                            break;
                    }
                    break;

                default:
                    CursorManager.SetCursor(CursorType.Default);
                    break;
            }
        }

        /// <summary>
        /// The toggles are cleared and sentinels written so that both setters below fire. Listeners
        /// then receive two events: first (Paint, (ToolMode)-1), which UpdateTools ignores, and
        /// then (Paint, Tiles). The paint mode is not reset here.
        /// </summary>
        public void OnEnable()
        {
            // Reset everything
            paintButton.isOn = false;
            selectButton.isOn = false;
            signalButton.isOn = false;
            brushButton.isOn = false;
            pickerButton.isOn = false;
            lineButton.isOn = false;
            rectangleButton.isOn = false;

            currentToolType = ToolType.None;
            currentToolMode = (ToolMode)(-1);

            CurrentToolType = ToolType.Paint;
            CurrentToolMode = ToolMode.Tiles;
        }


        public ToolType CurrentToolType
        {
            get { return currentToolType; }
            set
            {
                // The equality guard means reassigning the same tool updates nothing and raises no
                // event.
                if (currentToolType == value) return;

                currentToolType = value;
                UpdateToolTypeButtonsState();

                OnCurrentToolChanged?.Invoke(currentToolType, currentToolMode);
            }
        }

        public ToolMode CurrentToolMode
        {
            get { return currentToolMode; }
            // Unlike the tool-type setter, this one has no equality guard, so every assignment
            // raises the event. Line and Rectangle stay usable only in Tiles mode; Any leaves them
            // as they are.
            set
            {
                currentToolMode = value;
                switch (currentToolMode)
                {
                    case ToolMode.Tiles:
                        lineButton.interactable = true;
                        rectangleButton.interactable = true;
                        break;

                    case ToolMode.Decors:
                        lineButton.interactable = false;
                        rectangleButton.interactable = false;
                        break;
                }

                OnCurrentToolChanged?.Invoke(currentToolType, currentToolMode);
            }
        }

        public PaintMode CurrentPaintMode
        {
            get { return currentPaintMode; }
            // Refreshes the toggles and cursor but, unlike SelectCurrentPaintMode, does not raise
            // OnCurrentPaintModeChanged.
            set
            {
                if (currentPaintMode == value) return;

                currentPaintMode = value;
                UpdatePaintModeButtonsState();
                UpdateCursor();
            }
        }

        /// <summary>
        /// For brush-only elements it forces Brush, which raises the paint-mode event, syncs the
        /// toggles and locks Line and Rectangle. Any other mode unlocks them, even in Decors mode.
        /// </summary>
        public void PreventOtherPaintMode(LevelElement.PaintMode paintMode)
        {
            if (paintMode == LevelElement.PaintMode.Brush)
            {
                SelectCurrentPaintMode((int) PaintMode.Brush);

                UpdatePaintModeButtonsState();

                lineButton.interactable = false;
                rectangleButton.interactable = false;
            }
            else
            {
                lineButton.interactable = true;
                rectangleButton.interactable = true;
            }
        }

        /// <summary>
        /// Takes an int from UI events and casts it without validation, so 5 becomes (ToolType)5.
        /// Unlike the property, it does not touch the toggles.
        /// </summary>
        public void SelectCurrentToolType(int tool)
        {
            var currentTool = (ToolType)tool;
            if (currentToolType == currentTool) return;

            currentToolType = currentTool;
            OnCurrentToolChanged?.Invoke(currentToolType, currentToolMode);
        }

        public void SelectCurrentToolMode(int tool)
        {
            var currentTool = (ToolMode)tool;
            if (currentToolMode == currentTool) return;

            currentToolMode = currentTool;
            OnCurrentToolChanged?.Invoke(currentToolType, currentToolMode);
        }

        /// <summary>
        /// Refreshes the cursor before notifying listeners; the toggles are left unchanged.
        /// </summary>
        public void SelectCurrentPaintMode(int mode)
        {
            var paintMode = (PaintMode)mode;

            if (currentPaintMode == paintMode) return;

            currentPaintMode = paintMode;

            UpdateCursor();
            OnCurrentPaintModeChanged?.Invoke(currentPaintMode);
        }

        /// <summary>
        /// Has no guard and raises no event; only the cursor reacts.
        /// </summary>
        public void SelectSelectionMode(int mode)
        {
            currentSelectionMode = (ToolMode)mode;
            UpdateCursor();
        }

        public void SelectBrushShape(int shape)
        {
            brushShape = (PaintShape)shape;
        }

        /// <summary>
        /// The slider value is truncated, so 2.9 gives a size of 2.
        /// </summary>
        public void SetBrushSize(float size)
        {
            brushSize = (uint)size;
        }

        public void SelectLineShape(int shape)
        {
            lineShape = (PaintShape)shape;
        }

        public void SetLineSize(float size)
        {
            lineSize = (uint)size;
        }

        public void SelectRectangleFillMode(int fillMode)
        {
            rectFillMode = (FillMode)fillMode;
        }

        /// <summary>
        /// Only turns on the matching toggle; None turns nothing on, and nothing here turns the
        /// other toggles off.
        /// </summary>
        private void UpdateToolTypeButtonsState()
        {
            switch (currentToolType)
            {
                case ToolType.Paint:
                    paintButton.isOn = true;
                    break;

                case ToolType.Select:
                    selectButton.isOn = true;
                    break;

                case ToolType.Signals:
                    signalButton.isOn = true;
                    break;
            }
        }

        /// <summary>
        /// Turns on the toggle for the current paint mode and leaves the others untouched.
        /// </summary>
        private void UpdatePaintModeButtonsState()
        {
            switch (currentPaintMode)
            {
                case PaintMode.Brush: 
                    brushButton.isOn = true;
                    break;

                case PaintMode.Line:
                    lineButton.isOn = true;
                    break;

                case PaintMode.Picker:
                    pickerButton.isOn = true;
                    break;

                case PaintMode.Rectangle:
                    rectangleButton.isOn = true;
                    break;
            }
        }
    }
}

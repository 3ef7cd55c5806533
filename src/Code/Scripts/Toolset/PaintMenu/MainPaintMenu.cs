/*
 * Shows the paint menus only while the Paint tool is current, and folds or unfolds them together,
 * with a separate button shown while they are folded.
 */
using UnityEngine;

namespace SOLVAZO.LevelEditor
{
    public class MainPaintMenu : BaseComponent
    {
        [SerializeField] private bool startOpen;
        [SerializeField] private CanvasGroup mainContainer;
        [SerializeField] private CanvasGroup menuContainer;
        [SerializeField] private PaintMenu[] paintMenus;
        [SerializeField] private GameObject menuButton;

        protected override void OnCreate()
        {
            // Visibility follows Toolbox.OnCurrentToolChanged; OnDestroy removes the handler
            // again.
            Toolbox.OnCurrentToolChanged += SetVisible;
        }

        private void Start()
        {
            OpenMenu(startOpen);
        }
        
        #region Event Handlers

        public void OpenMenu(bool open)
        {
            // Hides with alpha and raycast blocking rather than deactivation, so the menus stay
            // active while folded.
            menuContainer.alpha = open ? 1 : 0;
            menuContainer.blocksRaycasts = open;
            menuButton.SetActive(!open);

            foreach (var paintMenu in paintMenus)
            {
                paintMenu.SetOpen(open);
            }
        }

        public void SetVisible(Toolbox.ToolType toolType, Toolbox.ToolMode toolMode)
        {
            var visible = toolType == Toolbox.ToolType.Paint;
            mainContainer.alpha = visible ? 1 : 0;
            mainContainer.blocksRaycasts = visible;
        }

        #endregion

        public void OnDestroy()
        {
            Toolbox.OnCurrentToolChanged -= SetVisible;
        }
    }
}

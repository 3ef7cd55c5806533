// Stand-in for the Unity engine: the UI ScrollRect; nothing is moved or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        /// <summary>
        /// Empty here; Unity updates bounds and scrollbars after layout.
        /// </summary>
        public virtual void Rebuild(CanvasUpdate executing)
        {
        }
    }
}

// Stand-in for the Unity engine: the EventSystem, which holds the selection and asks the raycasters what lies under a pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private GameObject m_CurrentSelected;

        private bool m_SelectionGuard;

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                systems.Remove(value);
                if (value != null)
                {
                    systems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A reentrant call returns silently here; Unity logs an error for it before returning.
            if (m_SelectionGuard || selected == m_CurrentSelected)
            {
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (m_CurrentSelected != null)
                {
                    ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                }
                m_CurrentSelected = selected;
                if (m_CurrentSelected != null)
                {
                    ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
                }
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            BaseRaycaster.active.RemoveAll(r => r == null);
            foreach (var raycaster in BaseRaycaster.active.ToArray())
            {
                if (raycaster.IsActive())
                {
                    raycaster.Raycast(eventData, raycastResults);
                }
            }
            raycastResults.Sort(CompareResults);
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        /// <summary>
        /// This stub raycasts afresh at Input.mousePosition for any pointerId, while Unity asks the
        /// current input module about that pointer's last event.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            var mouse = Input.mousePosition;
            var eventData = new PointerEventData(this)
            {
                pointerId = pointerId,
                position = new Vector2(mouse.x, mouse.y)
            };
            var results = new List<RaycastResult>();
            RaycastAll(eventData, results);
            return results.Count > 0;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!systems.Contains(this))
            {
                systems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        private static int CompareResults(RaycastResult lhs, RaycastResult rhs)
        {
            // Unity first orders by event camera depth when both modules have cameras; this stub
            // skips that step.
            if (lhs.module != rhs.module)
            {
                if (lhs.module != null && rhs.module != null)
                {
                    if (lhs.module.sortOrderPriority != rhs.module.sortOrderPriority)
                    {
                        return rhs.module.sortOrderPriority.CompareTo(lhs.module.sortOrderPriority);
                    }
                    if (lhs.module.renderOrderPriority != rhs.module.renderOrderPriority)
                    {
                        return rhs.module.renderOrderPriority.CompareTo(lhs.module.renderOrderPriority);
                    }
                }
            }
            // Unity compares the layers' sort values from SortingLayer.GetLayerValueFromID; this
            // stub compares the raw layer ids.
            if (lhs.sortingLayer != rhs.sortingLayer)
            {
                return rhs.sortingLayer.CompareTo(lhs.sortingLayer);
            }
            if (lhs.sortingOrder != rhs.sortingOrder)
            {
                return rhs.sortingOrder.CompareTo(lhs.sortingOrder);
            }
            if (lhs.depth != rhs.depth)
            {
                return rhs.depth.CompareTo(lhs.depth);
            }
            if (lhs.distance != rhs.distance)
            {
                return lhs.distance.CompareTo(rhs.distance);
            }
            return lhs.index.CompareTo(rhs.index);
        }
    }
}

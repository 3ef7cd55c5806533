// Stand-in for the Unity engine: RectTransform, a Transform with a plain rectangle layout (anchors, pivot, size) relative to its parent's rectangle.
using System.Reflection;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);

        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set
            {
                var position = anchoredPosition;
                m_AnchorMin = value;
                anchoredPosition = position;
                SendDimensionsChanged(this);
            }
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set
            {
                var position = anchoredPosition;
                m_AnchorMax = value;
                anchoredPosition = position;
                SendDimensionsChanged(this);
            }
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set
            {
                var position = anchoredPosition;
                m_Pivot = value;
                anchoredPosition = position;
                SendDimensionsChanged(this);
            }
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set
            {
                if (m_SizeDelta == value)
                {
                    return;
                }
                m_SizeDelta = value;
                SendDimensionsChanged(this);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                var local = localPosition;
                var reference = AnchorReference();
                return new Vector2(local.x - reference.x, local.y - reference.y);
            }
            set
            {
                var reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        public Rect rect
        {
            get
            {
                var size = ParentSize() * (anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        private Rect ParentRect()
        {
            return parent is RectTransform rectParent ? rectParent.rect : Rect.zero;
        }

        private Vector2 ParentSize()
        {
            return ParentRect().size;
        }

        private Vector2 AnchorReference()
        {
            var parentRect = ParentRect();
            var anchor = anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot);
            return parentRect.min + Vector2.Scale(parentRect.size, anchor);
        }

        /// <summary>
        /// Unity raises OnRectTransformDimensionsChange from the engine itself. This stub looks the
        /// method up by reflection, calls it only on active and enabled MonoBehaviours of the
        /// object, and passes the change down only to child RectTransforms whose anchorMin and
        /// anchorMax differ.
        /// </summary>
        private static void SendDimensionsChanged(RectTransform target)
        {
            foreach (var behaviour in target.GetComponents<MonoBehaviour>())
            {
                if (behaviour == null || !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                var method = behaviour.GetType().GetMethod("OnRectTransformDimensionsChange", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
                method?.Invoke(behaviour, null);
            }
            for (int i = 0; i < target.childCount; i++)
            {
                if (target.GetChild(i) is RectTransform child && child.anchorMin != child.anchorMax)
                {
                    SendDimensionsChanged(child);
                }
            }
        }
    }
}

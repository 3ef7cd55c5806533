// Stand-in for the Unity engine: RectTransform, a Transform with a plain rectangle layout (anchors, pivot, size) relative to its parent's rectangle.
using System.Reflection;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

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

        public Vector3 anchoredPosition3D
        {
            get
            {
                var position = anchoredPosition;
                return new Vector3(position.x, position.y, localPosition.z);
            }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y);
                var local = localPosition;
                localPosition = new Vector3(local.x, local.y, value.z);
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

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentSize = ParentSize();
            var delta = sizeDelta;
            if (axis == Axis.Horizontal)
            {
                delta.x = size - parentSize.x * (anchorMax.x - anchorMin.x);
            }
            else
            {
                delta.y = size - parentSize.y * (anchorMax.y - anchorMin.y);
            }
            sizeDelta = delta;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

        public void ForceUpdateRectTransforms()
        {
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

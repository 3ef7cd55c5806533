// Stand-in for the Unity engine: RectTransformUtility, plain screen/rectangle geometry for UI elements.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null)
            {
                return new Vector2(worldPoint.x, worldPoint.y);
            }
            var screen = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(screen.x, screen.y);
        }

        private static bool WorldPointOnRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null)
            {
                return false;
            }
            var plane = rect.position;
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, plane.z);
                return true;
            }
            // Unity casts a camera ray onto the rectangle's plane, but here the point is taken at
            // the rect's z distance along world z, which agrees only when neither the rect nor the
            // camera is rotated.
            var depth = plane.z - cam.transform.position.z;
            var world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            worldPoint = new Vector3(world.x, world.y, plane.z);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!WorldPointOnRectangle(rect, screenPoint, cam, out var worldPoint))
            {
                return false;
            }
            var local = rect.InverseTransformPoint(worldPoint);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var localPoint) && rect.rect.Contains(localPoint);
        }
    }
}

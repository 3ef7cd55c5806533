/*
 * Tests whether two RectTransforms overlap by shifting each local rect by its anchoredPosition;
 * null gives false, and results line up only for shared parent and anchors.
 */
using UnityEngine;

public static class RectTransformExtensions
{
    public static bool Overlaps(this RectTransform rect, RectTransform otherRect)
    {
        if (rect != null && otherRect != null)
        {
            var r1 = rect.rect;
            var r2 = otherRect.rect;

            r1.x += rect.anchoredPosition.x;
            r1.y += rect.anchoredPosition.y;

            r2.x += otherRect.anchoredPosition.x;
            r2.y += otherRect.anchoredPosition.y;

            return r1.Overlaps(r2);
        }

        return false;
    }
}

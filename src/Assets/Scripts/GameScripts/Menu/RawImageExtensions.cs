/*
 * Resizes a raw image to fit its parent rectangle, shrunk by a padding fraction, keeping the
 * texture's aspect ratio.
 */
using UnityEngine;
using UnityEngine.UI;

public static class RawImageExtensions
{
    public static void SizeToParent(this RawImage image, float padding = 0f)
    {
        var imageTransform = image.GetComponent<RectTransform>();
        var parent = (RectTransform)imageTransform.parent;
        float scale = 1f - padding;
        float ratio = image.texture.width / (float)image.texture.height;
        float height = parent.rect.height * scale;
        float width = height * ratio;
        // Example: a 200x100 texture in a 100x100 parent with no padding first gets 200x100, then
        // is narrowed to 100x50.
        if (width > parent.rect.width * scale)
        {
            width = parent.rect.width * scale;
            height = width / ratio;
        }
        imageTransform.sizeDelta = new Vector2(width, height);
    }
}

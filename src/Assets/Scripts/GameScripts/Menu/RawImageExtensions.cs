using UnityEngine;
using UnityEngine.UI;

public static class RawImageExtensions
{
    /// <summary>
    /// Sizes the image to fit in its parent while keeping the texture's aspect ratio.
    /// </summary>
    /// <param name="image">The image.</param>
    /// <param name="padding">Part of the parent left free, from 0 (none) to 1.</param>
    public static void SizeToParent(this RawImage image, float padding = 0f)
    {
        var imageTransform = image.GetComponent<RectTransform>();
        var parent = imageTransform != null ? imageTransform.parent as RectTransform : null;
        if (parent == null || image.texture == null || image.texture.height == 0)
        {
            return;
        }

        float scale = 1f - padding;
        float ratio = image.texture.width / (float)image.texture.height;
        float height = parent.rect.height * scale;
        float width = height * ratio;
        if (width > parent.rect.width * scale)
        {
            width = parent.rect.width * scale;
            height = width / ratio;
        }
        imageTransform.sizeDelta = new Vector2(width, height);
    }
}

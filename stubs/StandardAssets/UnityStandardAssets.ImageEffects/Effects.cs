// Stand-in for Unity Standard Assets (ImageEffects): the camera effects the game switches and tunes. They keep their settings
// and pass the image through unchanged.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class Bloom : MonoBehaviour
    {
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination);
        }
    }

    [RequireComponent(typeof(Camera))]
    public class Blur : MonoBehaviour
    {
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination);
        }
    }

    [RequireComponent(typeof(Camera))]
    public class ContrastEnhance : MonoBehaviour
    {
        public float brightness = 1.0f;
        public float gammaCorrection = 1.0f;

        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination);
        }
    }

    [RequireComponent(typeof(Camera))]
    public class NoiseAndScratches : MonoBehaviour
    {
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination);
        }
    }
}

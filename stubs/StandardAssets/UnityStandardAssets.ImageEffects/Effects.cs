// Stand-in for Unity Standard Assets (ImageEffects): the camera effects the game switches and tunes. They keep their settings
// and draw nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    [RequireComponent(typeof(Camera))]
    public class Bloom : MonoBehaviour
    {
    }

    [RequireComponent(typeof(Camera))]
    public class Blur : MonoBehaviour
    {
    }

    [RequireComponent(typeof(Camera))]
    public class ContrastEnhance : MonoBehaviour
    {
        public float brightness = 1.0f;
        public float gammaCorrection = 1.0f;
    }

    [RequireComponent(typeof(Camera))]
    public class NoiseAndScratches : MonoBehaviour
    {
    }
}

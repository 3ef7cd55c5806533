/*
 * On a signal, shakes the camera from this object's position. It passes the serialized duration,
 * translation and rotation strengths, vibrato and randomness unchanged to the camera shaker.
 */
using UnityEngine;

[SerializeInEditor(
    "Camera Shake",
    true, false, false)]
public class PlayerCameraShake : BaseComponent
{
    [SerializeField]
    private float duration = 1f;

    [SerializeField]
    private float translationStrength = 2.0f;

    [SerializeField]
    private float rotationStrength = 5.0f;

    [SerializeField]
    private int vibrato = 20;

    [SerializeField]
    private float randomness = 45f;

    [SignalReceiver]
    public void Shake()
    {
        CameraShaker.Instance.Shake(transform.position, duration, translationStrength, rotationStrength, vibrato,
            randomness);
    }
}

/*
 * Sets the effect volume from the camera's zoom: the smaller the orthographic size within
 * volumeRange, the louder, unless overrideVolume pushes a fixed volume every frame.
 */
using System;
using UnityEngine;

public class ZoomSoundVolume : BaseComponent
{
    [SerializeField] private Camera camera;
    [SerializeField] Range volumeRange;
    [SerializeField] private float zoomScale;
    [SerializeField] private bool overrideVolume;
    [SerializeField, Range(1,  20)] private float volume;

    private float currentZoom = -1;

    public void Update()
    {
        if (overrideVolume)
        {
            GameSoundManager.Instance.SetEffectVolume(volume);
            return;
        }
            
        // Recomputed only when the size changes; currentZoom starts at -1, so the first frame
        // always computes. Example: range 5 to 15, size 7, scale 1 give 0.8.
        if (Math.Abs(currentZoom - camera.orthographicSize) > 0.0001f)
        {
            float zoom = volumeRange.MaxValue - volumeRange.Clamp(camera.orthographicSize);
            float totalRange = volumeRange.MaxValue - volumeRange.MinValue;
            GameSoundManager.Instance.SetEffectVolume((zoom / totalRange) * zoomScale);
        }

        currentZoom = camera.orthographicSize;
    }
}

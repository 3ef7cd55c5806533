/*
 * Shakes the main camera with two DOTween shakes, one on position and one on rotation. Their
 * strength drops with distance from the shake origin and as the camera zooms out. The rotation
 * tween resets the other cameras to identity at start and end, copies the main camera's rotation
 * onto them each step, and re-clamps the scroll bounds. Each new shake stops the previous one
 * first.
 */
using DG.Tweening;
using Rotorz.Tile;
using UnityEngine;

public class CameraShaker : ComponentSingleton<CameraShaker>
{   
    [SerializeField] private Camera mainCamera;
    [SerializeField] private Camera[] cameras;

    [SerializeField] private AnimationCurve distanceFalloff;
    [SerializeField] private float distanceScale;
    [SerializeField] private float zoomScale;
    [SerializeField] Range zoomRange;
    [SerializeField] private float translationScale = 1;
    [SerializeField] private float rotationScale = 1;

    private bool preventShaking;
    
    private Tween rotationTween;
    private Tween translationTween;

    public void Shake(Vector2 origin, float duration, float translationStrength,
        float rotationStrength, int vibrato, float randomness)
    {
        if (preventShaking || !GameSettings.Current.AllowScreenShaking) return;
        
        if (duration <= 0)
        {
           Debug.LogWarning("CameraShaker.Shake: invalid duration, shake canceled.");
           return;
        }
        
        // Scales from 0 to 1.
        float distance = Vector2.Distance(mainCamera.transform.position, origin);
        // The local zoomScale is the zoom factor, and the field of the same name divides it.
        // Example: range 5 to 15, size 10, field 1 give (15-10)/10 = 0.5.
        float zoomScale =
            (this.zoomRange.MaxValue - this.zoomRange.Clamp(mainCamera.orthographicSize)) /
            ((this.zoomRange.MaxValue - this.zoomRange.MinValue)
            * this.zoomScale);

        // Distance is divided by distanceScale, clamped to 0..1 and mapped through
        // distanceFalloff; translation uses the same strength on x and y.
        Vector3 translation = new Vector3(translationStrength, translationStrength, 0) 
                              * distanceFalloff.Evaluate(Mathf.Clamp01(distance / distanceScale))
                              * zoomScale * translationScale;
        
        Vector3 rotation = new Vector3(0, 0, rotationStrength)
                           * distanceFalloff.Evaluate(Mathf.Clamp01(distance / distanceScale) )
                           * zoomScale * rotationScale;
        
        Stop();
        
        translationTween = mainCamera.DOShakePosition(duration, translation, vibrato, randomness);
        rotationTween = mainCamera.DOShakeRotation(duration, rotation, vibrato, randomness)
            .OnStart(ResetRotations)
            .OnUpdate(UpdateRotations)
            .OnComplete(ResetRotations);
    }

    private void ResetRotations()
    {
        for (int i = 0; i < cameras.Length; i++) 
            cameras[i].transform.localRotation = Quaternion.identity;
    }

    private void UpdateRotations()
    {
        ComponentSingleton<CameraScroll>.Instance.EnforceCameraBounds();
        for (int i = 0; i < cameras.Length; i++)
            cameras[i].transform.localRotation = mainCamera.transform.localRotation;
    }

    public void Shake(Vector2 origin, ShakeParams shake)
    {
        Shake(origin, shake.Duration, shake.TranslationStrength, shake.RotationStrength, shake.Vibrato, shake.Randomness);
    }

    public void Stop()
    {
        translationTween.Kill();
        rotationTween.Kill();
        
        ResetRotations();
    }

    internal void PreventShaking(bool prevent)
    {
        preventShaking = prevent;
    }
}

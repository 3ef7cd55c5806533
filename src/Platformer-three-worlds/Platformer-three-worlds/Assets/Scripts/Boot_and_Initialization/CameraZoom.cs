/*
 * Controls the orthographic size of every camera in Cameras, clamped between Min and Max. Sizes
 * change instantly, through the stored tween in the long SetZoom, or through short Zoom tweens
 * that also slide the camera toward the mouse. Every change goes through SetZoom(float), which
 * records the previous size and raises OnZoomChanged. On CameraManager.OnInitialize, outside
 * edition mode, InitializeZoom probes sizes and lowers Max until the view fits the level bounds.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Rotorz.Tile;
using UnityEngine;

public class CameraZoom : ComponentSingleton<CameraZoom>
{
    public static Action OnZoomChanged;
    public static Action OnZoomEnd;

    public List<Camera> Cameras;

    public bool AllowZooming = true;

    [Range(0f, 1f)]
    public float ZoomFactor = 0.2f;

    public float Min = 5f;

    public float Max = 15f;

    public CameraManager.BoundsType BoundsType;
    
    private CameraManager cameraManager;
    private bool preventZoom;

    private void Start()
    {
        GameManager.OnChangePause += OnPause;

        // Edition mode widens the zoom-out limit, and InitializeZoom skips probing there.
        if (Execution.SceneMode.HasAny(Execution.Mode.Edition)) Max = 100;

        cameraManager = ComponentSingleton<CameraManager>.Instance;
        // The null check skips the call once this component has been destroyed.
        CameraManager.OnInitialize += (newLevel => { if (this != null) InitializeZoom(); });
    }

    private void InitializeZoom()
    {
        if (!Execution.SceneMode.HasAny(Execution.Mode.Edition) && BoundsType != CameraManager.BoundsType.None)
        {
            float currentZoom = Cameras[0].orthographicSize;
            Vector3 transformPosition = transform.position;
            // Tries sizes from 0.1 up in 0.01 steps (about 1490 tries for Max 15) and stops at the
            // first where the view spans both horizontal or both vertical limits. Max becomes the
            // size just below it, kept between 0.1 and the old Max.
            for (int i = 0; i < (Max - .1f) / .01f; i++)
            {
                currentSize = Cameras[0].orthographicSize = .1f + .01f * i;
                BoundByTileSystem(false);
                if (preventZoom)
                {
                    Max = Mathf.Clamp(Cameras[0].orthographicSize - .01f, 0.1f, Max);
                    currentSize = Cameras[0].orthographicSize = Max;
                    break;
                }
            }
            
            // Max ends 0.05 below the largest size found.
            Max -= .05f;
            
            if (Min > currentSize) Min = currentSize;

            // Probing moved the camera, so the original size, clamped to the new range, and the
            // original position are restored.
            currentZoom = Mathf.Clamp(currentZoom, Min, Max);
            foreach (var cam in Cameras) cam.orthographicSize = currentZoom;
            transform.position = transformPosition;
        }
    }

    public void SetZoom(float zoomTo, float duration, bool realtime,
        bool speedBased, Ease ease = Ease.OutQuad, TweenCallback onStart = null, TweenCallback onUpdate = null,
        TweenCallback onComplete = null)
    {
        // Tween steps write CurrentCameraZoom, which routes through SetZoom(float).
        zoomTo = Mathf.Clamp(zoomTo, Min, Max);

        zoomTween?.Kill();
        
        if (onUpdate == null) onUpdate = CameraScroll.Instance.EnforceCameraBounds;
        
        if (duration <= 0)
        {
            onStart?.Invoke();
            CurrentCameraZoom = zoomTo;
            onUpdate();
            onComplete?.Invoke();
            return;
        }

        zoomTween = DOTween.To(() => CurrentCameraZoom,
                x => CurrentCameraZoom = x,
                zoomTo,
                duration)
            .SetEase(ease)
            .OnStart(onStart)
            .OnUpdate(onUpdate)
            .OnComplete(onComplete)
            .SetUpdate(realtime);
    }

    public void OnPause(bool paused)
    {
        if (paused) zoomTween.Pause();
        else zoomTween.Play();
    }

    public void SetZoom(float zoom, bool initial = false)
    {
        // Read before the change; ZoomTowardPosition uses the difference.
        previousCameraZoom = CurrentCameraZoom;
        currentSize = Mathf.Clamp(zoom, Min, Max);
        foreach (var cam in Cameras) cam.orthographicSize = currentSize;
        if(OnZoomChanged != null) OnZoomChanged();
    }
    private static float currentSize;

    public float CurrentCameraZoom { get { return Cameras[0].orthographicSize; } set { SetZoom(value); } }

    private static Tweener zoomTween;

    public void Zoom(float zoomAmount)
    {
        if (GameConf.Paused || !AllowZooming || !MouseHelper.IsMouseInViewport() ||
            !MouseHelper.IsMouseUseable(Execution.SceneMode != Execution.Mode.Edition)) return;
        
        // Each call tweens over 0.15 s, ignoring time scale, by ZoomFactor of the current size; a
        // positive amount zooms in. Example: size 10, factor 0.2 gives 8 for positive and 12 for
        // negative, and SetZoom clamps each step.
        DOTween.To(() => CurrentCameraZoom,
                x => CurrentCameraZoom = x,
                CurrentCameraZoom - CurrentCameraZoom * ZoomFactor * Mathf.Sign(zoomAmount),
                .15f).SetEase(Ease.Linear).OnUpdate(ZoomTowardPosition).OnComplete(() =>
            {
                if(OnZoomEnd != null) OnZoomEnd();
            }).SetUpdate(true);
    }

    private float previousCameraZoom;

    private void ZoomTowardPosition()
    {
        // Slides the camera toward the mouse's world point by that offset times the relative size
        // change, so the point under the cursor stays near fixed. Example: mouse 4 units right,
        // size 10 to 9.8 moves about 0.08 units right.
        Vector2 dir = ((Vector2) CameraManager.Instance.MainCamera.ScreenToWorldPoint(Input.mousePosition) -
                       (Vector2) CameraScroll.Instance.transform.position) *
                      (1 / currentSize) * (previousCameraZoom - CurrentCameraZoom);
        CameraScroll.Instance.Position += (Vector3) dir;
        BoundByTileSystem(false);
    }

    /// <summary>
    /// Clamps the camera first, then sets preventZoom when the view reaches both left and right
    /// limits, or both top and bottom.
    /// </summary>
    private void BoundByTileSystem(bool force = false)
    {
        if (!force && !cameraManager.Initialized) return;
        
        if (BoundsType != CameraManager.BoundsType.None)
        {
            CameraScroll.Instance.EnforceCameraBounds(force);
            cameraManager.CalculateScreenWorldCoords();
            Bounds bounds = cameraManager.GetBounds(BoundsType);
            
            bool isBoundLeft = cameraManager.IsBoundLeft(bounds);
            bool isBoundRight = cameraManager.IsBoundRight(bounds);
            bool isBoundTop = cameraManager.IsBoundTop(bounds);
            bool isBoundBot = cameraManager.IsBoundBottom(bounds);

            preventZoom = isBoundLeft && isBoundRight || isBoundTop && isBoundBot;
        }
    }

    private void OnDestroy()
    {
        if (ApplicationClosing) return;
        zoomTween?.Kill();
        GameManager.OnChangePause -= OnPause;
    }
}

/*
 * Each frame, sets this object's width to five times the main camera's orthographic size and
 * raises it by half that width.
 */
using UnityEngine;

public class FitCameraFrame : BaseComponent
{
    void Update()
    {
        float widthModifier = 5f;

        transform.localScale = new Vector3(Camera.main.orthographicSize * widthModifier, 1f, 1f);
        transform.localPosition = new Vector3(0f, Camera.main.orthographicSize * widthModifier * 0.5f, 10f);
    }
}

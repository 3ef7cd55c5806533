/*
 * Publishes the camera's orthographic size every frame as the global shader float _CamOrthoSize.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraSizeShaderBinder : BaseComponent
{
    Camera camera;

    protected override void OnCreate()
    {
        camera = GetComponent<Camera>();
    }

    void Update()
    {
        Shader.SetGlobalFloat("_CamOrthoSize", camera.orthographicSize);
    }
}

/*
 * Blits the camera image through a VHS-style material, passing it the scratch texture, the pause
 * modifier and the unscaled time.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

[RequireComponent(typeof(Camera))]
public class VhsEffect : ImageEffectBase
{
    public Texture scratchTexture;

    public float pauseModifier;

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        material.SetFloat("_PauseModifier", pauseModifier);
        material.SetTexture("_ScratchTex", scratchTexture);
        // Unscaled time keeps the effect animating while the game's time scale is zero.
        material.SetFloat("_Timer", Time.unscaledTime);
        Graphics.Blit(source, destination, material);
    }
}

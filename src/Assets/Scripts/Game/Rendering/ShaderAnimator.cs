/*
 * An asset describing a shader look for a sprite. Play sets the shader on a SpriteAnimator and
 * binds each configured texture to its material property by name. When playAnimation is set, it
 * also drives the sprite's shader Animator with the configured controller and state. A null sprite
 * animator or a missing shader Animator only logs a warning. ShaderTexture pairs a material
 * property name with a texture.
 */
using UnityEngine;

public class ShaderAnimator : AssetElement
{
	[SerializeField]
	private Shader shader;
	[SerializeField]
	private ShaderTexture[] textures;
    [SerializeField]
    private bool playAnimation;
    [SerializeField]
    private RuntimeAnimatorController animatorController;
    [SerializeField]
    private string animationName;

    #region Play

    public void Play(SpriteAnimator spriteAnimator)
    {
        if (spriteAnimator != null)
        {
            spriteAnimator.SetShader(shader);
            // The material is fetched after SetShader so that the textures are set on the material
            // carrying the new shader.
            var material = spriteAnimator.GetMaterial();

            for (int i = 0; i < textures.Length; i++)
            {
                var tex = textures[i];
                material.SetTexture(tex.Name, tex.Texture);
            }

            if (playAnimation)
            {
                if (spriteAnimator.ShaderAnimator != null)
                {
                    spriteAnimator.ShaderAnimator.enabled = true;
                    // The controller is assigned before Play so that animationName is resolved in
                    // it.
                    spriteAnimator.ShaderAnimator.runtimeAnimatorController = animatorController;
                    spriteAnimator.ShaderAnimator.Play(animationName);
                }
                else
                {
                    Debug.LogWarning("Cannot play shader " + shader.name + ", " + spriteAnimator.name + " shader animator is null.");
                }
            }
        }
        else
        {
            Debug.LogWarning("Cannot play shader " + shader.name + " on a null sprite animator.");
        }
    }

    #endregion
}

[System.Serializable]
public class ShaderTexture
{
    public string Name;
    public Texture Texture;
}

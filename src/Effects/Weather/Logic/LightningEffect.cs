/*
 * On each spawn, sets the renderer's main texture to one picked at random from textures.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class LightningEffect : BaseComponent
{
    [SerializeField, FormerlySerializedAs("m_textures")]
    public Texture[] textures;
    [SerializeField]
    private Renderer mesh;

    void OnSpawned()
    {
        mesh.material.SetTexture("_MainTex", textures.GetRandom());
    }
}

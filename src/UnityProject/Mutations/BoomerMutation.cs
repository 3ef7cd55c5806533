/*
 * Shows and hides two radius previews for the explosion a character would cause, and clears
 * invincibility when the mutation is cancelled. The preview objects are static, so all instances
 * share one tile preview and one damage preview. ShowPreview spawns each preview only if it is
 * missing, and HidePreview returns them to the pool and clears the references. GetExplosion
 * chooses the explosion based on the character's current transformation.
 */
using UnityEngine;

public class BoomerMutation : CharacterMutation
{
    [GroupAttribute("Preview")]
    public Transform PreviewTilePrefab;
    [GroupAttribute("Preview")]
    public Transform PreviewDamagePrefab;

    [GroupAttribute("Explosion")]
    public Transform AlertExplosion;
    [GroupAttribute("Explosion")]
    public ExplosionAsset Explosion;

    private static RadiusPreview previewTile;
    private static RadiusPreview previewDamage;

    public override void CancelMutation(Character character)
    {
        base.CancelMutation(character);
        character.Components.Health.Invincible = false;
    }

    public override void ShowPreview(Character character)
    {
        if (previewTile == null)
            previewTile = ComponentSingleton<GamePoolManager>.Instance.Spawn(PreviewTilePrefab).GetComponent<RadiusPreview>();

        if (previewDamage == null)
            previewDamage = ComponentSingleton<GamePoolManager>.Instance.Spawn(PreviewDamagePrefab).GetComponent<RadiusPreview>();

        ExplosionAsset radius = GetExplosion(character);

        previewDamage.gameObject.SetActive(true);
        previewTile.gameObject.SetActive(true);

        previewDamage.Target = previewTile.Target = character.gameObject;

        Vector3 offset;
        // Both previews sit at the character's position plus the explosion's OriginOffset.
        previewTile.transform.position = offset = character.transform.position + radius.OriginOffset;
        previewDamage.transform.position = offset;

        // The previews take a diameter, so each radius is doubled; for example, TileRadius 3 gives
        // a diameter of 6.
        previewTile.Diameter = radius.TileRadius * 2;
        previewDamage.Diameter = radius.DamageRadius * 2;

        previewTile.UpdateSize();
        previewDamage.UpdateSize();
    }

    public override void HidePreview()
    {
        if (previewTile != null)
        {
            ComponentSingleton<GamePoolManager>.Instance.Despawn(previewTile.transform);
            previewTile = null;
        }

        if (previewDamage != null)
        {
            ComponentSingleton<GamePoolManager>.Instance.Despawn(previewDamage.transform);
            previewDamage = null;
        }
    }

    /// <summary>
    /// Falls back to this asset's Explosion. A character transformed to Overlord, Crawler or Tank
    /// instead uses the Explosion on its BlockerMutation, ClimberMutation or TankMutation
    /// transformation, checked in that order.
    /// </summary>
    private ExplosionAsset GetExplosion(Character character)
    {
        ExplosionAsset ret = Explosion;
        if (character.Behaviour.Mutation.IsTransformedTo(MutationType.Overlord))
        {
            ret = (character.Behaviour.Mutation.Transformation as BlockerMutation).Explosion;
        }
        else if (character.Behaviour.Mutation.IsTransformedTo(MutationType.Crawler))
        {
            ret = (character.Behaviour.Mutation.Transformation as ClimberMutation).Explosion;
        }
        else if (character.Behaviour.Mutation.IsTransformedTo(MutationType.Tank))
        {
            ret = (character.Behaviour.Mutation.Transformation as TankMutation).Explosion;
        }

        return ret;
    }
}

/*
 * Screamer mutation: controls when the scream may be used and shows a pooled radius preview sized
 * from the scream of the character's current form. The preview is spawned on first ShowPreview,
 * reused on later calls, and released by HidePreview.
 */
using UnityEngine;

public class ScreamerMutation : CharacterMutation
{
    [Group("Preview")]
    public Transform PreviewPrefab;
    [Group("Paralyse")]
    public ScreamAsset Scream;

    private RadiusPreview preview;

    public override bool CanUse(CharacterBehaviour behaviour)
    {
        // Non-climbers can always scream; climbers only when grounded or in a climbing-related
        // state.
        return !(behaviour is ClimberBehaviour) || behaviour.Mover.IsGrounded || behaviour.Mover.State == MoveableState.StartClimbing || behaviour.Mover.State == MoveableState.Climbing || behaviour.Mover.State == MoveableState.Stepping;
    }

    public override void ShowPreview(Character character)
    {
        // A Tank-transformed character gets no preview.
        if (!character.Behaviour.Mutation.IsTransformedTo(MutationType.Tank))
        {
            if (preview == null)
            {
                preview = ComponentSingleton<GamePoolManager>.Instance.Spawn(PreviewPrefab, null, default(Vector3), default(Quaternion), true, true).GetComponent<RadiusPreview>();
            }

            preview.Target = character.gameObject;

            if (character.Behaviour.Mutation.Transformation == null)
            {
                // Diameter is twice the scream radius, e.g. radius 3 gives 6; the center is
                // shifted by the scream's origin offset.
                preview.Diameter = Scream.Radius * 2;
                preview.transform.position = character.transform.position + Scream.OriginOffset;
            }
            else if (character.Behaviour.Mutation.IsTransformedTo(MutationType.Overlord))
            {
                var mutation = character.Behaviour.Mutation.Transformation as BlockerMutation;
                preview.Diameter = mutation.Scream.Radius * 2;
                preview.transform.position = character.transform.position + mutation.Scream.OriginOffset;
            }
            else if (character.Behaviour.Mutation.IsTransformedTo(MutationType.Crawler))
            {
                var mutation = character.Behaviour.Mutation.Transformation as ClimberMutation;
                preview.Diameter = mutation.Scream.Radius * 2;
                preview.transform.position = character.transform.position + mutation.Scream.OriginOffset;
            }

            // For other transformations the preview keeps its previous size and position.
            preview.UpdateSize();
        }
    }

    public override void HidePreview()
    {
        if (preview != null)
        {
            ComponentSingleton<GamePoolManager>.Instance.Despawn(preview.transform);
            preview = null;
        }
    }
}

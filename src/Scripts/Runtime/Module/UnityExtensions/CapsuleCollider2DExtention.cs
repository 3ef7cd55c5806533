/*
 * Extension helpers that give a 2D capsule's world-space centre and resize it; the height setters
 * also set the offset to half the height, keeping the capsule's bottom at the local origin.
 */
using UnityEngine;

public static class CapsuleCollider2DExtention {

    public static Vector3 GetPosition(this CapsuleCollider2D capsule) {
        // Adds the offset without applying rotation or scale.
        return capsule.transform.position + (Vector3) capsule.offset;
    }

    public static void SetWidth(this CapsuleCollider2D capsule, float width) {
        capsule.size = new Vector2(width, capsule.size.y);
    }

    public static void SetHeight(this CapsuleCollider2D capsule, float height) {
        capsule.size = new Vector2(capsule.size.x, height);
        capsule.offset = new Vector2(capsule.offset.x, height / 2f);
    }

    public static void SetSize(this CapsuleCollider2D capsule, float width, float height) {
        capsule.size = new Vector2(width, height);
        capsule.offset = new Vector2(capsule.offset.x, height / 2f);
    }
}

/*
 * Computes a 2D projectile's position from a closed-form kinematic formula and estimates its
 * velocity by finite difference; static modifiers, set from a level's gravity style, scale
 * velocity and time for every instance.
 */
using UnityEngine;

public class Projectile2DEquation {
    public float GravityScale = 0.5f;
    public Vector2 StartVelocity;
    public Vector2 StartPosition;
    public float SpeedModifier = 1f;

    private static float velocityModifier = 1f;
    private static float timeModifier = 1f;

    public static void SetGravityModifier(LevelSettings.GravityStyle gravityStyle) {
        // Styles other than Earth and Moon leave the previous modifiers in place.
        switch (gravityStyle) {
            case LevelSettings.GravityStyle.Earth:
                velocityModifier = 1f;
                timeModifier = 1f;
                break;
            case LevelSettings.GravityStyle.Moon:
                velocityModifier = 0.7f;
                timeModifier = 0.85f;
                break;
        }
    }

    /// <summary>
    /// Return the projectile position
    /// </summary>
    public Vector2 GetCoord(float time, bool modifySpeed = false) {
        // Example: on Moon with SpeedModifier 2 and modifySpeed set, time 1 becomes 1 × 2 × 0.85 =
        // 1.7.
        time = (modifySpeed ? time * SpeedModifier : time) * timeModifier;

        var velocity = StartVelocity * velocityModifier;
        var x = velocity.x * time + StartPosition.x;
        // With GravityScale 0.5 this is the usual ½·g·t² term plus v·t plus the start height.
        var y = GravityScale * Physics2D.gravity.y * time * time + velocity.y * time + StartPosition.y;

        return new Vector2(x, y);

    }

    /// <summary>
    /// Returns projectile velocity
    /// </summary>
    public Vector2 GetVelocity(float time, bool modifySpeed = false) {
        // Negative times are clamped to 0; the result is the slope over one Time.maximumDeltaTime
        // step ahead, not the exact derivative.
        time = Mathf.Max(0f, time);
        var a = GetCoord(time, modifySpeed);
        var b = GetCoord(time + Time.maximumDeltaTime, modifySpeed);
        Vector2 veloc = (b - a) / Time.maximumDeltaTime;
        return veloc;
    }
}

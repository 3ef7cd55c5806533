/*
 * Holds fall-damage thresholds and keeps a downward line detector's reach matched to the allowed
 * fall height.
 */
using UnityEngine;

public class FallDamage : BaseComponent
{
    [MinAttribute(0)]
    public float MaxFallHeight = 5;
    
    public float DeathVelocityThreshold = 5;
    public float JumpDeathVelocityThreshold = 5;

    public LineDetection FallDetector;

    public void SetFallHeight(float fallHeight)
    {
        // Without a detector, the call changes nothing, not even MaxFallHeight.
        if (FallDetector != null)
        {
            MaxFallHeight = fallHeight;
            FallDetector.Direction = Vector3.down;
            FallDetector.Distance = MaxFallHeight;
        }
    }
}

/*
 * Returns the length in seconds of the current state on animator layer 0, or 0 for a null
 * animator.
 */
using UnityEngine;

public static class AnimatorExtensions
{
    public static float GetCurrentAnimationLengh(this Animator animator)
    {
        if (animator != null)
        {
            return animator.GetCurrentAnimatorStateInfo(0).length;
        }

        return 0;
    }
}

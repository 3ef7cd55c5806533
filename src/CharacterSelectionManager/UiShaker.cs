/*
 * Shake starts a position shake and a rotation shake on the target together, both driven by the
 * same serialized parameters. With unscaledTime on, which is the default, both tweens ignore the
 * time scale and still play while the game is paused.
 */
using UnityEngine;
using DG.Tweening;

public class UiShaker : MonoBehaviour
{
    [SerializeField]
    private RectTransform shakeTarget;
    [SerializeField]
    private bool unscaledTime = true;
    [SerializeField]
    private ShakeParams parameters;

    public void Shake()
    {
        shakeTarget.DOShakePosition(duration: parameters.Duration, strength: parameters.TranslationStrength, vibrato: parameters.Vibrato, randomness: parameters.Randomness, snapping: false, fadeOut: true)
            .SetUpdate(unscaledTime);

        shakeTarget.DOShakeRotation(duration: parameters.Duration, strength: parameters.TranslationStrength, vibrato: parameters.Vibrato, randomness: parameters.Randomness)
            .SetUpdate(unscaledTime);
    }
}

/*
 * Fades the credits in from transparent over fadeDuration, ignoring time scale. They block
 * raycasts from the start.
 */
using DG.Tweening;
using UnityEngine;

public class EndCredits : ComponentSingleton<EndCredits>
{
    [SerializeField]
    private CanvasGroup group;

    [SerializeField]
    private float fadeDuration = 1.5f;

    public void Show()
    {
        gameObject.SetActive(true);
        group.alpha = 0;
        group.blocksRaycasts = true;
        group.DOFade(1, fadeDuration).SetUpdate(true);
    }
}

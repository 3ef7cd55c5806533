using DG.Tweening;
using UnityEngine;

/// <summary>
/// The screen faded in over the level before the credits scene is loaded.
/// </summary>
public class EndCredits : ComponentSingleton<EndCredits>
{
    [SerializeField]
    private CanvasGroup group;

    [SerializeField]
    private float fadeDuration = 1.5f;

    public void Show()
    {
        gameObject.SetActive(true);

        if (group != null)
        {
            group.alpha = 0;
            group.blocksRaycasts = true;
            group.DOFade(1, fadeDuration).SetUpdate(true);
        }
    }
}

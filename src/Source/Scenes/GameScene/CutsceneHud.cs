/*
 * Hides the game HUD and shows cutscene bars, with optional Show and Hide animations.
 * StartCutscene is a coroutine that waits the animation duration in unscaled time.
 */
using System.Collections;
using UnityEngine;

public class CutsceneHud : ComponentSingleton<CutsceneHud>
{
    [SerializeField]
    private GameObject bars;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private float animationDuration = 0.5f;

    public IEnumerator StartCutscene(bool animateHud)
    {
        GameHud.Instance.HideHud();

        bars.SetActive(true);

        if (animateHud)
        {
            animator.Play("Show");
            yield return new WaitForSecondsRealtime(animationDuration);
        }
    }

    public void StopCutscene(bool animateHud)
    {
        if (animateHud)
        {
            // When animated, the bars are not deactivated here; only the Hide animation is played.
            animator.Play("Hide");
        }
        else
        {
            bars.SetActive(false);
        }

        GameHud.Instance.ShowHud();
    }
}

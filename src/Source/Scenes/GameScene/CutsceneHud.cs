using System.Collections;
using UnityEngine;

/// <summary>
/// The cinematic bars shown during cutscenes, in place of the game HUD.
/// </summary>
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

        if (bars != null)
            bars.SetActive(true);

        if (animateHud && animator != null)
        {
            animator.Play("Show");
            yield return new WaitForSecondsRealtime(animationDuration);
        }
    }

    public void StopCutscene(bool animateHud)
    {
        if (animateHud && animator != null)
        {
            animator.Play("Hide");
        }
        else if (bars != null)
        {
            bars.SetActive(false);
        }

        GameHud.Instance.ShowHud();
    }
}

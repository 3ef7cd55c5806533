/*
 * On a signal, waits until the end of the frame and then highlights the configured mutation's
 * button in the HUD mutation panel.
 */
using System.Collections;
using UnityEngine;

[SerializeInEditor("Highlight UI", true, false, false)]
public sealed class MutationHighlighter : BaseComponent
{
    [SerializeInEditor]
    private MutationType mutation;

    [SignalReceiver]
    public void HighlightUi()
    {
        StartCoroutine(HighlightUiDelayed());
    }

    private IEnumerator HighlightUiDelayed()
    {
        yield return Wait.ForEndOfFrame;
        GameHud.Instance.MutationHud.HighlightButton(mutation);
    }
}

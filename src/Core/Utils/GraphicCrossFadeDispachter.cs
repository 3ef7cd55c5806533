/*
 * A Graphic that draws nothing itself and forwards the three cross-fade calls to a list of other
 * graphics. This lets a single target tint or fade several elements at once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Usado para modificar el color de varios elementos gráficos a través del metodo CrossFadeColor
/// </summary>
[ExecuteInEditMode]
public class GraphicCrossFadeDispatcher : Graphic
{
    [SerializeField]
    private Graphic[] graphics = null;

    protected override void OnEnable()
    {
        // Base OnEnable is not called and the component switches itself off, so it never renders.
        // The forwarding overrides are plain method calls and still work while it is disabled.
        enabled = false;
    }

    public override void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
    {
        // With no array assigned, the calls do nothing.
        if (graphics == null)
        {
            return;
        }

        foreach (var graphic in graphics)
        {
            graphic.CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha);
        }
    }

    public override void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
    {
        if (graphics == null)
        {
            return;
        }

        foreach (var graphic in graphics)
        {
            graphic.CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, useRGB);
        }
    }

    public override void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
    {
        if (graphics == null)
        {
            return;
        }

        foreach (var graphic in graphics)
        {
            graphic.CrossFadeAlpha(alpha, duration, ignoreTimeScale);
        }
    }
}

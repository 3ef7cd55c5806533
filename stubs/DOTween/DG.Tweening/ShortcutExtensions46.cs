// Stand-in for DOTween: shortcut tweens on UI components (rect transforms, canvas groups, graphics).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return AnchorPos(target, new Vector2(0f, endValue), duration, AxisConstraint.Y, snapping);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var t = new TweenerCore<float, float, FloatOptions>(FloatPlugin.Instance, () => target.alpha, x => target.alpha = x, endValue, duration);
            return DOTween.Register(t).SetTarget(target);
        }

        private static TweenerCore<Vector2, Vector2, VectorOptions> AnchorPos(RectTransform target, Vector2 endValue, float duration, AxisConstraint axis, bool snapping)
        {
            var t = new TweenerCore<Vector2, Vector2, VectorOptions>(Vector2Plugin.Instance, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration);
            t.plugOptions.axisConstraint = axis;
            t.plugOptions.snapping = snapping;
            return DOTween.Register(t).SetTarget(target);
        }
    }
}

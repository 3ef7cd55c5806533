// Stand-in for DOTween: shortcut tweens on UI components (rect transforms, canvas groups, graphics).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions46
    {
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return AnchorPos(target, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return AnchorPos(target, new Vector2(endValue, 0f), duration, AxisConstraint.X, snapping);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return AnchorPos(target, new Vector2(0f, endValue), duration, AxisConstraint.Y, snapping);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            var t = new TweenerCore<float, float, FloatOptions>(FloatPlugin.Instance, () => target.alpha, x => target.alpha = x, endValue, duration);
            return DOTween.Register(t).SetTarget(target);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.ColorTween(target, () => target.color, x => target.color = x, new Color(0f, 0f, 0f, endValue), duration, true);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.ColorTween(target, () => target.color, x => target.color = x, endValue, duration, false);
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

// Stand-in for DOTween: shortcut tweens on engine components (transforms, cameras, renderers).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, x => target.position = x, endValue, duration, AxisConstraint.None, snapping);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, x => target.localScale = x, endValue, duration, AxisConstraint.None, false);
        }

        /// <summary>
        /// gizmoColor is ignored here; in DOTween it sets the colour used to draw the path in the
        /// editor.
        /// </summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            var t = new TweenerCore<Vector3, Path, PathOptions>(PathPlugin.Instance, () => target.localPosition, x => target.localPosition = x, new Path(pathType, path, resolution), duration);
            t.plugOptions.mode = pathMode;
            return DOTween.Register(t).SetTarget(target);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return target.DOShakePosition(duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);
        }

        /// <summary>
        /// randomness is accepted but never used. Every shake from this stub runs without it, while
        /// in DOTween it sets how far each shake direction may turn at random.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var options = new VibrationOptions { vibrato = vibrato, fadeOut = fadeOut, snapping = snapping };
            return Vibration(target, () => target.localPosition, x => target.localPosition = x, strength, duration, options);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return target.DOShakeRotation(duration, new Vector3(0f, 0f, strength), vibrato, randomness, fadeOut);
        }

        /// <summary>
        /// As with the position shake, randomness is never used. Unlike in DOTween, the direction
        /// of the rotation shake is not randomised.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            var options = new VibrationOptions { vibrato = vibrato, fadeOut = fadeOut };
            return Vibration(target, () => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), strength, duration, options);
        }

        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return target.transform.DOShakePosition(duration, strength, vibrato, randomness, false, fadeOut).SetTarget(target);
        }

        public static Tweener DOShakeRotation(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return target.transform.DOShakeRotation(duration, strength, vibrato, randomness, fadeOut).SetTarget(target);
        }

        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vector(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, AxisConstraint axis, bool snapping)
        {
            var t = new TweenerCore<Vector3, Vector3, VectorOptions>(Vector3Plugin.Instance, getter, setter, endValue, duration);
            t.plugOptions.axisConstraint = axis;
            t.plugOptions.snapping = snapping;
            return DOTween.Register(t).SetTarget(target);
        }

        private static Tweener Vibration(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 strength, float duration, VibrationOptions options)
        {
            var t = new TweenerCore<Vector3, Vector3, VibrationOptions>(VibrationPlugin.Instance, getter, setter, strength, duration);
            t.plugOptions = options;
            t.easeType = Ease.Linear;
            return DOTween.Register(t).SetTarget(target);
        }
    }
}

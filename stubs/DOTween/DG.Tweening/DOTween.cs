// Stand-in for DOTween: the entry point that creates tweens and kills them all.
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;
        /// <summary>
        /// DOTween declares this as an AutoPlay enum that chooses whether tweeners, sequences, both
        /// or neither start on their own. Here one bool applies to every tween.
        /// </summary>
        public static bool defaultAutoPlay = true;

        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
            // DOTween keeps separate capacities for tweeners and sequences, whereas this stub adds
            // them into one list capacity.
            TweenManager.Capacity = tweenersCapacity + sequencesCapacity;
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Register(new TweenerCore<float, float, FloatOptions>(FloatPlugin.Instance, getter, setter, endValue, duration));
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Register(new TweenerCore<Color, Color, ColorOptions>(ColorPlugin.Instance, getter, setter, endValue, duration));
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            var current = startValue;
            var t = new TweenerCore<float, float, FloatOptions>(FloatPlugin.Instance, () => current, x =>
            {
                current = x;
                setter(x);
            }, endValue, duration);
            t.startValue = startValue;
            t.hasFixedStart = true;
            return Register(t);
        }

        public static int KillAll(bool complete = false)
        {
            var all = TweenManager.Snapshot();
            foreach (var t in all)
            {
                if (complete)
                    t.DoComplete();
                t.DoKill();
            }
            return all.Count;
        }

        internal static T Register<T>(T t) where T : Tween
        {
            t.isPlaying = defaultAutoPlay;
            TweenManager.Add(t);
            return t;
        }
    }

    public static class DOVirtual
    {
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return DOTween.To(x => onVirtualUpdate(x), from, to, duration);
        }
    }
}

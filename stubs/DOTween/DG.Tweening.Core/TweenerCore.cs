// Stand-in for DOTween: a tweener of one value, read through a getter and written through a setter,
// interpolated by the plugin of its value type.
using DG.Tweening.Plugins.Core;

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue;
        public T2 endValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;

        internal bool hasFixedStart;
        internal TweenPlugin<T1, T2, TPlugOptions> plugin;

        internal TweenerCore(TweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
        {
            this.plugin = plugin;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override bool Startup()
        {
            if (setter == null || TargetDestroyed)
                return false;
            if (!hasFixedStart)
                startValue = plugin.ToStartValue(this, getter());
            if (isRelative)
                endValue = plugin.ToRelative(this);
            plugin.Prepare(this);
            if (isSpeedBased)
            {
                var speed = duration;
                duration = speed > 0f ? plugin.Distance(this) / speed : 0f;
            }
            return true;
        }

        internal override void Render(float position, float easedPosition)
        {
            if (TargetDestroyed)
            {
                DoKill();
                return;
            }
            setter(plugin.Evaluate(this, position, easedPosition));
        }
    }
}

// Stand-in for DOTween: a sequence, a timeline of tweens, intervals and callbacks played as one tween.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Entry
        {
            public float At;
            public Tween Tween;
            public TweenCallback Callback;
        }

        private readonly List<Entry> entries = new List<Entry>();
        private float previousTime = -1f;
        private int previousLoop;

        internal override bool Startup()
        {
            return true;
        }

        internal override void Render(float position, float easedPosition)
        {
            var time = easedPosition * duration;
            if (currentLoop != previousLoop && loopType == LoopType.Restart)
                previousTime = -1f;
            previousLoop = currentLoop;
            foreach (var entry in entries.ToArray())
            {
                if (!active)
                    return;
                if (entry.Callback != null)
                {
                    if (previousTime < entry.At && time >= entry.At)
                        entry.Callback();
                }
                else if (time >= entry.At || entry.Tween.startupDone)
                {
                    entry.Tween.Goto(time - entry.At);
                }
            }
            previousTime = time;
        }

        internal override void DoKill()
        {
            if (!active)
                return;
            base.DoKill();
            foreach (var entry in entries)
            {
                if (entry.Tween != null)
                    entry.Tween.DoKill();
            }
        }
    }
}

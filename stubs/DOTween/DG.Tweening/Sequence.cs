// Stand-in for DOTween: a sequence, a timeline of tweens, intervals and callbacks played as one tween.
using System;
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
        private float lastAppendStart;
        private float previousTime = -1f;
        private int previousLoop;

        internal Sequence()
        {
            easeType = DG.Tweening.Ease.Linear;
        }

        internal Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.sequenceParent != null || t == this)
                return this;
            Core.TweenManager.Remove(t);
            t.sequenceParent = this;
            t.isPlaying = true;
            entries.Add(new Entry { At = atPosition, Tween = t });
            duration = Math.Max(duration, atPosition + t.EndTime);
            return this;
        }

        internal Sequence Append(Tween t)
        {
            lastAppendStart = duration;
            return Insert(duration, t);
        }

        internal Sequence Join(Tween t)
        {
            return Insert(lastAppendStart, t);
        }

        internal Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        internal Sequence PrependInterval(float interval)
        {
            foreach (var entry in entries)
                entry.At += interval;
            lastAppendStart += interval;
            duration += interval;
            return this;
        }

        internal Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback == null)
                return this;
            entries.Add(new Entry { At = atPosition, Callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        internal Sequence AppendCallback(TweenCallback callback)
        {
            return InsertCallback(duration, callback);
        }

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

// Stand-in for DOTween: controlling and querying a tween. Every call accepts a null or killed tween and then does nothing.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active)
                return;
            if (complete)
                t.DoComplete();
            t.DoKill();
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
                t.DoPlay();
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
                t.DoPause();
            return t;
        }

        public static void Complete(this Tween t)
        {
            if (t != null)
                t.DoComplete();
        }

        public static void Restart(this Tween t)
        {
            if (t != null)
                t.DoRestart();
        }

        public static void Rewind(this Tween t)
        {
            if (t != null)
                t.DoRewind();
        }

        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t != null)
                t.DoGoto(to, andPlay);
        }

        public static bool IsActive(this Tween t)
        {
            return t != null && t.active;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying;
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t.active && t.isComplete;
        }

        public static CustomYieldInstruction WaitForCompletion(this Tween t)
        {
            return new WaitForTweenCompletion(t);
        }

        private sealed class WaitForTweenCompletion : CustomYieldInstruction
        {
            private readonly Tween tween;

            public WaitForTweenCompletion(Tween tween)
            {
                this.tween = tween;
            }

            public override bool keepWaiting
            {
                get { return tween != null && tween.active && !tween.isComplete; }
            }
        }
    }
}

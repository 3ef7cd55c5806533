// Stand-in for DOTween: the tween, its timeline (delay, loops, ease) and its callbacks. Tweens advance on the engine's
// player loop (see DG.Tweening.Core.TweenManager) and set their target value as they go.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = DOTween.defaultEaseType;
        internal AnimationCurve easeCurve;
        internal bool isSpeedBased;
        internal bool isRelative;
        internal bool autoKill = DOTween.defaultAutoKill;
        internal bool isIndependentUpdate;
        internal UpdateType updateType = UpdateType.Normal;
        internal Sequence sequenceParent;

        internal TweenCallback onStart;
        internal TweenCallback onPlay;
        internal TweenCallback onPause;
        internal TweenCallback onUpdate;
        internal TweenCallback onStepComplete;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal bool active = true;
        internal bool isPlaying;
        internal bool isComplete;
        internal bool startupDone;
        internal bool playedOnce;
        internal float elapsed;
        internal int completedLoops;
        internal int currentLoop;

        internal abstract bool Startup();

        internal abstract void Render(float position, float easedPosition);

        internal int LoopCount => loops == 0 ? 1 : loops;

        internal float EndTime => delay + duration * Math.Max(1, LoopCount);

        internal bool TargetDestroyed => target is UnityEngine.Object unityObject && unityObject == null;

        internal float EasePosition(float position)
        {
            if (easeCurve != null)
                return easeCurve.Evaluate(position);
            return EaseCurves.Evaluate(easeType, position);
        }

        internal bool EnsureStartup()
        {
            if (startupDone)
                return true;
            startupDone = true;
            if (Startup())
                return true;
            DoKill();
            return false;
        }

        internal void Goto(float newElapsed)
        {
            if (!active)
                return;
            if (newElapsed < 0f)
                newElapsed = 0f;
            if (isComplete && sequenceParent != null && newElapsed >= EndTime && elapsed >= EndTime)
                return;
            elapsed = newElapsed;

            if (elapsed < delay)
            {
                if (startupDone && sequenceParent != null)
                {
                    isComplete = false;
                    completedLoops = 0;
                    currentLoop = 0;
                    Apply(0f);
                }
                return;
            }

            if (!EnsureStartup())
                return;
            if (!playedOnce)
            {
                playedOnce = true;
                onStart?.Invoke();
                if (!active)
                    return;
            }

            var time = elapsed - delay;
            var loopCount = LoopCount;
            var completes = loopCount > 0 && time >= duration * loopCount;
            int loopIndex;
            float position;
            if (completes)
            {
                loopIndex = loopCount - 1;
                position = 1f;
            }
            else if (duration <= 0f)
            {
                loopIndex = 0;
                position = 1f;
            }
            else
            {
                loopIndex = (int)(time / duration);
                position = (time - loopIndex * duration) / duration;
            }

            currentLoop = loopIndex;
            // Only Yoyo reverses odd loops. Every other loop type replays 0 to 1 each loop, so
            // DOTween's Incremental, which offsets each loop by the previous end value, behaves
            // here like Restart.
            Apply(loopType == LoopType.Yoyo && loopIndex % 2 == 1 ? 1f - position : position);
            if (!active)
                return;
            onUpdate?.Invoke();

            var nowCompleted = completes ? loopCount : loopIndex;
            if (completedLoops > nowCompleted)
                completedLoops = nowCompleted;
            while (active && completedLoops < nowCompleted)
            {
                completedLoops++;
                onStepComplete?.Invoke();
            }
            if (!active)
                return;

            if (!completes)
            {
                isComplete = false;
                return;
            }
            if (isComplete)
                return;
            isComplete = true;
            isPlaying = false;
            onComplete?.Invoke();
            if (active && autoKill && sequenceParent == null)
                DoKill();
        }

        private void Apply(float position)
        {
            Render(position, EasePosition(position));
        }

        internal void DoPlay()
        {
            if (!active || isPlaying || isComplete)
                return;
            isPlaying = true;
            onPlay?.Invoke();
        }

        internal void DoPause()
        {
            if (!active || !isPlaying)
                return;
            isPlaying = false;
            onPause?.Invoke();
        }

        internal void DoComplete()
        {
            if (!active || isComplete || loops < 0)
                return;
            if (!EnsureStartup())
                return;
            Goto(EndTime);
        }

        internal virtual void DoKill()
        {
            if (!active)
                return;
            active = false;
            isPlaying = false;
            Core.TweenManager.Remove(this);
            onKill?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
    }
}

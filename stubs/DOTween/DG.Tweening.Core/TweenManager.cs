// Stand-in for DOTween: the running tweens and the hidden component that advances them on the engine's player loop
// (Update, LateUpdate, FixedUpdate; scaled or unscaled time).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent component;

        internal static int Capacity
        {
            get { return tweens.Capacity; }
            set { tweens.Capacity = Math.Max(value, tweens.Count); }
        }

        internal static void Add(Tween t)
        {
            tweens.Add(t);
            if (component == null)
            {
                var go = new GameObject("[DOTween]");
                component = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static void Clear()
        {
            foreach (var t in tweens)
            {
                t.active = false;
                t.isPlaying = false;
            }
            tweens.Clear();
        }

        internal static List<Tween> Snapshot()
        {
            return new List<Tween>(tweens);
        }

        internal static void Update(UpdateType updateType, float deltaTime, float unscaledDeltaTime)
        {
            if (tweens.Count == 0)
                return;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.updateType != updateType)
                    continue;
                try
                {
                    // Each tween advances by the raw engine frame time. DOTween would also
                    // multiply this by the global DOTween.timeScale and by the tween's own
                    // timeScale.
                    t.Goto(t.elapsed + (t.isIndependentUpdate ? unscaledDeltaTime : deltaTime));
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.DoKill();
                }
            }
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void LateUpdate()
        {
            TweenManager.Update(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
        }

        private void FixedUpdate()
        {
            TweenManager.Update(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedDeltaTime);
        }

        private void OnDestroy()
        {
            TweenManager.Clear();
        }
    }
}

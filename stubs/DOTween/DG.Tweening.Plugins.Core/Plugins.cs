// Stand-in for DOTween: how each value type is captured, made relative, measured (speed-based tweens) and interpolated.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Core
{
    internal abstract class TweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
    {
        public abstract T2 ToStartValue(TweenerCore<T1, T2, TPlugOptions> t, T1 value);

        public abstract T2 ToRelative(TweenerCore<T1, T2, TPlugOptions> t);

        public virtual void Prepare(TweenerCore<T1, T2, TPlugOptions> t)
        {
        }

        public abstract float Distance(TweenerCore<T1, T2, TPlugOptions> t);

        public abstract T1 Evaluate(TweenerCore<T1, T2, TPlugOptions> t, float position, float easedPosition);
    }

    internal sealed class FloatPlugin : TweenPlugin<float, float, FloatOptions>
    {
        public static readonly FloatPlugin Instance = new FloatPlugin();

        public override float ToStartValue(TweenerCore<float, float, FloatOptions> t, float value) => value;

        public override float ToRelative(TweenerCore<float, float, FloatOptions> t) => t.startValue + t.endValue;

        public override float Distance(TweenerCore<float, float, FloatOptions> t) => Math.Abs(t.endValue - t.startValue);

        public override float Evaluate(TweenerCore<float, float, FloatOptions> t, float position, float easedPosition)
        {
            var value = t.startValue + (t.endValue - t.startValue) * easedPosition;
            return t.plugOptions.snapping ? (float)Math.Round(value) : value;
        }
    }

    internal sealed class ColorPlugin : TweenPlugin<Color, Color, ColorOptions>
    {
        public static readonly ColorPlugin Instance = new ColorPlugin();

        public override Color ToStartValue(TweenerCore<Color, Color, ColorOptions> t, Color value) => value;

        public override Color ToRelative(TweenerCore<Color, Color, ColorOptions> t) => t.startValue + t.endValue;

        public override float Distance(TweenerCore<Color, Color, ColorOptions> t)
        {
            var d = t.endValue - t.startValue;
            return Math.Max(Math.Max(Math.Abs(d.r), Math.Abs(d.g)), Math.Max(Math.Abs(d.b), Math.Abs(d.a)));
        }

        public override Color Evaluate(TweenerCore<Color, Color, ColorOptions> t, float position, float easedPosition)
        {
            if (!t.plugOptions.alphaOnly)
                return Color.LerpUnclamped(t.startValue, t.endValue, easedPosition);
            var current = t.getter();
            current.a = t.startValue.a + (t.endValue.a - t.startValue.a) * easedPosition;
            return current;
        }
    }

    internal sealed class Vector3Plugin : TweenPlugin<Vector3, Vector3, VectorOptions>
    {
        public static readonly Vector3Plugin Instance = new Vector3Plugin();

        public override Vector3 ToStartValue(TweenerCore<Vector3, Vector3, VectorOptions> t, Vector3 value) => value;

        public override Vector3 ToRelative(TweenerCore<Vector3, Vector3, VectorOptions> t) => t.startValue + t.endValue;

        public override float Distance(TweenerCore<Vector3, Vector3, VectorOptions> t)
        {
            switch (t.plugOptions.axisConstraint)
            {
                case AxisConstraint.X:
                    return Math.Abs(t.endValue.x - t.startValue.x);
                case AxisConstraint.Y:
                    return Math.Abs(t.endValue.y - t.startValue.y);
                case AxisConstraint.Z:
                    return Math.Abs(t.endValue.z - t.startValue.z);
                default:
                    return Vector3.Distance(t.startValue, t.endValue);
            }
        }

        public override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float position, float easedPosition)
        {
            var value = Vector3.LerpUnclamped(t.startValue, t.endValue, easedPosition);
            if (t.plugOptions.axisConstraint != AxisConstraint.None)
            {
                var current = t.getter();
                if (t.plugOptions.axisConstraint == AxisConstraint.X)
                    current.x = value.x;
                else if (t.plugOptions.axisConstraint == AxisConstraint.Y)
                    current.y = value.y;
                else if (t.plugOptions.axisConstraint == AxisConstraint.Z)
                    current.z = value.z;
                value = current;
            }
            if (t.plugOptions.snapping)
                value = new Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z));
            return value;
        }
    }

    internal sealed class Vector2Plugin : TweenPlugin<Vector2, Vector2, VectorOptions>
    {
        public static readonly Vector2Plugin Instance = new Vector2Plugin();

        public override Vector2 ToStartValue(TweenerCore<Vector2, Vector2, VectorOptions> t, Vector2 value) => value;

        public override Vector2 ToRelative(TweenerCore<Vector2, Vector2, VectorOptions> t) => t.startValue + t.endValue;

        public override float Distance(TweenerCore<Vector2, Vector2, VectorOptions> t)
        {
            switch (t.plugOptions.axisConstraint)
            {
                case AxisConstraint.X:
                    return Math.Abs(t.endValue.x - t.startValue.x);
                case AxisConstraint.Y:
                    return Math.Abs(t.endValue.y - t.startValue.y);
                default:
                    return Vector2.Distance(t.startValue, t.endValue);
            }
        }

        public override Vector2 Evaluate(TweenerCore<Vector2, Vector2, VectorOptions> t, float position, float easedPosition)
        {
            var value = Vector2.LerpUnclamped(t.startValue, t.endValue, easedPosition);
            if (t.plugOptions.axisConstraint != AxisConstraint.None)
            {
                var current = t.getter();
                if (t.plugOptions.axisConstraint == AxisConstraint.X)
                    current.x = value.x;
                else if (t.plugOptions.axisConstraint == AxisConstraint.Y)
                    current.y = value.y;
                value = current;
            }
            if (t.plugOptions.snapping)
                value = new Vector2((float)Math.Round(value.x), (float)Math.Round(value.y));
            return value;
        }
    }

    internal struct VibrationOptions
    {
        public bool isPunch;
        public int vibrato;
        public float elasticity;
        public bool fadeOut;
        public bool snapping;
        public int seed;
    }

    /// <summary>
    /// DOTween builds shakes and punches as a precomputed array of waypoints. This plugin instead
    /// computes each offset on the fly from a seed drawn per tween, so the motion it produces
    /// differs from DOTween's.
    /// </summary>
    internal sealed class VibrationPlugin : TweenPlugin<Vector3, Vector3, VibrationOptions>
    {
        public static readonly VibrationPlugin Instance = new VibrationPlugin();

        private static readonly System.Random Seeds = new System.Random();

        public override Vector3 ToStartValue(TweenerCore<Vector3, Vector3, VibrationOptions> t, Vector3 value) => value;

        public override Vector3 ToRelative(TweenerCore<Vector3, Vector3, VibrationOptions> t) => t.endValue;

        public override void Prepare(TweenerCore<Vector3, Vector3, VibrationOptions> t)
        {
            t.plugOptions.seed = Seeds.Next();
        }

        public override float Distance(TweenerCore<Vector3, Vector3, VibrationOptions> t) => t.endValue.magnitude;

        public override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VibrationOptions> t, float position, float easedPosition)
        {
            var options = t.plugOptions;
            if (position >= 1f)
                return t.startValue;
            var oscillations = Math.Max(1, options.vibrato) * Math.Max(t.duration, 0.01f);
            var decay = options.fadeOut || options.isPunch ? 1f - position : 1f;
            Vector3 offset;
            if (options.isPunch)
            {
                var wave = (float)Math.Sin(position * oscillations * Math.PI);
                var elastic = wave < 0f ? Mathf.Clamp01(options.elasticity) : 1f;
                offset = t.endValue * (wave * elastic * decay);
            }
            else
            {
                var step = position * oscillations;
                var index = (int)step;
                var from = Direction(options.seed, index);
                var to = Direction(options.seed, index + 1);
                var direction = Vector3.LerpUnclamped(from, to, step - index);
                offset = new Vector3(direction.x * t.endValue.x, direction.y * t.endValue.y, direction.z * t.endValue.z) * decay;
            }
            var value = t.startValue + offset;
            if (options.snapping)
                value = new Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z));
            return value;
        }

        private static Vector3 Direction(int seed, int index)
        {
            if (index == 0)
                return Vector3.zero;
            var random = new System.Random(unchecked(seed * 31 + index));
            return new Vector3(
                (float)(random.NextDouble() * 2 - 1),
                (float)(random.NextDouble() * 2 - 1),
                (float)(random.NextDouble() * 2 - 1));
        }
    }

    internal sealed class PathPlugin : TweenPlugin<Vector3, Path, PathOptions>
    {
        public static readonly PathPlugin Instance = new PathPlugin();

        public override Path ToStartValue(TweenerCore<Vector3, Path, PathOptions> t, Vector3 value)
        {
            t.endValue.Build(value, t.plugOptions.isClosedPath);
            return t.endValue;
        }

        public override Path ToRelative(TweenerCore<Vector3, Path, PathOptions> t) => t.endValue;

        public override float Distance(TweenerCore<Vector3, Path, PathOptions> t) => t.endValue.length;

        public override Vector3 Evaluate(TweenerCore<Vector3, Path, PathOptions> t, float position, float easedPosition)
        {
            return t.endValue.GetPoint(easedPosition);
        }
    }
}

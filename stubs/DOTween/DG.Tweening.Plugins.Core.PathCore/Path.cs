// Stand-in for DOTween: a path through waypoints (straight segments or a Catmull-Rom curve), walked at constant speed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
    public class Path
    {
        public PathType type;
        public int subdivisionsXSegment;
        public Vector3[] wps;
        public float length;

        private Vector3[] points = new Vector3[0];
        private float[] distances = new float[0];

        public Path(PathType type, Vector3[] waypoints, int subdivisionsXSegment)
        {
            this.type = type;
            this.subdivisionsXSegment = Math.Max(1, subdivisionsXSegment);
            wps = waypoints ?? new Vector3[0];
        }

        internal void Build(Vector3 start, bool closed)
        {
            var controls = new List<Vector3> { start };
            controls.AddRange(wps);
            if (closed && controls.Count > 1)
                controls.Add(start);

            var sampled = new List<Vector3> { controls[0] };
            for (var i = 0; i < controls.Count - 1; i++)
            {
                if (type == PathType.Linear)
                {
                    sampled.Add(controls[i + 1]);
                    continue;
                }
                var p0 = i > 0 ? controls[i - 1] : (closed ? controls[controls.Count - 2] : controls[i]);
                var p1 = controls[i];
                var p2 = controls[i + 1];
                var p3 = i + 2 < controls.Count ? controls[i + 2] : (closed ? controls[1] : controls[i + 1]);
                for (var s = 1; s <= subdivisionsXSegment; s++)
                    sampled.Add(CatmullRom(p0, p1, p2, p3, (float)s / subdivisionsXSegment));
            }

            points = sampled.ToArray();
            distances = new float[points.Length];
            for (var i = 1; i < points.Length; i++)
                distances[i] = distances[i - 1] + Vector3.Distance(points[i - 1], points[i]);
            length = distances[distances.Length - 1];
        }

        /// <summary>
        /// This stub returns points on straight chords between the sampled points, so a curve shows
        /// as subdivisionsXSegment chords per segment. DOTween instead maps the percentage to
        /// constant speed and then evaluates the spline itself.
        /// </summary>
        internal Vector3 GetPoint(float percentage)
        {
            if (points.Length == 0)
                return Vector3.zero;
            if (points.Length == 1 || length <= 0f)
                return points[0];
            var target = Mathf.Clamp01(percentage) * length;
            var index = Array.BinarySearch(distances, target);
            if (index >= 0)
                return points[index];
            index = ~index;
            if (index >= points.Length)
                return points[points.Length - 1];
            var segment = distances[index] - distances[index - 1];
            var t = segment > 0f ? (target - distances[index - 1]) / segment : 0f;
            return Vector3.LerpUnclamped(points[index - 1], points[index], t);
        }

        private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            var t2 = t * t;
            var t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }
    }
}

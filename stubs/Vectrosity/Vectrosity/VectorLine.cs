// Stand-in for Vectrosity: VectorLine keeps its points, colours, widths and settings; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        private static Canvas sharedCanvas;
        private static Camera camera3D;

        private readonly List<Vector3> points;
        private readonly List<Color32> colors = new List<Color32>();
        private readonly List<float> widths = new List<float>();
        private Color32 lineColor = new Color32(255, 255, 255, 255);

        public string name;
        public bool active = true;
        public Joins joins;
        public LineType lineType;
        public int layer;
        public Texture texture;
        public Material material;
        public float lineWidth;
        public bool smoothColor;
        public bool smoothWidth;
        public int drawStart;
        public int drawEnd;

        public VectorLine(string name, List<Vector3> points, float width, LineType lineType, Joins joins)
            : this(name, points, null, width, lineType, joins)
        {
        }

        public VectorLine(string name, List<Vector3> points, Texture texture, float width)
            : this(name, points, texture, width, LineType.Discrete, Joins.None)
        {
        }

        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType, Joins joins)
        {
            this.name = name;
            this.points = points ?? new List<Vector3>();
            while (this.points.Count < this.points.Capacity)
            {
                this.points.Add(Vector3.zero);
            }
            this.texture = texture;
            lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
            drawEnd = Mathf.Max(this.points.Count - 1, 0);
            ResizeSegments();
        }

        public static Canvas canvas
        {
            get
            {
                if (sharedCanvas == null)
                {
                    var go = new GameObject("VectorCanvas");
                    Object.DontDestroyOnLoad(go);
                    sharedCanvas = go.AddComponent<Canvas>();
                }
                return sharedCanvas;
            }
        }

        public List<Vector3> points3
        {
            get { return points; }
        }

        public List<Color32> lineColors
        {
            get
            {
                ResizeSegments();
                return colors;
            }
        }

        public Color32 color
        {
            get { return lineColor; }
            set
            {
                lineColor = value;
                ResizeSegments();
                for (int i = 0; i < colors.Count; i++)
                {
                    colors[i] = value;
                }
            }
        }

        public static VectorLine SetLine(Color color, params Vector3[] points)
        {
            var line = new VectorLine("Line", new List<Vector3>(points), 1f, LineType.Continuous, Joins.None);
            line.color = color;
            return line;
        }

        public static VectorLine SetLine3D(Color color, params Vector3[] points)
        {
            VectorLine line = SetLine(color, points);
            line.Draw3D();
            return line;
        }

        public static void SetCamera3D(Camera camera)
        {
            camera3D = camera;
        }

        /// <summary>
        /// Only marks the line inactive and nulls the caller's reference; Vectrosity itself also
        /// destroys the GameObject behind the line.
        /// </summary>
        public static void Destroy(ref VectorLine line)
        {
            if (line != null)
            {
                line.active = false;
            }
            line = null;
        }

        /// <summary>
        /// Only deactivates each line and then empties the list; no GameObject is destroyed here,
        /// unlike Vectrosity, which destroys each line's object.
        /// </summary>
        public static void Destroy(List<VectorLine> lines)
        {
            if (lines == null)
            {
                return;
            }
            foreach (VectorLine line in lines)
            {
                if (line != null)
                {
                    line.active = false;
                }
            }
            lines.Clear();
        }

        public void Draw3D()
        {
            ResizeSegments();
        }

        public void SetWidth(float width)
        {
            lineWidth = width;
            ResizeSegments();
            for (int i = 0; i < widths.Count; i++)
            {
                widths[i] = width;
            }
        }

        public void SetWidth(float width, int index)
        {
            ResizeSegments();
            if (index >= 0 && index < widths.Count)
            {
                widths[index] = width;
            }
        }

        public void SetColor(Color32 segmentColor, int index)
        {
            ResizeSegments();
            if (index >= 0 && index < colors.Count)
            {
                colors[index] = segmentColor;
            }
        }

        public void MakeCurve(Vector3 anchor1, Vector3 control1, Vector3 anchor2, Vector3 control2, int segments)
        {
            points.Clear();
            segments = Mathf.Max(segments, 1);
            for (int i = 0; i <= segments; i++)
            {
                float t = (float)i / segments;
                float u = 1f - t;
                points.Add(anchor1 * (u * u * u) + control1 * (3f * u * u * t) + control2 * (3f * u * t * t) + anchor2 * (t * t * t));
            }
            drawStart = 0;
            drawEnd = points.Count - 1;
            ResizeSegments();
        }

        private void ResizeSegments()
        {
            int count = lineType == LineType.Discrete ? points.Count / 2 : Mathf.Max(points.Count - 1, 0);
            while (colors.Count < count)
            {
                colors.Add(lineColor);
            }
            while (widths.Count < count)
            {
                widths.Add(lineWidth);
            }
            if (colors.Count > count)
            {
                colors.RemoveRange(count, colors.Count - count);
            }
            if (widths.Count > count)
            {
                widths.RemoveRange(count, widths.Count - count);
            }
        }
    }
}

// Stand-in for the Unity engine: GL, low-level immediate drawing (keeps its matrix stack and colour, draws nothing).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GL
    {
        public const int LINES = 1;

        private static readonly Stack<Matrix4x4> s_Stack = new Stack<Matrix4x4>();

        public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;

        public static void PushMatrix() => s_Stack.Push(modelview);

        public static void PopMatrix()
        {
            if (s_Stack.Count > 0)
            {
                modelview = s_Stack.Pop();
            }
        }

        internal static int CurrentMode { get; private set; } = -1;
        internal static Color CurrentColor { get; private set; } = UnityEngine.Color.white;

        public static void Begin(int mode) => CurrentMode = mode;
        public static void End() => CurrentMode = -1;
        public static void Color(Color c) => CurrentColor = c;

        /// <summary>
        /// The body is empty, so nothing is recorded, whereas Unity submits this vertex to the
        /// primitive opened by GL.Begin.
        /// </summary>
        public static void Vertex3(float x, float y, float z)
        {
        }
    }
}

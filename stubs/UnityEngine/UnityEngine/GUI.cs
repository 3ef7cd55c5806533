// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, GUIUtility, GUILayoutUtility and their
// helpers). It keeps its state and draws nothing: no control is ever pressed, and fields return what they are given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FocusType
    {
        Keyboard = 1,
        Passive = 2
    }

    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; } = "";
    }

    public class GUIStyle
    {
        public GUIStyle(string styleName)
        {
            name = styleName;
        }

        public string name { get; set; } = "";

        public static implicit operator GUIStyle(string str) => new GUIStyle(str);
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(string type, float value)
        {
            Type = type;
            Value = value;
        }

        internal string Type { get; }
        internal float Value { get; }
    }

    public sealed class GUISkin : ScriptableObject
    {
    }

    public class TextEditor
    {
        public int cursorIndex { get; set; }
        public int selectIndex { get; set; }
    }

    public class GUI
    {
        public delegate void WindowFunction(int id);

        private static string s_NextControlName;
        private static string s_FocusedControl = "";

        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static GUISkin skin { get; set; }

        internal static string TakeControlName()
        {
            string controlName = s_NextControlName;
            s_NextControlName = null;
            return controlName;
        }

        public static void SetNextControlName(string name) => s_NextControlName = name;
        public static string GetNameOfFocusedControl() => s_FocusedControl;
        public static void FocusControl(string name) => s_FocusedControl = name ?? "";

        public static void Label(Rect position, GUIContent content) => TakeControlName();
        public static void Box(Rect position, string text) => TakeControlName();
        public static void DrawTexture(Rect position, Texture image) => TakeControlName();

        public static bool Button(Rect position, string text)
        {
            TakeControlName();
            return false;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;

        public static void EndScrollView()
        {
        }

        /// <summary>
        /// func is never invoked, so the window's contents never run and the rect comes back
        /// unchanged; Unity calls the window function during the GUI pass and returns the possibly
        /// dragged rect.
        /// </summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) => clientRect;
    }

    public class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption("Width", width);
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption("MinWidth", minWidth);
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption("MaxWidth", maxWidth);

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options) => GUI.TakeControlName();

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            return false;
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            return text;
        }

        public static string TextArea(string text, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            return text;
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            return value;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            return Mathf.Clamp(value, Mathf.Min(leftValue, rightValue), Mathf.Max(leftValue, rightValue));
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            GUI.TakeControlName();
            return selected;
        }
    }

    public class GUILayoutUtility
    {
        private static Rect s_LastRect;

        public static Rect GetLastRect() => s_LastRect;

        /// <summary>
        /// Every result here is a zero-sized rect at the origin, ignoring content, style and
        /// options, whereas Unity sizes the rect through its layout pass.
        /// </summary>
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            s_LastRect = new Rect(0f, 0f, 0f, 0f);
            return s_LastRect;
        }
    }

    public class GUIUtility
    {
        private static readonly Dictionary<int, object> s_StateObjects = new Dictionary<int, object>();
        private static int s_NextControlID = 1;

        public static int keyboardControl { get; set; }

        /// <summary>
        /// The focus type is ignored and the counter never resets, so a repeated call gets a new ID
        /// each pass, and GetStateObject then builds fresh state; Unity gives the same call the
        /// same ID every event while call order is unchanged.
        /// </summary>
        public static int GetControlID(FocusType focus) => s_NextControlID++;

        public static object GetStateObject(Type t, int controlID)
        {
            object state;
            if (!s_StateObjects.TryGetValue(controlID, out state) || state == null || state.GetType() != t)
            {
                state = Activator.CreateInstance(t);
                s_StateObjects[controlID] = state;
            }
            return state;
        }

        public static Vector2 GUIToScreenPoint(Vector2 guiPoint) => GUI.matrix.MultiplyPoint3x4(guiPoint);

        public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
        {
            Vector3 pivot = GUIToScreenPoint(pivotPoint);
            GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
        }

        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
        {
            Vector3 pivot = GUIToScreenPoint(pivotPoint);
            GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.identity, new Vector3(scale.x, scale.y, 1f)) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
        }
    }
}

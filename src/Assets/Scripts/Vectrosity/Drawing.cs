using UnityEngine;

// This class is used to draw lines statically.
public class Drawing
{
	#region Static members

	static Texture2D aaLineTex;
	static Texture2D lineTex;

	#endregion

	#region Staitc properties

	static Texture2D AdLineTex
	{
		get
		{
			if (!aaLineTex)
			{
				// Three texels run transparent, white, transparent. With the width tripled for
				// antialiasing, the opaque middle third keeps the requested width and the edges
				// fade.
				aaLineTex = new Texture2D(1, 3, TextureFormat.ARGB32, true);
				aaLineTex.SetPixel(0, 0, new Color(1, 1, 1, 0));
				aaLineTex.SetPixel(0, 1, Color.white);
				aaLineTex.SetPixel(0, 2, new Color(1, 1, 1, 0));
				aaLineTex.Apply();
			}
			return aaLineTex;
		}
	}

	static Texture2D LineTex
	{
		get
		{
			if (!lineTex)
			{
				lineTex = new Texture2D(1, 1, TextureFormat.ARGB32, true);
				lineTex.SetPixel(0, 1, Color.white);
				lineTex.Apply();
			}
			return lineTex;
		}
	}

	/// <summary>
	/// An alternative to the porevious DdrawLineDX9 that uses irrespective renderer features.
	/// </summary>
	/// <param name="pointA"></param>
	/// <param name="pointB"></param>
	/// <param name="color"></param>
	/// <param name="width"></param>
	/// <param name="antiAlias"></param>
	static void DrawLineGeneric(Vector2 pointA, Vector2 pointB, Color color, float width, bool antiAlias)
	{
		// GUI color and matrix are restored even when the segment is too short to draw.
		Color savedColor = GUI.color;
		Matrix4x4 savedMatrix = GUI.matrix;

		float _width = width;
		if (antiAlias)
			width *= 3;

		// Vector3.Angle is unsigned (0..180), so the sign comes from whether the line goes up or
		// down.
		var angle = Vector3.Angle(pointB - pointA, Vector2.right) * (pointA.y <= pointB.y ? 1 : -1);
		var m = (pointB - pointA).magnitude;
	
		// Segments of 0.01 or shorter draw nothing.
		if (m > 0.01f)
		{
			Vector3 placeholderPos = new Vector3(pointA.x, pointA.y, 0);
			Vector3 placeholderScale = new Vector3((pointB.x - pointA.x) * 0.5f, (pointB.y - pointA.y) * 0.5f, 0.0f);

			Vector3 edgeOffset = Vector3.zero;

			// Shifts along the line's normal by half the drawn width (1.5 times the original width
			// when tripled) to centre the line on the path.
			if (antiAlias)
				edgeOffset = new Vector3(-(_width * 1.5f) * Mathf.Sin(angle * Mathf.Deg2Rad), (_width * 1.5f) * Mathf.Cos(angle * Mathf.Deg2Rad));		
			else edgeOffset = new Vector3(-(_width * 0.5f) * Mathf.Sin(angle * Mathf.Deg2Rad), (_width * 0.5f) * Mathf.Cos(angle * Mathf.Deg2Rad));


			GUI.color = color;

			// Translate, scale, translate back, so the scale pivots on pointA rather than the GUI
			// origin.
			GUI.matrix = TranslationMatrix(placeholderPos) * GUI.matrix;
			GUIUtility.ScaleAroundPivot(new Vector2(m, width), new Vector2(-0.5f, 0));
			GUI.matrix = TranslationMatrix(-placeholderPos) * GUI.matrix;

			GUIUtility.RotateAroundPivot(angle, Vector2.zero);

			GUI.matrix = TranslationMatrix(placeholderPos - edgeOffset - placeholderScale) * GUI.matrix;


			GUI.DrawTexture(new Rect(0, 0, 1, 1), antiAlias ? AdLineTex : LineTex);
		}
		GUI.matrix = savedMatrix;
		GUI.color = savedColor;
	}

	/// <summary>
	/// Draw a line on the GUI.
	/// </summary>
	/// <param name="pointA">A point.</param>
	/// <param name="pointB">Another point.</param>
	/// <param name="color">Color.</param>
	/// <param name="width">Width.</param>
	/// <param name="antiAlias">If set to <c>true</c> anti alias.</param>
	static void DrawLineDx9(Vector2 pointA, Vector2 pointB, Color color, float width, bool antiAlias)
	{
		Color savedColor = GUI.color;
		Matrix4x4 savedMatrix = GUI.matrix;

		if (antiAlias)
			width *= 3;

		var angle = Vector3.Angle(pointB - pointA, Vector2.right) * (pointA.y <= pointB.y ? 1 : -1);
		var m = (pointB - pointA).magnitude;
	
		if (m > 0.01f)
		{
			Vector3 placeholderPos = new Vector3(pointA.x, pointA.y, 0);

			GUI.color = color;

			GUI.matrix = TranslationMatrix(placeholderPos) * GUI.matrix;
			GUIUtility.ScaleAroundPivot(new Vector3(m, width), new Vector2(-0.5f, 0));
			GUI.matrix = TranslationMatrix(-placeholderPos) * GUI.matrix;

			GUIUtility.RotateAroundPivot(angle, new Vector2(0, 0));

			// Difference between DX9 and other renderers.
			GUI.matrix = TranslationMatrix(placeholderPos + new Vector3((width / 2), -m / 2) * Mathf.Sin(angle * Mathf.Deg2Rad)) * GUI.matrix;
			GUI.DrawTexture(new Rect(0, 0, 1, 1), !antiAlias ? LineTex : AdLineTex);
		}
		GUI.matrix = savedMatrix;
		GUI.color = savedColor;
	}

	#endregion
	#region Public methods

	/// <summary>
	/// Draw a line on the GUI.
	/// </summary>
	/// <param name="pointA">A point.</param>
	/// <param name="pointB">Another point.</param>
	/// <param name="color">Color.</param>
	/// <param name="width">Width.</param>
	/// <param name="antiAlias">If set to <c>true</c> anti alias.</param>
	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, float width = 1f, bool antiAlias = true)
	{
		// Always takes the generic path.
		DrawLineGeneric(pointA, pointB, color, width, antiAlias);
	}

	/// <summary>
	/// Draws a bezier line.
	/// </summary>
	/// <param name="start">Start point.</param>
	/// <param name="startTangent">Start tangent.</param>
	/// <param name="end">End point.</param>
	/// <param name="endTangent">End tangent.</param>
	/// <param name="color">Color.</param>
	/// <param name="width">Width.</param>
	/// <param name="antiAlias">If set to <c>true</c> anti alias.</param>
	public static void DrawBezierLine(Vector2 start, Vector2 startTangent, Vector2 end, Vector2 endTangent, Color color, float width, bool antiAlias, int segments)
	{
		// Draws nothing when segments is 0 or less. With 4 segments, t = 0, 0.25, 0.5, 0.75, 1.
		Vector2 lastV = CubeBezier(start, startTangent, end, endTangent, 0);

		for (int i = 1; i <= segments; ++i)
		{
			Vector2 v = CubeBezier(start, startTangent, end, endTangent, i / (float)segments);
			DrawLine(lastV, v, color, width, antiAlias);
			lastV = v;
		}
	}

	#endregion
	#region Private methods

	//Returns a point on a bezier curve
	static Vector2 CubeBezier(Vector2 s, Vector2 st, Vector2 e, Vector2 et, float t)
	{
		float rt = 1 - t;
		// Cubic Bernstein form with st as the control point near s and et near e, e.g. t = 0.5
		// gives (s + 3st + 3et + e) / 8.
		return rt * rt * rt * s + 3 * rt * rt * t * st + 3 * rt * t * t * et + t * t * t * e;
	}

	/// <summary>
	/// Defines a matrix for relocation given a vector.
	/// </summary>
	/// <param name="v">Place to relocate.</param>
	/// <returns>Translated matrix.</returns>
	static Matrix4x4 TranslationMatrix(Vector3 v)
	{
		return Matrix4x4.TRS(v, Quaternion.identity, Vector3.one);
	}

	#endregion
}

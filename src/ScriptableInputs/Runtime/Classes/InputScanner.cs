using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Inputs
{
	/// <summary>
	/// Looks, frame by frame, for the key, mouse button or axis the player presses to bind it to an action.
	/// </summary>
	public class InputScanner
	{
		/// <summary>
		/// The input found by a scan, for the input slot <see cref="Index"/> of an action.
		/// </summary>
		public class Result
		{
			public enum InputType
			{
				None,
				Keyboard,
				Mouse,
				Axis
			}

			public int Index = -1;
			public InputType Type;
			public HashSet<KeyCode> Modifiers = new HashSet<KeyCode>();
			public KeyCode KeyboardKey;
			public int MouseButton;
			public string AxisName;
			public float AxisValue;
		}

		private static readonly KeyCode[] ModifierKeys = { KeyCode.LeftAlt, KeyCode.RightAlt, KeyCode.LeftControl, KeyCode.RightControl, KeyCode.LeftShift, KeyCode.RightShift };
		private const int MouseButtonCount = 3;
		private const float AxisThreshold = 0.5f;

		private readonly int index;
		private readonly string[] axisNames;

		public InputScanner(int index, params string[] axisNames)
		{
			this.index = index;
			this.axisNames = axisNames ?? new string[0];
		}

		/// <summary>
		/// Scans this frame's input. Returns null while nothing but modifiers is pressed.
		/// </summary>
		public Result Scan()
		{
			var result = new Result { Index = index };
			foreach (KeyCode modifier in ModifierKeys)
			{
				if (Input.GetKey(modifier))
				{
					result.Modifiers.Add(modifier);
				}
			}

			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
			{
				if (key == KeyCode.None || Array.IndexOf(ModifierKeys, key) >= 0 || key.ToString().StartsWith("Mouse", StringComparison.Ordinal))
				{
					continue;
				}
				if (Input.GetKeyDown(key))
				{
					result.Type = Result.InputType.Keyboard;
					result.KeyboardKey = key;
					return result;
				}
			}

			for (int button = 0; button < MouseButtonCount; button++)
			{
				if (Input.GetMouseButtonDown(button))
				{
					result.Type = Result.InputType.Mouse;
					result.MouseButton = button;
					return result;
				}
			}

			foreach (string axisName in axisNames)
			{
				float value = Input.GetAxisRaw(axisName);
				if (Mathf.Abs(value) >= AxisThreshold)
				{
					result.Type = Result.InputType.Axis;
					result.AxisName = axisName;
					result.AxisValue = value;
					return result;
				}
			}
			return null;
		}
	}
}

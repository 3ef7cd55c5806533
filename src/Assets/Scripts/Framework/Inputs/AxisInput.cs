/*
 * Binds an action to a named Unity input axis and treats it as active when the axis points the
 * configured way while exactly the required modifiers are held. Value is read from the axis on
 * every access, raw or smoothed depending on the serialized flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Framework.Inputs
{
	public sealed class AxisInput : BaseInput
    {
		public enum InputMode
		{
			Positive,
			Negative,
			Both
		}
		[SerializeField, JsonProperty]
		private InputMode mode = InputMode.Positive;
		[JsonIgnore]
		public InputMode Mode
		{
			get
			{
				return mode;
			}
			private set
			{
				mode = value;
			}
		}

		[SerializeField, JsonProperty]
		private string axisName;
		[SerializeField, JsonProperty]
		private bool raw;

		public void Setup(HashSet<KeyCode> modifiers, string axis, InputMode inputMode)
		{
			SetModifier(modifiers.ToArray());
			axisName = axis;
			Mode = inputMode;
		}

        public override float Value
        {
            get { return raw ? Input.GetAxisRaw(axisName) : Input.GetAxis(axisName); }
        }

		public override bool IsActive()
		{
			bool active = false;
			switch (mode)
			{
				case InputMode.Positive:
					active = CheckModifiers() && Value > 0;
					break;
				case InputMode.Negative:
					active = CheckModifiers() && Value < 0;
					break;
				case InputMode.Both:
					// The small threshold keeps tiny leftover values of a smoothed axis from
					// counting; for example -0.00005 stays inactive.
					active = CheckModifiers() && Math.Abs(Value) > 0.0001f;
					break;
			}
			return active;
		}

		public override string ToString()
		{
			var baseString = base.ToString();
			StringBuilder.Length = 0;
			string inputDir = null;
			switch (Mode)
			{
				case InputMode.Positive:
					inputDir = " Up";
					break;
				case InputMode.Negative:
					inputDir = " Down";
					break;
				case InputMode.Both:
					inputDir = "";
					break;
			}
			// With LeftControl as modifier, axis "Horizontal" and Positive mode, the text is
			// "LeftControl+Horizontal Up".
			StringBuilder.Append(baseString).Append(axisName).Append(inputDir);
			return StringBuilder.ToString();
		}

	}
}

/*
 * A button binding on a mouse button index, passed straight to Unity's mouse button queries; each
 * check also needs exactly the configured modifiers held.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Framework.Inputs
{
	public sealed class MouseInput : ButtonInput
	{
		[SerializeField, JsonProperty]
		private int button;

		public void Setup(HashSet<KeyCode> modifiers, int mouseButton, InputMode inputMode, float value)
		{
			SetModifier(modifiers.ToArray());
			button = mouseButton;
			Mode = inputMode;
			SetDefaultValue(value);
		}

		public override bool IsDown()
		{
			return CheckModifiers() && Input.GetMouseButtonDown(button);
		}

		public override bool IsHeldDown()
		{
			return CheckModifiers() && Input.GetMouseButton(button);
		}

		public override bool IsUp()
		{
			return CheckModifiers() && Input.GetMouseButtonUp(button);
		}

		public override bool IsUpIgnoreModifier()
		{
			// When IgnoreUpModifier is set, the release counts whatever modifiers are held at that
			// moment.
			return (IgnoreUpModifier || CheckModifiers()) && Input.GetMouseButtonUp(button);
		}

		public override string ToString()
		{
			var baseString = base.ToString();
			StringBuilder.Length = 0;
			// Button 1 with LeftShift prints as "LeftShift+Mouse 1".
			StringBuilder.Append(baseString).Append("Mouse ").Append(button);
			return StringBuilder.ToString();
		}
	}
}

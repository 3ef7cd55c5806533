/*
 * A button binding on one keyboard key: down, held and up each require the key state plus exactly
 * the configured modifiers.
 */
using JetBrains.Annotations;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Framework.Inputs
{
	public sealed class KeyboardInput : ButtonInput
	{
		[SerializeField, JsonProperty]
		private KeyCode key;

		public void Setup(IEnumerable<KeyCode> modifiers, KeyCode newKey, InputMode inputMode, float value)
		{
			SetModifier(modifiers.ToArray());
			SetDefaultValue(value);
			key = newKey;
			Mode = inputMode;
		}

		public override bool IsDown()
		{
			return CheckModifiers() && Input.GetKeyDown(key);
		}

		public override bool IsHeldDown()
		{
			return CheckModifiers() && Input.GetKey(key);
		}

		public override bool IsUp()
		{
			return CheckModifiers() && Input.GetKeyUp(key);
		}

		public override bool IsUpIgnoreModifier()
		{
			// With IgnoreUpModifier set, Ctrl+S still reports its release when Ctrl was let go
			// before S.
			return (IgnoreUpModifier || CheckModifiers()) && Input.GetKeyUp(key);
		}

		public override string ToString()
		{
			var baseString = base.ToString();
			StringBuilder.Length = 0;
			// A Ctrl+S binding prints as "LeftControl+S".
			StringBuilder.Append(baseString).Append(key);
			return StringBuilder.ToString();
		}
	}
}

/*
 * Base type for stored input bindings, kept as ScriptableObject instances hidden from the
 * hierarchy. It holds the modifier keys a binding needs and checks them against the set
 * InputManager gathers each frame; subclasses override IsActive and Value.
 */
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Framework.Inputs
{
    public class BaseInput : ScriptableObject
	{
		public void OnEnable()
		{
			hideFlags = HideFlags.HideInHierarchy;
		}
		[System.Flags]
		public enum ModifierKey
		{
			LeftAlt = 1 << 0,
			RightAlt = 1 << 1,
			LeftControl = 1 << 2,
			RightControl = 1 << 3,
			LeftShift = 1 << 4,
			RightShift = 1 << 5,
		}
		[SerializeField, JsonProperty]
		private KeyCode[] modifiers;
		[JsonIgnore]
		public virtual float Value { get; protected set; }

		public void SetModifier(KeyCode[] mods)
		{
			modifiers = mods;
		}

		protected bool CheckModifiers()
		{
			int pressedModifierCount = InputManager.Instance.PressedModifierCount;
			bool condition = false;
			// Requires an exact match: with modifiers {LeftShift} and Shift plus Control pressed,
			// the counts 1 and 2 differ and the check fails.
			if (pressedModifierCount == 0 && modifiers.Length == 0)
			{
				condition = true;
			}
			else if (modifiers.Length != pressedModifierCount)
			{
				condition = false;
			}
			else
			{
				condition = true;
				for (int i = 0; i < modifiers.Length; ++i)
				{
					var modifier = modifiers[i];
					if (!InputManager.Instance.IsModifierPressed(modifier))
					{
						condition = false;
						break;
					}
				}
			}
			return condition;
		}

		/// <summary>
		/// Shared by every input; subclass ToString methods take the base string before clearing
		/// it.
		/// </summary>
		protected static System.Text.StringBuilder StringBuilder = new System.Text.StringBuilder();

		public virtual bool IsActive()
		{
			return false;
		}

		public override string ToString()
		{
			StringBuilder.Length = 0;
			foreach (var modifier in modifiers)
			{
				StringBuilder.Append(modifier).Append('+');
			}
			return StringBuilder.ToString();
		}
	}
}

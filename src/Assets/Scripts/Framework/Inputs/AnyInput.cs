/*
 * Responds to any key with no modifier check; IsUp reports true once after all keys are released,
 * and only if IsActive saw a press first.
 */
using UnityEngine;

namespace Framework.Inputs
{
	public sealed class AnyInput : ButtonInput
	{

		private bool wasDown;

		public override bool IsDown()
		{
			return Input.anyKeyDown;
		}

		public override bool IsHeldDown()
		{
			return Input.anyKey;
		}

		public override bool IsUp()
		{
			var up = wasDown && !Input.anyKey;
			if (up) wasDown = false;
			return up;
		}

		public override bool IsActive()
		{
			var active = base.IsActive();
			if (Input.anyKeyDown) wasDown = true;
			return active;
		}
	}
}

/*
 * Writes the current version string into a tk2d text mesh, using one on the same object when none
 * is assigned.
 */
using UnityEngine;

public class MenuVersion : BaseComponent
{
	#region Fields

	public tk2dTextMesh Text;

	#endregion

	#region Methods

	protected override void OnAwake()
	{
		base.OnAwake();

		if (Text == null)
		{
			Text = GetComponent<tk2dTextMesh>();
		}

		if (Text != null)
		{
			Text.text = VersionManager.GetCurrentVersion();
		}
	}

	#endregion
}

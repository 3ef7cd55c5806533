/*
 * Both public methods have empty bodies, so calling them changes nothing.
 */
using UnityEngine;

public class RetryGui : BaseComponent
{
	public void ReloadScene()
	{
	}

	public void ReturnToEditor()
	{
	}
}

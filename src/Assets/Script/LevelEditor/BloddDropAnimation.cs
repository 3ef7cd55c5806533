/*
 * Moves the object up by speed units every frame, not scaled by frame time, and destroys it after
 * about 20 seconds.
 */
using UnityEngine;

public class BloddDropAnimation : BaseComponent
{
	public float speed;

	private float currentTime;

	private void Start()
	{
	}

	private void Update()
	{
		base.transform.position += new Vector3(0f, speed);
		if (currentTime < 20f)
		{
			currentTime += Time.deltaTime;
		}
		else
		{
			Object.Destroy(base.gameObject);
		}
	}
}

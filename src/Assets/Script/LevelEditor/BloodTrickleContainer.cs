/*
 * Start and Update are empty, so this component adds no behaviour.
 */
using UnityEngine;

public class BloodTrickleContainer : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}

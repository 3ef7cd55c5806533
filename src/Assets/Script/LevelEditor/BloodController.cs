/*
 * Lengthens a RectTransform each frame by a random amount from speed until its height reaches 500;
 * without a RectTransform it does nothing.
 */
using UnityEngine;

public class BloodTrickle : BaseComponent
{
	[SerializeField]
	private Range speed;

	private RectTransform _trickleTransform;

	private void Start()
	{
		_trickleTransform = GetComponent<RectTransform>();
	}

	private void Update()
	{
		if (_trickleTransform != null && _trickleTransform.sizeDelta.y < 500f)
		{
			_trickleTransform.sizeDelta += new Vector2(0f, speed.GetRandom());
		}
	}
}

/*
 * Drives an intro Animator through triggers. The animator stays off from OnCreate until Start.
 * PopEyeOut queues Charge after rageStartDelay seconds through Invoke.
 */
using UnityEngine;

public class ChemistIntroAnimationController : BaseComponent
{
	protected override void OnCreate()
	{
		this.animator.enabled = false;
	}

	private void Start()
	{
		this.animator.enabled = true;
	}

	public void HitEye()
	{
		this.animator.SetTrigger("HitEye");
	}

	public void PopEyeOut()
	{
		this.animator.SetTrigger("PopEyeOut");
		base.Invoke("Charge", this.rageStartDelay);
	}

	public void Charge()
	{
		this.animator.SetTrigger("Charge");
	}

	/// <summary>
	/// index must be a valid position in eyeDebrisParents.
	/// </summary>
	public void DisplayEyeDebrisEffect(int index)
	{
		Transform transform = ComponentSingleton<EffectManager>.Instance.PlayEffect(this.eyeDebrisEffect, this.eyeDebrisParents[index], default(Vector3), default(Quaternion), false, 0, 0);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
	}

	public Animator animator;

	[SerializeField]
	private float rageStartDelay;

	[SerializeField]
	private Transform[] eyeDebrisParents;

	[SerializeField]
	private VisualEffect eyeDebrisEffect;
}

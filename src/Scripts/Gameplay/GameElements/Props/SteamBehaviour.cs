/*
 * Starts or stops a steam particle system; nothing else about the prop changes.
 */
using DG.Tweening;
using PathologicalGames;
using UnityEngine;

[SerializeInEditor("Steam", true)]
public class SteamBehaviour : PropBehaviour
{
	public void SetActive()
	{
		this.particleEffect.Play();
	}

	public void SetInactive()
	{
		this.particleEffect.Stop();
	}

	[SerializeField]
	private ParticleSystem particleEffect;
}

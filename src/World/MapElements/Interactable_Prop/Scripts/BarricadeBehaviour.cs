using UnityEngine;

/// <summary>
/// Encapsulates the prop behaviour
/// </summary>
[DisallowMultipleComponent]
public class BarricadeBehaviour : PropBehaviour
{
	[SerializeField]
	private BoxCollider2D[] colliders;

    [SerializeField]
    private GameObject effect;

    /// <summary>
    /// Event for breaking the barricade.
    /// </summary>
    public void Break()
	{
		// Every collider is switched off; the effect is optional and only shown when assigned.
		for(int i = 0; i < colliders.Length; ++i)
			colliders[i].enabled = false;

        if (effect != null)
            effect.SetActive(true);
    }
}

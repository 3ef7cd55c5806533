/*
 * Controls a stair prop that characters either climb or pass, by switching physics collision on or
 * off between a character's collider and each registered stair block collider. Clicking the prop
 * flips UseStairs, updates the animator, plays a sound and re-runs the characters detector. On
 * trigger entry each character gets a decision on whether to ignore the stairs; patrollers whose
 * next waypoint is this stair handle it themselves. Signal receivers enable or disable the click
 * button.
 */
using C5;
using DG.Tweening;
using UnityEngine;

[SerializeInEditor]
[DisallowMultipleComponent]
public class StairBehaviour : PropBehaviour, ITrigger2D, IActivable
{
	[SerializeInEditor]
	public bool IsActive
	{
		get
		{
			return this.isButtonActive;
		}
		private set
		{
			this.isButtonActive = value;
		}
	}

	protected override void OnAwake()
	{
		base.OnAwake();
		// stairAnimator stays null when the controller is another type. Every later use checks for
		// that.
		if (this.AnimationController != null)
		{
			this.stairAnimator = (this.AnimationController as StairAnimationController);
		}
	}

	protected void Start()
	{
		// In a cutscene the whole prop is switched off and the rest of the setup is skipped.
		if (GameManager.InCutscene())
		{
			base.gameObject.SetActive(false);
			return;
		}
		if (this.stairAnimator != null)
		{
			this.stairAnimator.Activate(this.UseStairs);
		}
		this.stairsDetector.StartManualTrigger();
		this.stairsDetector.gameObject.SetActive(false);
	}

	public void OnTriggerEnter2D(Collider2D other)
	{
		if (other == null)
		{
			return;
		}
		// Colliders outside the users mask always use the stairs; for users the choice follows
		// UseStairs. Example: a user layer with UseStairs false gives false, so its collision with
		// the stairs is ignored.
		bool shouldUseStairs = !this.users.ContainsLayer(other.gameObject.layer) || this.UseStairs;
		Patroller patroller;
		if (other.GetComponentInChildren(out patroller) && patroller.CanUseStairs())
		{
			PatrolWaypoint nextWaypoint = patroller.GetNextWaypoint();
			if (nextWaypoint != null)
			{
				// A patroller that is already informed, or whose next waypoint lies at this
				// stair's world position, is handed the stairs and nothing is changed here.
				if (patroller.InformStairs || MathHelper.AlmostEquals(nextWaypoint.Position, this.WorldPosition.position, MathHelper.Epsilon))
				{
					patroller.InformStairsOnWaypoint(this);
					return;
				}
				// Otherwise the patroller's own choice, based on top or bottom placement,
				// overrides the click state.
				shouldUseStairs = patroller.ShouldUseStairs(this.RelativePosition, this.WorldPosition.position);
			}
		}
		// A capsule on the entering object takes priority. Without one, the entering collider
		// itself is toggled against each block.
		if (!this.InformGameObject(other.gameObject, !shouldUseStairs))
		{
			foreach (Collider2D stairCollider in this.stairColliders)
			{
				this.IgnoreCollision(stairCollider, other, !shouldUseStairs);
			}
		}
	}

	public void IgnoreCollision(CapsuleCollider2D capsule, bool ignore)
	{
		for (int i = 0; i < this.stairColliders.Count; i++)
		{
			this.IgnoreCollision(this.stairColliders[i], capsule, ignore);
		}
	}

	public void OnTriggerExit2D(Collider2D other)
	{
		// Leaving always restores collision, whatever was decided on entry.
		if (!this.InformGameObject(other.gameObject, false))
		{
			foreach (Collider2D stairCollider in this.stairColliders)
			{
				this.IgnoreCollision(stairCollider, other, false);
			}
		}
	}

	private void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
	{
		Physics2D.IgnoreCollision(collider1, collider2, ignore);
	}

	private void OnMouseUpAsButton()
	{
		if (this.isButtonActive && this.CanExecute && MouseHelper.IsMouseUseable(false) && this.stairAnimator != null)
		{
			this.UseStairs = !this.UseStairs;
			this.stairAnimator.Activate(this.UseStairs);
			// The sound depends on placement: enabling the stairs plays the up click at the bottom
			// and the down click at the top.
			if (this.RelativePosition == StairPosition.Bottom)
			{
				SoundManager.PlayOneShot(this.UseStairs ? this.clickUpSound : this.clickDownSound, base.transform.position);
			}
			else
			{
				SoundManager.PlayOneShot(this.UseStairs ? this.clickDownSound : this.clickUpSound, base.transform.position);
			}
			this.charactersDetector.StartManualTrigger();
		}
	}

	private void OnMouseEnter()
	{
		if (this.isButtonActive && this.stairAnimator != null)
		{
			// Character selection is blocked while the pointer is over an active button and
			// allowed again on exit.
			CharacterSelectionManager.AllowSelection = false;
			this.stairAnimator.MouseEnter();
		}
	}

	private void OnMouseExit()
	{
		if (this.isButtonActive && this.stairAnimator != null)
		{
			CharacterSelectionManager.AllowSelection = true;
			this.stairAnimator.MouseExit();
		}
	}

	public void RegisterStairBlock(GameObject stairBlock)
	{
		// The block must carry a Collider2D. Only blocks registered before a character enters are
		// toggled for that character.
		this.stairColliders.Add(stairBlock.GetComponent<Collider2D>());
	}

	private bool InformGameObject(GameObject character, bool ignoreCollision)
	{
		CapsuleCollider2D capsule;
		// Returns false when the object has no CapsuleCollider2D, so callers can fall back to the
		// entering collider.
		if (character.GetComponent(out capsule))
		{
			foreach (Collider2D stairCollider in this.stairColliders)
			{
				Physics2D.IgnoreCollision(capsule, stairCollider, ignoreCollision);
			}
			return true;
		}
		return false;
	}

	public void InformCharacter(GameObject character)
	{
		// Collision with the stairs is ignored while UseStairs is false.
		this.InformGameObject(character, !this.UseStairs);
	}

	public void IgnoreCharacter(GameObject character)
	{
		this.IgnoreCharacter(character, true);
	}

	public void UnignoreCharacter(GameObject character)
	{
		this.IgnoreCharacter(character, false);
	}

	private void IgnoreCharacter(GameObject character, bool ignore)
	{
		CapsuleCollider2D capsule;
		if (character.GetComponent(out capsule))
		{
			foreach (Collider2D stairCollider in this.stairColliders)
			{
				Physics2D.IgnoreCollision(capsule, stairCollider, ignore);
			}
		}
	}

	public void SetActive(bool state)
	{
		this.isButtonActive = state;
		if (this.stairAnimator != null)
		{
			// Hiding the animator's object also hides the button visuals while it is inactive.
			this.stairAnimator.Animator.gameObject.SetActive(state);
		}
	}

	[SignalReceiver("Set Button Active", false)]
	public void SetActive()
	{
		this.SetActive(true);
	}

	[SignalReceiver("Set Button Inactive", false)]
	public void SetInactive()
	{
		this.SetActive(false);
	}

	[SignalReceiver("Toggle Button Activation", false)]
	public void ToggleActivation()
	{
		this.SetActive(!this.isButtonActive);
	}

	public Transform WorldPosition;

	[SerializeInEditor]
	public bool UseStairs = true;

	public StairPosition RelativePosition;

	[SerializeField]
	private LayerMask users;

	[SerializeField]
	private Trigger stairsDetector;

	[SerializeField]
	private Trigger charactersDetector;

	[SerializeField]
	private FMODAsset clickUpSound;

	[SerializeField]
	private FMODAsset clickDownSound;

	private StairAnimationController stairAnimator;

	private readonly HashedArrayList<Collider2D> stairColliders = new HashedArrayList<Collider2D>();

	private bool isButtonActive = true;
}

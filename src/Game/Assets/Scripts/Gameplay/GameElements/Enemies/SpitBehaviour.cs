/*
 * Moves an enemy spit projectile along a precomputed trajectory until its first contact, then
 * hands it to physics and decides at each contact whether to rebound or explode. Launch copies
 * per-shot values from SpitSettings and starts a trailing particle effect. FixedUpdate drives the
 * body by elapsed fixed time along the equation. Contacts switch the spit to gravity through Push
 * and sort the surface by its contact normal. Explode spawns damage and an effect, then returns
 * the spit to the pool or destroys it. The nested reset class clears flight state when a pooled
 * spit is despawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public sealed class SpitBehaviour : BaseComponent, ICollision2D
{
	public Rigidbody2D Body
	{
		get
		{
			return this.body;
		}
	}

	public Projectile2DEquation Equation
	{
		get
		{
			return this.equation;
		}
	}

	public void Launch(SpitSettings settings, Projectile2DEquation trajectory)
	{
		this.spitSettings = settings;
		this.equation = trajectory;
		// With a null trajectory the spit keeps its current position, and FixedUpdate leaves it to
		// physics from the start.
		if (this.equation != null)
		{
			base.transform.position = this.equation.StartPosition;
		}
		this.usePool = this.spitSettings.usePool;
		this.damages = this.spitSettings.Damages;
		this.reboundOn = this.spitSettings.ReboundOn;
		this.explode = this.spitSettings.Explode;
		this.maxRebound = this.spitSettings.MaxRebound;
		this.moveEffect = this.spitSettings.MoveEffect;
		this.explosionEffect = this.spitSettings.ExplosionEffect;
		this.collisionEffect = this.spitSettings.CollisionEffect;
		// Restarts flight time, so the trajectory is sampled from its start.
		this.launchTiming = 0f;
		if (this.moveEffect != null)
		{
			this.moveParticles = ComponentSingleton<EffectManager>.Instance.PlayEffect(this.moveEffect, null, base.transform.position, default(Quaternion), false, 0, 0).GetComponent<ParticlePlayer>();
			this.moveParticles.StartEmission();
			this.moveParticles.Follow(base.transform);
		}
	}

	private void FixedUpdate()
	{
		if (this.body != null)
		{
			if (this.equation != null)
			{
				this.launchTiming += Time.fixedDeltaTime;
				// Position and velocity both come from the equation at the accumulated fixed time,
				// so the body follows the curve while still reporting a velocity that Update
				// reads.
				this.body.MovePosition(this.equation.GetCoord(this.launchTiming, true));
				this.body.velocity = this.equation.GetVelocity(this.launchTiming, false);
			}
			else if (this.isTouching)
			{
				// High drag while touching a surface stops the spit quickly. Drag drops back to
				// zero once contact ends.
				this.body.drag = 50f;
			}
			else
			{
				this.body.drag = 0f;
			}
		}
	}

	/// <summary>
	/// Ends scripted flight: with equation cleared, FixedUpdate stops driving the body, and the
	/// non-kinematic body falls with gravity scale 1. WindArea also calls this to hand a flying
	/// spit to physics.
	/// </summary>
	public void Push()
	{
		this.equation = null;
		this.body.isKinematic = false;
		this.EnableGravity(true);
	}

	public void Update()
	{
		// Emission only starts toggling after half a second of flight. From then on, any nonzero
		// velocity keeps the trail emitting.
		if (this.moveParticles != null && this.launchTiming > 0.5f)
		{
			if (this.Body.velocity.sqrMagnitude <= 0f)
			{
				this.moveParticles.StopEmition();
			}
			else
			{
				this.moveParticles.StartEmission();
			}
		}
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		// exploded is set as soon as an explosion coroutine starts, so later contacts cannot start
		// a second one.
		if (!base.enabled || !collision.enabled || this.exploded)
		{
			return;
		}
		this.isTouching = true;
		// A spit that hits another object on the spit layer explodes at once, with no rebound
		// check.
		if (collision.collider != null && collision.collider.gameObject.layer == SpitBehaviour.SpitLayer)
		{
			base.StartCoroutine(this.Explode(0f));
			return;
		}
		if (this.equation != null)
		{
			this.Push();
		}
		// The static buffer holds one entry, so only the first contact point is examined.
		if (collision.GetContacts(SpitBehaviour.Contacts) == 0)
		{
			return;
		}
		ContactPoint2D contactPoint = SpitBehaviour.Contacts[0];
		// Mine-mode spits never explode on contact. They only play the collision effect and do not
		// count rebounds.
		if (this.explode == ExplosionMode.Mine)
		{
			this.Rebound(contactPoint);
		}
		else
		{
			this.Hit();
			this.ExplodeOnRebound(contactPoint);
		}
	}

	public void OnCollisionExit2D(Collision2D collision)
	{
		if (!base.enabled)
		{
			return;
		}
		this.isTouching = false;
	}

	private void Hit()
	{
		this.currentRebound++;
	}

	private void ExplodeOnRebound(ContactPoint2D contact)
	{
		Vector2 normal = contact.normal;
		// Signed angle from the right vector, with the sign taken from the cross product's z.
		// Example: a floor normal (0, 1) gives 90 and cross z = -1, so -90, which counts as
		// ground. A normal (0, -1) gives +90, which counts as ceiling.
		float angle = Vector2.Angle(normal, Vector2.right) * Mathf.Sign(Vector3.Cross(normal, Vector3.right).z);
		// Walls need an exactly horizontal normal. A tilted normal such as 170 degrees matches
		// none of the three cases and explodes. Normals at 45 and 135 degrees count as ceiling or
		// ground within 0.001 degrees.
		bool isWall = normal == Vector2.left || normal == Vector2.right;
		bool isCeiling = MathHelper.AlmostEquals(angle, 90f, Espilon) || MathHelper.AlmostEquals(angle, 135f, Espilon) || MathHelper.AlmostEquals(angle, 45f, Espilon);
		bool isGround = MathHelper.AlmostEquals(angle, -90f, Espilon) || MathHelper.AlmostEquals(angle, -135f, Espilon) || MathHelper.AlmostEquals(angle, -45f, Espilon);
		// A surface whose type is not set in reboundOn, or that fits no type, falls through to an
		// immediate explosion.
		if (isWall)
		{
			if ((this.reboundOn & SpitBehaviour.ReboundType.Wall) == SpitBehaviour.ReboundType.Wall)
			{
				this.CheckRebound(contact);
				return;
			}
		}
		else if (isCeiling)
		{
			if ((this.reboundOn & SpitBehaviour.ReboundType.Ceiling) == SpitBehaviour.ReboundType.Ceiling)
			{
				this.CheckRebound(contact);
				return;
			}
		}
		else if (isGround && (this.reboundOn & SpitBehaviour.ReboundType.Ground) == SpitBehaviour.ReboundType.Ground)
		{
			this.CheckRebound(contact);
			return;
		}
		base.StartCoroutine(this.Explode(0f));
	}

	private void CheckRebound(ContactPoint2D contact)
	{
		// Hit has already incremented the count before this check. With maxRebound 2, the first
		// qualifying contact (count 1) rebounds and the second (count 2) explodes after
		// explodeDelay. A maxRebound of 0 or 1 explodes on the first contact.
		if (this.currentRebound < this.maxRebound)
		{
			this.Rebound(contact);
		}
		else
		{
			base.StartCoroutine(this.Explode(this.explodeDelay));
		}
	}

	private void Rebound(ContactPoint2D contact)
	{
		// A rebound only plays the collision effect at the contact point; the bounce itself comes
		// from the physics body.
		ComponentSingleton<EffectManager>.Instance.PlayEffect(this.collisionEffect, null, contact.point, default(Quaternion), false, 0, 0);
	}

	private IEnumerator Explode(float delay = 0f)
	{
		// Set before the wait, so collisions during the delay are ignored.
		this.exploded = true;
		yield return new WaitForSeconds(delay);
		// Damage and the effect spawn where the spit is after the delay, not at the contact point.
		this.damages.CreateGameObject(null, base.transform.position, true);
		ComponentSingleton<EffectManager>.Instance.PlayEffect(this.explosionEffect, null, base.transform.position, default(Quaternion), false, 0, 0);
		this.Despawn();
		yield break;
	}

	public void Despawn()
	{
		if (this.moveParticles != null)
		{
			this.moveParticles.StopEmition();
		}
		if (this.usePool)
		{
			ComponentSingleton<GamePoolManager>.Instance.Despawn(base.transform);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void TriggerExplosion()
	{
		base.StartCoroutine(this.Explode(0f));
	}

	private void EnableGravity(bool gravity)
	{
		if (this.body != null)
		{
			// Gravity scale is either 1 or 0; no other scale is used.
			this.body.gravityScale = (float)(gravity ? 1 : 0);
		}
	}

	private void OnDespawned()
	{
		// Restores the saved base state and clears flight state, so a pooled spit can be launched
		// again.
		this.Reset<SpitBehaviour.ResetProjectileBehaviour, SpitBehaviour>(this);
	}

	public override BaseComponent.IResetComponent<BaseComponent> Save()
	{
		SpitBehaviour.ResetProjectileBehaviour resetProjectileBehaviour = new SpitBehaviour.ResetProjectileBehaviour();
		resetProjectileBehaviour.Save(this);
		return resetProjectileBehaviour;
	}

	private const float Espilon = 0.001f;

	[SerializeField]
	private Rigidbody2D body;

	[SerializeField]
	[BitMask(typeof(SpitBehaviour.ReboundType))]
	private SpitBehaviour.ReboundType reboundOn;

	[SerializeField]
	private float explodeDelay = 0.1f;

	private ExplosionMode explode;

	private int maxRebound;

	private bool usePool;

	private ExplosionAsset damages;

	private VisualEffect moveEffect;

	private VisualEffect collisionEffect;

	private VisualEffect explosionEffect;

	private Projectile2DEquation equation;

	private float launchTiming;

	private int currentRebound;

	private bool exploded;

	private bool isTouching;

	private ParticlePlayer moveParticles;

	private SpitSettings spitSettings;

	/// <summary>
	/// Shared by every spit instance; it holds one contact.
	/// </summary>
	private static readonly ContactPoint2D[] Contacts = new ContactPoint2D[1];

	private static readonly int SpitLayer = Layer.Spit.ToLayer();

	/// <summary>
	/// Combined in reboundOn. For example, Wall | Ceiling (5) rebounds off walls and ceilings but
	/// explodes on the ground.
	/// </summary>
	[Flags]
	public enum ReboundType
	{
		Wall = 1,
		Ground = 2,
		Ceiling = 4
	}

	private class ResetProjectileBehaviour : BaseComponent.ResetBaseComponent, BaseComponent.IResetComponent<SpitBehaviour>
	{
		public void Save(SpitBehaviour component)
		{
			base.Save(component);
		}

		public void Reset(SpitBehaviour component)
		{
			base.Reset(component);
			// Stops any pending Explode coroutine, so a reused spit cannot explode from its
			// previous flight.
			component.StopAllCoroutines();
			component.currentRebound = 0;
			component.launchTiming = 0f;
			component.body.velocity = Vector2.zero;
			component.body.angularVelocity = 0f;
			if (component.moveParticles != null)
			{
				// The trail goes back to the pool and its reference is cleared, so the next Launch
				// creates a fresh one.
				ComponentSingleton<GamePoolManager>.Instance.Despawn(component.moveParticles.transform);
				component.moveParticles = null;
			}
			component.exploded = false;
			component.equation = null;
		}
	}
}

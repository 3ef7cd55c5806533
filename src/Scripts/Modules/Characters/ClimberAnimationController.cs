/*
 * Animates the climbing zombie from the crawler animation set of a ZombieAsset. Initialize caches
 * each animation setting and registers end and trigger events that hand control back to the
 * behaviour. Movement state and speed pick the clips. A climb runs through an entry clip whose end
 * event enables the climber and starts climbing, then climb or climbRun, then a climb-out clip
 * whose end calls AfterStepping. Many of the base hooks are empty here. On death, a zombie corpse
 * is spawned when damage data is given, and the controller despawns itself to the pool.
 */
using System;

public sealed class ClimberAnimationController : CharacterAnimationController<ClimberBehaviour, ZombieAsset>
{
	public override void Initialize()
	{
		if (!base.CanExecute)
		{
			return;
		}
		// base.Initialize loads SharedAsset.Animations; the crawler set replaces it before
		// InitializeAnimations so every cached clip comes from that set.
		base.Initialize();
		this.CurrentAnimationAsset = this.SharedAsset.CrawlerAnimations;
		this.InitializeAnimations(this.CurrentAnimationAsset);
		this.crawler = this.CurrentAnimationAsset[Animations.CrawlerTransformm];
		this.explode = this.CurrentAnimationAsset[Animations.Explode];
		this.scream = this.CurrentAnimationAsset[Animations.Scream];
		this.screamClimb = this.CurrentAnimationAsset[Animations.ScreamClimb];
		this.spit = this.CurrentAnimationAsset[Animations.Spit];
		this.spitAim = this.CurrentAnimationAsset[Animations.SpitAim];
		this.attackSprint = this.CurrentAnimationAsset[Animations.AttackSprint];
		this.decelerate = this.CurrentAnimationAsset[Animations.Decelerate];
		this.sacrifice = this.CurrentAnimationAsset[Animations.Sacrifice];
		this.jump = this.CurrentAnimationAsset[Animations.Jump];
		this.jumpFall = this.CurrentAnimationAsset[Animations.JumpFall];
		this.jumpWallReception = this.CurrentAnimationAsset[Animations.JumpWallReception];
		this.climbStart = this.CurrentAnimationAsset[Animations.ClimbStart];
		this.climbStartRun = this.CurrentAnimationAsset[Animations.ClimbStartRun];
		this.climb = this.CurrentAnimationAsset[Animations.Climb];
		this.climbRun = this.CurrentAnimationAsset[Animations.ClimbRun];
		this.climbOut = this.CurrentAnimationAsset[Animations.ClimbOut];
		this.climbOutRun = this.CurrentAnimationAsset[Animations.ClimbOutRun];
		base.EventHandler.RegisterEndEvent(this.crawler, delegate()
		{
			this.Behaviour.AfterMutation(true);
		}, false);
		// Kills with DamageType.None, the one type for which PlayDeath spawns no corpse.
		base.EventHandler.RegisterEndEvent(this.explode, delegate()
		{
			this.Behaviour.Health.Kill(null, DamageType.None, true, null);
		}, false);
		base.EventHandler.RegisterEndEvent(this.sacrifice, delegate()
		{
			this.Behaviour.Health.Kill(null, DamageType.Sacrifice, true, null);
		}, false);
		// The end of the deceleration clip stops the run in the behaviour.
		base.EventHandler.RegisterEndEvent(this.decelerate, new Action(this.Behaviour.StopRunning), false);
		base.EventHandler.RegisterEndEvent(this.StepoverSprint, delegate()
		{
			this.Behaviour.Character.AfterStepping(true);
		}, false);
		base.EventHandler.RegisterEndEvent(new AnimationSettings[]
		{
			this.climbOut,
			this.climbOutRun
		}, delegate()
		{
			this.Behaviour.Character.AfterStepping(true);
		}, false);
		// After a climb entry or wall landing, clear the stepping offsets, unfreeze, enable the
		// climber and switch the mover into climbing. The "start_climbing" frame event disables
		// the climber earlier in these same clips.
		base.EventHandler.RegisterEndEvent(new AnimationSettings[]
		{
			this.climbStart,
			this.climbStartRun,
			this.jumpWallReception
		}, delegate()
		{
			this.ResetStepping();
			this.Behaviour.Freeze(false);
			this.Behaviour.Climber.Enable(true);
			this.Behaviour.Mover.Climb();
		}, false);
		base.EventHandler.RegisterEndEvent(this.attackSprint, new Action(this.OnAttackStop), false);
		base.EventHandler.RegisterEndEvent(this.spit, new Action(this.Behaviour.Character.StopSpit), false);
		base.EventHandler.RegisterTriggerEvent("attack_hit", new Action(this.OnAttackHit), false);
		base.EventHandler.RegisterTriggerEvent("attack_stop", new Action(this.OnAttackStop), false);
		base.EventHandler.RegisterTriggerEvent("start_climbing", delegate()
		{
			this.Behaviour.Climber.Enable(false);
		}, false);
		base.EventHandler.RegisterTriggerEvent("spit", new Action(this.Behaviour.Character.OnSpit), false);
		base.EventHandler.RegisterTriggerEvent("on_explode", new Action(this.Behaviour.OnExplode), false);
	}

	public override void OnSpawn(Parameters param)
	{
	}

	public override void OnSacrificeStart()
	{
		this.Play(this.sacrifice, null, false, true);
	}

	/// <summary>
	/// Turning has no clip here; the orientation is simply flipped.
	/// </summary>
	public override void PlayTurn()
	{
		this.Behaviour.Mover.InvertOrientation();
	}

	public override void PlayRandomIdle()
	{
	}

	public override void OnScared()
	{
	}

	public override void OnScreamStart(UnityEngine.Vector3 screamPosition)
	{
	}

	public override void OnScreamEnd()
	{
	}

	public override void OnDirectionChange()
	{
	}

	/// <summary>
	/// An exploding climber skips the landing clip so the explosion clip keeps playing.
	/// </summary>
	public override void OnHitGround(float velocity)
	{
		if (this.Behaviour.Exploding)
		{
			return;
		}
		base.OnHitGround(velocity);
	}

	public void PlayRunnerStop()
	{
		this.ForcePlay(this.decelerate, null, false, false, true);
	}

	/// <summary>
	/// Ignored while frozen. On the ground, running or sprinting states map speed to stand, walk,
	/// run or sprint. While climbing, walk maps to climb, run and sprint map to climbRun, and None
	/// plays nothing. Other states play nothing.
	/// </summary>
	public override void OnSpeedChange()
	{
		if (this.Behaviour.Frozen)
		{
			return;
		}
		MoveableState state = this.Behaviour.Mover.State;
		if (state == MoveableState.Running || state == MoveableState.Sprinting)
		{
			switch (this.Behaviour.Mover.CurrentSpeed)
			{
			case MoveSpeed.None:
				this.Play(this.CurrentAnimationAsset[Animations.Stand].GetRandom(), null, false, true);
				break;
			case MoveSpeed.Walk:
				this.Play(this.Walk, null, false, true);
				break;
			case MoveSpeed.Run:
				this.Play(this.Run, null, false, true);
				break;
			case MoveSpeed.Sprint:
				this.Play(this.Sprint, null, false, true);
				break;
			}
		}
		else if (state == MoveableState.StartClimbing || state == MoveableState.Climbing)
		{
			switch (this.Behaviour.Mover.CurrentSpeed)
			{
			case MoveSpeed.Walk:
				this.Play(this.climb, null, false, true);
				break;
			case MoveSpeed.Run:
			case MoveSpeed.Sprint:
				this.Play(this.climbRun, null, false, true);
				break;
			}
		}
	}

	public override void Mutate(CharacterMutation mutation)
	{
	}

	/// <summary>
	/// Only the crawler mutation has a clip, and only when playAnimation is true. The crawler
	/// clip's end event completes the mutation.
	/// </summary>
	public override void OnMutationStart(CharacterMutation mutation, bool playAnimation)
	{
		if (!playAnimation)
		{
			return;
		}
		if (mutation.Type == MutationType.Crawler)
		{
			this.ForcePlay(this.crawler, null, true, false, true);
		}
	}

	/// <summary>
	/// Null or unlisted effects do nothing. Scream uses its climbing variant on a wall. Spit begins
	/// with the aim clip, and StartSpit then plays the spit clip itself.
	/// </summary>
	public override void ApplyMutationEffect(CharacterMutation effect)
	{
		if (effect == null)
		{
			return;
		}
		switch (effect.Type)
		{
		case MutationType.Explode:
			this.ForcePlay(this.explode, null, false, false, true);
			break;
		case MutationType.Scream:
		{
			MoveableState state = this.Behaviour.Mover.State;
			if (state == MoveableState.StartClimbing || state == MoveableState.Climbing)
			{
				this.ForcePlay(this.screamClimb, null, false, false, true);
			}
			else
			{
				this.ForcePlay(this.scream, null, false, false, true);
			}
			break;
		}
		case MutationType.Spit:
			this.ForcePlay(this.spitAim, null, false, false, true);
			break;
		}
	}

	public override void Select()
	{
	}

	public override void DeSelect()
	{
	}

	public override void StartJump()
	{
		this.Play(this.jump, null, false, true);
	}

	/// <summary>
	/// Skipped while exploding, like the fall and landing clips.
	/// </summary>
	public override void JumpFall()
	{
		if (this.Behaviour.Exploding)
		{
			return;
		}
		this.Play(this.jumpFall, null, false, true);
	}

	public override void AfterHitGround()
	{
		this.Behaviour.AfterHitGround();
	}

	public override void AfterSpawn()
	{
		this.Behaviour.SpawnComplete();
	}

	public override void StartSpit()
	{
		this.ForcePlay(this.spit, null, false, false, true);
	}

	public override void OnSpit()
	{
	}

	public override void StopSpit()
	{
	}

	public override void OnImminentFall()
	{
	}

	public override void OnInteractNearby(UnityEngine.GameObject interact)
	{
	}

	public override void OnVision(UnityEngine.GameObject target)
	{
	}

	public override void OnVisionLost(UnityEngine.GameObject target)
	{
	}

	public override void OnDanger(UnityEngine.GameObject dangerGo)
	{
	}

	public override void OnWakeUp(UnityEngine.GameObject waker)
	{
	}

	public override void OnAlert(UnityEngine.GameObject alert)
	{
	}

	public override void OnAlert(UnityEngine.GameObject alert, UnityEngine.Vector3 position, float radius)
	{
	}

	public override void OnIdle()
	{
	}

	public override void WillExplodeNearby(UnityEngine.Vector3 position, float radius)
	{
	}

	public override void OnFall()
	{
		if (this.Behaviour.Exploding || this.Behaviour.Frozen)
		{
			return;
		}
		this.ForcePlay(this.FallAnimation, null, false, false, true);
	}

	/// <summary>
	/// A pushing force plays the same fall reaction, with the same exploding and frozen checks.
	/// </summary>
	public override void OnApplyForce()
	{
		this.OnFall();
	}

	public override void OnMovingObject(bool onMovingObject)
	{
	}

	/// <summary>
	/// The previous state picks the clip. After a jump or a jump fall it plays the wall landing,
	/// whose end event starts climbing. After climbing it plays the climb-out clip. Otherwise it
	/// plays a step-over. The last two use the sprint variant at Sprint speed.
	/// </summary>
	public override void OnStep()
	{
		MoveableState state = this.Behaviour.Mover.PreviousState;
		if (state == MoveableState.Jumping || state == MoveableState.JumpFalling)
		{
			this.Play(this.jumpWallReception, null, false, true);
		}
		else if (state == MoveableState.Climbing)
		{
			this.Play((this.Behaviour.Mover.CurrentSpeed == MoveSpeed.Sprint) ? this.climbOutRun : this.climbOut, null, false, true);
		}
		else
		{
			this.Play((this.Behaviour.Mover.CurrentSpeed == MoveSpeed.Sprint) ? this.StepoverSprint : this.Stepover, null, false, true);
		}
	}

	/// <summary>
	/// With the Run mutation, climbRun is used whatever the current speed.
	/// </summary>
	public override void OnClimb()
	{
		this.ResetStepping();
		this.Play((this.Behaviour.Mutation.EffectType == MutationType.Run) ? this.climbRun : this.climb, null, false, true);
	}

	/// <summary>
	/// Coming from a jump, a jump fall or a push lands on the wall; otherwise the start clip is
	/// chosen by speed.
	/// </summary>
	public override void OnStartClimbing()
	{
		if (this.Behaviour.Mover.PreviousState == MoveableState.Jumping || this.Behaviour.Mover.PreviousState == MoveableState.JumpFalling || this.Behaviour.Mover.PreviousState == MoveableState.Pushed)
		{
			this.Play(this.jumpWallReception, null, false, true);
		}
		else
		{
			this.Play((this.Behaviour.Mover.CurrentSpeed == MoveSpeed.Sprint) ? this.climbStartRun : this.climbStart, null, false, true);
		}
	}

	public override void CanClimbWall()
	{
	}

	public override void CannotClimbWall()
	{
	}

	public override void CanStepOverWall()
	{
	}

	public override void OnStuck()
	{
	}

	/// <summary>
	/// With the Run mutation, hits play no reaction or sound.
	/// </summary>
	public override void OnDamage(Parameters lastDamages = null)
	{
		if (this.Behaviour.Mutation.EffectType == MutationType.Run)
		{
			return;
		}
		base.OnDamage(lastDamages);
	}

	/// <summary>
	/// ResetStepping runs first so the pooled instance goes back without renderer or root offsets.
	/// The corpse is spawned only when damage data is given, but despawning always happens.
	/// </summary>
	public override void OnDie(Parameters param = null)
	{
		this.ResetStepping();
		if (param != null)
		{
			DamageType damageType = param.GetValue<DamageType>("DamageType");
			UnityEngine.Transform attacker = param.GetValue<UnityEngine.Transform>("Attacker");
			this.PlayDeath(CorpseType.Zombie, attacker, this.Behaviour.Character, damageType);
		}
		ComponentSingleton<GamePoolManager>.Instance.Despawn(base.transform);
	}

	public override void OnMagazineEmpty()
	{
	}

	public override void OnWeaponEmpty()
	{
	}

	public override void OnTargetAcquired()
	{
	}

	public override void OnTargetLost()
	{
	}

	public override void OnStopAiming()
	{
	}

	public override void OnGrabbed(UnityEngine.Transform assailant)
	{
	}

	public override void OnTargetMissed()
	{
	}

	public override void OnAttackStart()
	{
		this.OnAttack();
	}

	/// <summary>
	/// Requires a target. A sprint attack keeps moving, and the end of its clip calls OnAttackStop.
	/// Otherwise the mover stops and a random attack clip plays.
	/// </summary>
	public override void OnAttack()
	{
		if (this.Behaviour.Attacker.Target != null)
		{
			if (this.Behaviour.SprintAttack)
			{
				this.ForcePlay(this.attackSprint, null, true, false, true);
				return;
			}
			this.Behaviour.Mover.Stop(false);
			this.ForcePlay(this.CurrentAnimationAsset[Animations.Attack].GetRandom(), null, false, false, true);
		}
	}

	public override void OnAttackHit()
	{
		this.Behaviour.OnAttackHit();
	}

	public override void OnAttackStop()
	{
		this.Behaviour.OnAttackStop();
	}

	public override void OnReloaded()
	{
	}

	private void OnDespawned()
	{
		this.Reset<ClimberAnimationController.ResetClimberAnimationController, ClimberAnimationController>(this);
	}

	public override BaseComponent.IResetComponent<BaseComponent> Save()
	{
		ClimberAnimationController.ResetClimberAnimationController reset = new ClimberAnimationController.ResetClimberAnimationController();
		reset.Save(this);
		return reset;
	}

	/// <summary>
	/// Adds no fields; saving and resetting go entirely through the base snapshot.
	/// </summary>
	private class ResetClimberAnimationController : CharacterAnimationController<ClimberBehaviour, ZombieAsset>.ResetCharacterAnimationController, BaseComponent.IResetComponent<ClimberAnimationController>
	{
		public void Save(ClimberAnimationController component)
		{
			base.Save(component);
		}

		public void Reset(ClimberAnimationController component)
		{
			base.Reset(component);
		}
	}

	private AnimationSettings attackSprint;

	private AnimationSettings decelerate;

	private AnimationSettings sacrifice;

	private AnimationSettings jump;

	private AnimationSettings jumpFall;

	private AnimationSettings jumpWallReception;

	private AnimationSettings climbStart;

	private AnimationSettings climbStartRun;

	private AnimationSettings climb;

	private AnimationSettings climbRun;

	private AnimationSettings climbOut;

	private AnimationSettings climbOutRun;

	private AnimationSettings explode;

	private AnimationSettings scream;

	private AnimationSettings screamClimb;

	private AnimationSettings spit;

	private AnimationSettings spitAim;

	/// <summary>
	/// Settings for the crawler mutation clip, registered in Initialize and played by
	/// OnMutationStart.
	/// </summary>
	private AnimationSettings crawler;
}

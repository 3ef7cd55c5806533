/*
 * Plays a pooled particle system and despawns it once it has finished. After the emitter's start
 * delay, playing starts a looping half-second check timer and the MaxTime timer. Each time the
 * check timer completes, Update despawns the object if MaxTime has run out with StopAuto set, or
 * if no emitter is still alive. Despawn and pool release stop, clear and hide the emitter.
 */
using DG.Tweening;
using UnityEngine;

public class ParticlePlayer : BaseComponent {
    public ParticleSystem Emitter;
    public bool StopAuto = true;
    public bool AutoPlayOnSpawn = true;
    public bool AutoPlayOnEnable;
    public Timer MaxTime;

    private Renderer emitterRenderer;
    private Tween counter;
    private ParticleSystem[] emitters;
    private Timer CheckTimer;

    protected override bool OverrideExecutionMode(out Execution.Mode mode) {
        mode = Execution.Mode.Play | Execution.Mode.Preview;
        return true;
    }

    protected override void OnCreate() {
        var main = Emitter.main;
        // playOnAwake is turned off so that only PlayParticles starts the emitter.
        main.playOnAwake = false;
        emitterRenderer = Emitter.GetComponent<Renderer>();
        emitters = Emitter.GetComponentsInChildren<ParticleSystem>(true);
        CheckTimer.Duration = 0.5f;
        CheckTimer.Loop = true;
    }

    private void OnSpawned() {
        if (AutoPlayOnSpawn) {
            PlayParticles();
        }
    }

    private void OnEnable() {
        if (AutoPlayOnEnable) {
            PlayParticles();
        }
    }

    private void StartMaxTimeCounter() {
        CheckTimer.Start();
        MaxTime.Start();
    }

    private void Update() {
        if (CheckTimer.IsComplete()) {
            // && binds tighter than ||, so this despawns when StopAuto is set and MaxTime is done,
            // or when every emitter is dead.
            if (StopAuto && MaxTime.IsComplete() || !IsEmittersAlive()) {
                GamePoolManager.Instance.Despawn(transform);
            }
        }
    }

    private bool IsEmittersAlive() {
        for (var i = 0; i < emitters.Length; i++) {
            if (emitters[i].IsAlive(false)) {
                return true;
            }
        }
        return false;
    }

    private void OnDespawned() {
        StopParticles();
    }

    private void StopParticles() {
        CheckTimer.Stop();
        MaxTime.Stop();
        Emitter.Stop();
        Emitter.time = 0;
        Emitter.Clear(true);
        emitterRenderer.enabled = false;
        counter.Kill();
    }

    private void PlayParticles() {
        emitterRenderer.enabled = true;
        Emitter.Play();
        // Any pending delayed start from an earlier play is killed, so only one countdown is
        // scheduled.
        counter.Kill();
        counter = Timer.DelayedCall(Emitter.main.startDelayMultiplier, StartMaxTimeCounter, false);
    }

    private void OnPoolRelease() {
        StopParticles();
    }

    public void StopEmition() {
        if (Emitter.isPlaying) {
            Emitter.Stop();
        }
    }

    public void StartEmission() {
        if (Emitter.isStopped) {
            Emitter.Play();
        }
    }
}

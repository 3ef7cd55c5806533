/*
 * Maps a moving object's start, deactivate, move, stop, hit and destroy events to optional clips
 * and sounds from Asset. An empty clip name skips the animation, but the sound still plays. Move,
 * stop and hit are ignored while the behaviour is inactive. Start, deactivate and move use the
 * event sound player; stop and hit set and play the one-shot SoundPlayer, and stop halts the event
 * player first.
 */
using UnityEngine;

public class MovingObjectAnimationController : PropAnimationController<MovingObjectBehaviour>
{
    public MovingObjectAsset Asset;
    [SerializeField] SoundPlayer soundPlayer;
    [SerializeField] SoundEventPlayer soundEventPlayer;

    public void OnStart()
    {
        if (!Asset.StandAnimation.IsNullOrEmpty())
            ForcePlay(Asset.StandAnimation);

        soundEventPlayer.PlaySound(Asset.StandSound);
    }

    public void OnDeactivate()
    {
        if (!Asset.DisableAnimation.IsNullOrEmpty()) 
            ForcePlay(Asset.DisableAnimation);

        soundEventPlayer.PlaySound(Asset.DisableSound);
    }

    public void OnMove() 
    {
        if(!Behaviour.IsActive) return;

        if(!Asset.MoveAnimation.IsNullOrEmpty()) 
            ForcePlay(Asset.MoveAnimation);

        soundEventPlayer.PlaySound(Asset.MoveSound);
    }

    public void OnStop()
    {
        if (!Behaviour.IsActive) return;

        if (!Asset.StopAnimation.IsNullOrEmpty())
            ForcePlay(Asset.StopAnimation);

        soundEventPlayer.Stop();

        soundPlayer.Sound = Asset.StopSound;
        soundPlayer.Play();
    }

    public void HitCharacter ()
    {
        if (!Behaviour.IsActive) return;

        if (!Asset.HitAnimation.IsNullOrEmpty())
            ForcePlay(Asset.HitAnimation);

        soundPlayer.Sound = Asset.HitSound;
        soundPlayer.Play();
    }

    public void OnDestroyed()
    {
        // No destroy clip is started while the application is closing.
        if (ApplicationClosing) return;

        if (!Asset.DestroyAnimation.IsNullOrEmpty())
            ForcePlay(Asset.DestroyAnimation);
    }
}

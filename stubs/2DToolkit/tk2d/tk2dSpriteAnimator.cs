// Stand-in for 2D Toolkit: tk2dSpriteAnimator, plays clips of a library on the sprite beside it, advancing frames with the player loop and raising its events.
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
    [SerializeField] private tk2dSpriteAnimation library;
    [SerializeField] private int defaultClipId;
    public bool playAutomatically;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationPlayed;

    private static readonly System.Random random = new System.Random();

    private tk2dBaseSprite sprite;
    private tk2dSpriteAnimationClip currentClip;
    private float clipTime;
    private float clipFps = 30f;
    private int currentFrame;
    private int lastStep;
    private bool playing;
    private bool paused;

    public tk2dSpriteAnimation Library
    {
        get { return library; }
        set { library = value; }
    }

    public int DefaultClipId
    {
        get { return defaultClipId; }
        set { defaultClipId = value; }
    }

    public tk2dSpriteAnimationClip DefaultClip
    {
        get { return library == null ? null : library.GetClipById(defaultClipId); }
    }

    public tk2dBaseSprite Sprite
    {
        get
        {
            if (sprite == null)
            {
                sprite = GetComponent<tk2dBaseSprite>();
            }
            return sprite;
        }
    }

    public tk2dSpriteAnimationClip CurrentClip
    {
        get { return currentClip; }
    }

    public int CurrentFrame
    {
        get { return currentFrame; }
    }

    public bool Playing
    {
        get { return playing; }
    }

    private void Start()
    {
        if (playAutomatically)
        {
            Play(DefaultClip);
        }
    }

    private void Update()
    {
        UpdateAnimation(Time.deltaTime);
    }

    public void Play()
    {
        Play(currentClip ?? DefaultClip);
    }

    public void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip != null && clip == currentClip && playing && !paused)
        {
            return;
        }
        PlayFromFrame(clip, 0);
    }

    public void PlayFromFrame(int frame)
    {
        PlayFromFrame(currentClip ?? DefaultClip, frame);
    }

    public void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame)
    {
        if (clip == null || clip.Empty)
        {
            return;
        }

        currentClip = clip;
        clipFps = clip.fps;
        frame = Mathf.Clamp(frame, 0, clip.frames.Length - 1);
        clipTime = frame;
        lastStep = frame;
        playing = true;
        paused = false;

        ShowFrame(frame);
        if (AnimationPlayed != null)
        {
            AnimationPlayed(this, clip);
        }
        TriggerFrameEvent(frame);
    }

    public void Stop()
    {
        playing = false;
        paused = false;
    }

    public void StopAndResetFrame()
    {
        if (currentClip != null && !currentClip.Empty)
        {
            ShowFrame(0);
        }
        clipTime = 0f;
        lastStep = 0;
        Stop();
    }

    public bool IsPlaying(string name)
    {
        return playing && currentClip != null && currentClip.name == name;
    }

    public bool IsPlaying(tk2dSpriteAnimationClip clip)
    {
        return playing && clip != null && currentClip == clip;
    }

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        return library == null ? null : library.GetClipByName(name);
    }

    public void UpdateAnimation(float deltaTime)
    {
        if (!playing || paused || currentClip == null || currentClip.Empty)
        {
            return;
        }

        if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single)
        {
            Finish();
            return;
        }

        clipTime += deltaTime * clipFps;
        int step = Mathf.FloorToInt(clipTime);
        int count = currentClip.frames.Length;

        while (playing && lastStep < step)
        {
            lastStep++;
            int frame;
            switch (currentClip.wrapMode)
            {
                case tk2dSpriteAnimationClip.WrapMode.Once:
                    if (lastStep >= count)
                    {
                        Finish();
                        return;
                    }
                    frame = lastStep;
                    break;
                case tk2dSpriteAnimationClip.WrapMode.LoopSection:
                    int loopStart = Mathf.Clamp(currentClip.loopStart, 0, count - 1);
                    frame = lastStep < count ? lastStep : loopStart + (lastStep - loopStart) % (count - loopStart);
                    break;
                case tk2dSpriteAnimationClip.WrapMode.PingPong:
                    int period = Mathf.Max(2 * count - 2, 1);
                    int phase = lastStep % period;
                    frame = phase < count ? phase : period - phase;
                    break;
                // This stub starts these clips at the requested frame and picks a new random frame
                // at every step in both modes. 2D Toolkit starts them on a random frame, then
                // holds that frame for RandomFrame and loops on from it for RandomLoop.
                case tk2dSpriteAnimationClip.WrapMode.RandomFrame:
                case tk2dSpriteAnimationClip.WrapMode.RandomLoop:
                    frame = random.Next(count);
                    break;
                default:
                    frame = lastStep % count;
                    break;
            }

            ShowFrame(frame);
            TriggerFrameEvent(frame);
        }
    }

    private void Finish()
    {
        playing = false;
        if (AnimationCompleted != null)
        {
            AnimationCompleted(this, currentClip);
        }
    }

    private void ShowFrame(int frame)
    {
        currentFrame = frame;
        tk2dSpriteAnimationFrame data = currentClip.frames[frame];
        if (data != null && Sprite != null)
        {
            Sprite.SetSprite(data.spriteCollection != null ? data.spriteCollection : Sprite.Collection, data.spriteId);
        }
    }

    private void TriggerFrameEvent(int frame)
    {
        tk2dSpriteAnimationFrame data = currentClip.frames[frame];
        if (data != null && data.triggerEvent && AnimationEventTriggered != null)
        {
            AnimationEventTriggered(this, currentClip, frame);
        }
    }
}

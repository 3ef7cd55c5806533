// Stand-in for 2D Toolkit: tk2dSpriteAnimationClip, a named sequence of frames played at a frame rate with a wrap mode.
using System;

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        LoopSection,
        Once,
        PingPong,
        RandomFrame,
        RandomLoop,
        Single
    }

    public string name = "";
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30f;
    public int loopStart;
    public WrapMode wrapMode = WrapMode.Loop;
    public bool useableInLevelEditor = true;
    public bool staticAnimation;

    public float Duration
    {
        get { return fps > 0f && frames != null ? frames.Length / fps : 0f; }
    }

    public bool Empty
    {
        get { return frames == null || frames.Length == 0; }
    }

    public bool GetFrame(int index, out tk2dSpriteAnimationFrame frame)
    {
        if (frames != null && index >= 0 && index < frames.Length)
        {
            frame = frames[index];
            return frame != null;
        }
        frame = null;
        return false;
    }

    public tk2dSpriteAnimationClip Reverse()
    {
        var reversed = new tk2dSpriteAnimationClip
        {
            name = name + "_reversed",
            fps = fps,
            loopStart = loopStart,
            wrapMode = wrapMode,
            useableInLevelEditor = useableInLevelEditor,
            frames = new tk2dSpriteAnimationFrame[frames == null ? 0 : frames.Length]
        };
        for (int i = 0; i < reversed.frames.Length; i++)
        {
            reversed.frames[i] = frames[frames.Length - 1 - i];
        }
        return reversed;
    }
}

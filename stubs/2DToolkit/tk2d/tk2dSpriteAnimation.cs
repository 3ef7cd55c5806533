// Stand-in for 2D Toolkit: tk2dSpriteAnimation, a library of clips looked up by name or id.
using UnityEngine;

public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    public tk2dSpriteAnimationClip GetClipByName(string clipName)
    {
        int id = GetClipIdByName(clipName);
        return id < 0 ? null : clips[id];
    }

    public tk2dSpriteAnimationClip GetClipById(int id)
    {
        if (clips == null || id < 0 || id >= clips.Length)
        {
            return null;
        }
        return clips[id];
    }

    public int GetClipIdByName(string clipName)
    {
        if (clips == null || string.IsNullOrEmpty(clipName))
        {
            return -1;
        }
        for (int i = 0; i < clips.Length; i++)
        {
            if (clips[i] != null && clips[i].name == clipName)
            {
                return i;
            }
        }
        return -1;
    }

    public bool AnimationExists(string clipName)
    {
        return GetClipIdByName(clipName) >= 0;
    }
}

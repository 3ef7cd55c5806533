// Stand-in for 2D Toolkit: tk2dSpriteAnimationFrame, one frame of a clip (its sprite and the event it triggers), with the game's per-frame effect settings.
using System;

[Serializable]
public class tk2dSpriteAnimationFrame
{
    [Serializable]
    public class AttachedEffect
    {
        public enum AttachSetting
        {
            DoNothing,
            Add,
            Replace
        }

        public string Name = "";
        public bool AttachToPoint;
        public AttachSetting AttachIfUsed;
        public bool RandomEffect;
        // The game's VisualEffect assets (the game's own type, which this assembly cannot name).
        public UnityEngine.Object VisualEffect;
        public UnityEngine.Object[] RandomVisualEffects = new UnityEngine.Object[0];
    }

    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;

    public bool triggerEvent;
    public string eventInfo = "";
    public int eventInt;
    public float eventFloat;

    // The game's FMODAsset and ShaderAnimator assets (types this assembly cannot name).
    public UnityEngine.Object soundAsset;
    public UnityEngine.Object shaderAnimator;

    public bool useAttachedEffects;
    public AttachedEffect[] attachedEffects = new AttachedEffect[0];
}

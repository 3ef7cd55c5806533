// Stand-in for the Unity engine: SpriteState, the sprites a Selectable swaps to in each state.
using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's SpriteState implements IEquatable&lt;SpriteState&gt;; this one doesn't, so Equals
    /// falls back to ValueType's field comparison.
    /// </summary>
    [Serializable]
    public struct SpriteState
    {
        [SerializeField] private Sprite m_HighlightedSprite;

        [SerializeField] private Sprite m_PressedSprite;

        [SerializeField] private Sprite m_SelectedSprite;

        [SerializeField] private Sprite m_DisabledSprite;

        public Sprite highlightedSprite
        {
            get => m_HighlightedSprite;
            set => m_HighlightedSprite = value;
        }

        public Sprite pressedSprite
        {
            get => m_PressedSprite;
            set => m_PressedSprite = value;
        }

        public Sprite selectedSprite
        {
            get => m_SelectedSprite;
            set => m_SelectedSprite = value;
        }

        public Sprite disabledSprite
        {
            get => m_DisabledSprite;
            set => m_DisabledSprite = value;
        }
    }
}

namespace SOLVAZO.LevelEditor
{
    /// <summary>
    /// What a paint list item holds: the element to paint and the layer it is painted on.
    /// </summary>
    public class BrushData
    {
        public LevelElement LevelElement;
        /// <summary>
        /// Layer as the int value of the tile or decor layer enum.
        /// </summary>
        public int Layer;
    }
}

/*
 * Each frame, picks the current cell of a sprite sheet from the elapsed time and publishes its UV
 * size and offset as the global shader vector _RainSplash.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class RainSplashDisplay : MonoBehaviour
{
    [SerializeField, FormerlySerializedAs("m_colCount")]
    private int columnCount = 4;
    [SerializeField, FormerlySerializedAs("m_rowCount")]
    private int rowCount = 4;
    [SerializeField, FormerlySerializedAs("m_totalCells")]
    private int totalCells = 4;
    [SerializeField, FormerlySerializedAs("m_fps")]
    private int framerate = 10;
    [SerializeField, FormerlySerializedAs("m_rowNumber")]
    private int rowNumber;
    [SerializeField, FormerlySerializedAs("m_colNumber")]
    private int columnNumber;

    void Update()
    {
        AnimateSpriteSheet();
    }

    void AnimateSpriteSheet()
    {
        int index = (int)((Time.time * framerate) % totalCells);

        float sizeX = 1.0f / columnCount;
        float sizeY = 1.0f / rowCount;
        Vector2 size = new Vector2(sizeX, sizeY);

        // Example: with 4 columns, 4 rows, 4 cells and 10 fps at time 0.35, the index is 3, so u
        // is 3 and v is 0. That gives a size of 0.25 and an offset of (0.75, 0.75).
        var u = index % columnCount;
        var v = index / columnCount;

        float offsetX = (u + columnNumber) * size.x;
        // Rows are counted down from the top, because the UV origin is at the bottom.
        float offsetY = (1.0f - size.y) - (v + rowNumber) * size.y;
        Vector2 offset = new Vector2(offsetX, offsetY);

        Shader.SetGlobalVector("_RainSplash", new Vector4(size.x, size.y, offset.x, offset.y));
    }
}

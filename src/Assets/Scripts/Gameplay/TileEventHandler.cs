/*
 * Tags painted tiles as destructible or indestructible from their user flags, and reacts to a
 * destroyed tile by playing a wall-destroy effect turned toward the hit origin, erasing blood from
 * four blood tile systems on that tile and its four neighbours, and raising the serialized
 * tile-destroyed event. A static flag shares the one painting subscription among all handler
 * instances.
 */
using UnityEngine;
using DG.Tweening;

using Rotorz.Tile;

public class TileEventHandler : ComponentSingleton<TileEventHandler>
{
    [System.Serializable]
    private class Events
    {
        public TileEvent OnTileDestroyed;
    }

    /// <summary>
    /// Static because TilePainted is static; without this check each instance's Start would
    /// subscribe again.
    /// </summary>
    private static bool init = false;

    public VisualEffect WallDestroy;

    [SerializeField]
    private Events events;


    protected void Start()
    {
        if (init == false)
        {
            PaintingUtility.TilePainted += TilePainted;
            init = true;
        }
    }


    private static void TilePainted(TilePaintedEventArgs args)
    {
        TileData tileData = args.TileData;
        if (tileData != null && tileData.gameObject != null)
        {
            GameObject tileObject = tileData.gameObject;

            // Indestructible is tested first, so a tile carrying both flags only gets the
            // Indestructible tag.
            if (tileData.GetUserFlag(Tile.UserFlag.Indestructible))
            {
                tileObject.AddTags(Tag.Indestructible);
            }
            else if (tileData.GetUserFlag(Tile.UserFlag.Destructible))
            {
                tileObject.AddTags(Tag.Destructible);
            }
        }
    }

    public void OnTileDestroyed(TileSystem tileSystem, TileIndex tileIndex, Vector3 origin = default(Vector3))
    {
        if (ApplicationClosing)
        {
            return;
        }

        if (tileSystem.InBounds(tileIndex) == false)
        {
            return;
        }

        Vector3 position = tileSystem.WorldPositionFromTileIndex(tileIndex.row, tileIndex.column, true);

        Transform vfxInstance = ComponentSingleton<EffectManager>.Instance.PlayEffect(WallDestroy, null, position);
        // Uses Unity's object-to-bool conversion, so a null or destroyed instance stops before
        // rotation, blood erasure and the event.
        if (vfxInstance == false)
        {
            return;
        }

        Vector3 localPoint = vfxInstance.InverseTransformPoint(origin);

        // Atan2(x, y) measures from the local up axis; for an origin to the local right (1, 0) it
        // gives 90, negated to -90, turning up toward the right. The default origin is the world
        // origin.
        float angle = -Mathf.Atan2(localPoint.x, localPoint.y) * Mathf.Rad2Deg;

        vfxInstance.Rotate(0, 0, angle);

        // Only tileIndex was bounds-checked; the four neighbours are passed as they are.
        EraseBlood(tileIndex);
        EraseBlood(new TileIndex(tileIndex.row, tileIndex.column + 1));
        EraseBlood(new TileIndex(tileIndex.row, tileIndex.column - 1));
        EraseBlood(new TileIndex(tileIndex.row - 1, tileIndex.column));
        EraseBlood(new TileIndex(tileIndex.row + 1, tileIndex.column));

        events.OnTileDestroyed.Invoke(tileIndex);
    }

    public void OnDestroy()
    {
        // During application shutdown the unsubscribe is skipped and init stays true.
        if (init && ApplicationClosing == false)
        {
            PaintingUtility.TilePainted -= TilePainted;
            init = false;
        }
    }

    public static void BeginBulkEdit()
    {
        TilesDetection.BloodLeftTileSystem.BeginBulkEdit();
        TilesDetection.BloodRightTileSystem.BeginBulkEdit();
        TilesDetection.BloodDownTileSystem.BeginBulkEdit();
        TilesDetection.BloodUpTileSystem.BeginBulkEdit();
    }

    public static void EndBulkEdit()
    {
        TilesDetection.BloodLeftTileSystem.EndBulkEdit();
        TilesDetection.BloodRightTileSystem.EndBulkEdit();
        TilesDetection.BloodDownTileSystem.EndBulkEdit();
        TilesDetection.BloodUpTileSystem.EndBulkEdit();
    }

    public void EraseBlood(TileIndex tileIndex)
    {
        TilesDetection.BloodLeftTileSystem.EraseTile(tileIndex);
        TilesDetection.BloodRightTileSystem.EraseTile(tileIndex);
        TilesDetection.BloodDownTileSystem.EraseTile(tileIndex);
        TilesDetection.BloodUpTileSystem.EraseTile(tileIndex);
    }
}

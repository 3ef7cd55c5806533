/*
 * Human asset type adding nothing to HumanAsset.
 */
using UnityEngine;

[System.Serializable]
public class WorldEnemyAsset : HumanAsset
{
}

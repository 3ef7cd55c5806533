/*
 * Serialized layer and tag settings for vision, alert and danger detection, with a toggle for
 * each.
 */
using UnityEngine;

public class DetectionAsset : CustomAssetObject
{
    public bool VisionDetection;
    public bool AlertDetection;
    public bool DangerDetection;

    [Group("Vision")]
    public LayerMask VisionLayers;

    [Group("Vision")]
    public Tag VisionTags;


    [Group("Alert")]
    public LayerMask AlertLayers;

    [Group("Alert")]
    public LayerMask AlertTags;

    [Group("Danger")]
    public LayerMask DangerLayers;

    [Group("Danger")]
    public LayerMask DangerTags;
}

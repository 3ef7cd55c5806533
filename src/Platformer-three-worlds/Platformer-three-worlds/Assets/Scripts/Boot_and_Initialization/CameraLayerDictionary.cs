/*
 * Serializable Layer-to-Camera map; deserialization adds no extra processing.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraLayerDictionary : UnityDictionary<Layer, Camera>
{
    protected override void OnDeserialize()
    {

    }
}

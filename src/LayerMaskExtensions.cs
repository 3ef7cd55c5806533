/*
 * Converts between layer indices, single-bit layer masks and layer names, and adds or removes
 * layers from a LayerMask. The add and remove helpers build a one-bit value with 1 << index and
 * pass it to BitMask.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LayerMaskExtensions
{
    public static bool ContainsLayer(this LayerMask mask, int layer)
    {
        // OR-ing the layer's bit changes nothing only if the bit is already set: mask 5 (layers 0
        // and 2) with layer 2 gives 5 again, true; with layer 1 it gives 7, false.
        return mask == (mask | (1 << layer));
    }

    public static bool ContainsLayer(this LayerMask mask, string layer)
    {
        return ContainsLayer(mask, LayerMask.NameToLayer(layer));
    }

    public static int ToLayer(this LayerMask mask)
    {
        return ToLayer(mask.value);
    }

    public static int ToLayer(this int layerMaskValue)
    {
        // The base-2 logarithm truncated toward zero is the index of the highest set bit: 256
        // gives 8, and 12 (layers 2 and 3) gives 3.
        int bitwise = (int)Mathf.Log(layerMaskValue, 2);
        // A mask with bit 31 set is negative as an int and has no real logarithm; a cast result of
        // int.MinValue is mapped to layer 31.
        if (bitwise == int.MinValue)
        {
            return 31;
        }
        return bitwise;
    }

    public static int ToLayer(this Layer layerMaskValue)
    {
        return ToLayer((int)layerMaskValue);
    }

    public static int ToLayerMask(this int layerIndex)
    {
        return (int)Mathf.Pow(2, layerIndex);
    }

    public static int GetLayerMask(this GameObject go)
    {
        return (int)Mathf.Pow(2, go.layer);
    }

    public static string[] MaskToNames(this LayerMask original)
    {
        var output = new List<string>();

        // All 32 bits are scanned in ascending order, and bits whose layer has no name are
        // skipped, so unnamed slots never appear in the output.
        for (var i = 0; i < 32; ++i)
        {
            var shifted = 1 << i;
            if ((original & shifted) == shifted)
            {
                var layerName = LayerMask.LayerToName(i);

                if (!string.IsNullOrEmpty(layerName))
                {
                    output.Add(layerName);
                }
            }
        }
        return output.ToArray();
    }

    public static string MaskToString(this LayerMask original)
    {
        return original.MaskToString(", ");
    }

    public static string MaskToString(this LayerMask original, string delimiter)
    {
        return string.Join(delimiter, original.MaskToNames());
    }

    public static LayerMask SetLayer(int value)
    {
        return (LayerMask)(1 << value);
    }

    public static LayerMask SetLayer(string value)
    {
        return (LayerMask)(1 << LayerMask.NameToLayer(value));
    }

    public static LayerMask AddLayer(this LayerMask mask, int value)
    {
        return (LayerMask)BitMask.Add((int)mask, 1 << value);
    }

    public static LayerMask AddLayerMask(this LayerMask mask, LayerMask value)
    {
        return (LayerMask)BitMask.Add((int)mask, (int)value);
    }

    public static LayerMask AddLayer(this LayerMask mask, string value)
    {
        return (LayerMask)BitMask.Add((int)mask, 1 << LayerMask.NameToLayer(value));
    }

    public static LayerMask RemoveLayer(this LayerMask mask, int value)
    {
        return (LayerMask)BitMask.Remove((int)mask, 1 << value);
    }

    public static LayerMask RemoveLayer(this LayerMask mask, string value)
    {
        return (LayerMask)BitMask.Remove((int)mask, 1 << LayerMask.NameToLayer(value));
    }
}

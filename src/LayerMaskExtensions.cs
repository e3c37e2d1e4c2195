/*
 * Tests the layer's bit: layer 3 checks mask bit 0b1000.
 */
using UnityEngine;

public static class LayerMaskExtensions
{
    public static bool ContainsLayer(this LayerMask mask, int layer)
    {
        return (mask.value & (1 << layer)) != 0;
    }
}

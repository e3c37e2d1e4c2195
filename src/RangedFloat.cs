/*
 * A serializable min and max pair that maps a 0 to 1 fraction into the range, draws a uniform
 * random value from it, or clamps a value to it.
 */
using System;
using UnityEngine;

[Serializable]
public struct RangedFloat
{
    public float minValue;
    public float maxValue;

    public float Lerp(float t)
    {
        return Mathf.Lerp(this.minValue, this.maxValue, t);
    }

    public float Random()
    {
        return this.Lerp(UnityEngine.Random.value);
    }

    public float Clamp(float value)
    {
        return Mathf.Clamp(value, this.minValue, this.maxValue);
    }
}

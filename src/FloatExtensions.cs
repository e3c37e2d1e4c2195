using UnityEngine;

public static class FloatExtensions
{
    /// <summary>
    /// Wraps an Euler angle into -180..180 (Unity reads them as 0..360), then clamps it to
    /// min..max.
    /// </summary>
    public static float ClampAngle(this float angle, float min, float max)
    {
        angle %= 360f;
        if (angle > 180f)
        {
            angle -= 360f;
        }
        else if (angle < -180f)
        {
            angle += 360f;
        }
        return Mathf.Clamp(angle, min, max);
    }
}

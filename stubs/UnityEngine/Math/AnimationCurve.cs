// Stand-in for UnityEngine's AnimationCurve and Keyframe (the members the game's scripts call).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
            inTangent = 0f;
            outTangent = 0f;
        }
    }

    /// <summary>
    /// Keys in time order; in JSON {"keys": [{"time": 0, "value": 0}, ...]}. Evaluate interpolates
    /// linearly between neighbouring keys (tangents are kept but not used) and holds the first and
    /// last values outside the keys' range, like Unity's default clamp wrap mode.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve()
        {
            keys = new Keyframe[0];
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe next = keys[i];
                if (time <= next.time)
                {
                    Keyframe prev = keys[i - 1];
                    float span = next.time - prev.time;
                    return span > 0f ? prev.value + (next.value - prev.value) * ((time - prev.time) / span) : next.value;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }
}

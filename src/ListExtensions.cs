/*
 * Picks a random element; Range's int upper bound is exclusive.
 */
using System.Collections.Generic;

public static class ListExtensions
{
    public static T RandomValue<T>(this List<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
}

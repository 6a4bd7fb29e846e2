/*
 * Thin wrapper over Unity's Random; the int Range excludes _max, so Range(0, 6) yields 0 to 5.
 */
using UnityEngine;

namespace DOMINO
{
    public static class RandomGenerator
    {
        public static float Get()
        {
            return Random.value;
        }

        public static int Range(int _min, int _max)
        {
            return Random.Range(_min, _max);
        }
    }
}

using UnityEngine;

namespace DOMINO
{
    public static class RandomGenerator
    {
        public static float Get()
        {
            return Random.value;
        }

        public static int Range(int _i1, int _i2)
        {
            return Random.Range(_i1, _i2);
        }
    }
}

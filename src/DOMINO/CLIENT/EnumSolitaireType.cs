/*
 * Lists solitaire types as serializable values; PYRAMID is the only type, so COUNT equals 1.
 */
using System;

namespace DOMINO.CLIENT
{
    [Serializable]
    public enum EnumSolitaireType : Int32
    {
        PYRAMID = 0,
        COUNT
    }
}

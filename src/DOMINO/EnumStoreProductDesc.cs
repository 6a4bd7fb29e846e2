/*
 * Numbers store products as serializable Int32 values, with the VIP products and the chip products
 * each enclosed by START and END markers.
 */
using System;

namespace DOMINO
{
    [Serializable]
    public enum EnumStoreProductDesc : Int32
    {
        VIP_START = 0,
        VIP_1_0,
        VIP_1_1,
        VIP_1_2,
        VIP_1_3,
        VIP_1_4,
        VIP_1_5,
        VIP_3_0,
        VIP_3_1,
        VIP_3_2,
        VIP_3_3,
        VIP_3_4,
        VIP_3_5,
        VIP_6_0,
        VIP_6_1,
        VIP_6_2,
        VIP_6_3,
        VIP_6_4,
        VIP_6_5,
        VIP_12_0,
        VIP_12_1,
        VIP_12_2,
        VIP_12_3,
        VIP_12_4,
        VIP_12_5,
        VIP_END,

        /// <summary>
        /// CHIPS_START follows VIP_END, so it is 26 and CHIPS_1000 is 27; each range's real
        /// products lie strictly between its START and END.
        /// </summary>
        CHIPS_START,
        CHIPS_1000,
        CHIPS_3000,
        CHIPS_5000,
        CHIPS_10000,
        CHIPS_END,

        /// <summary>
        /// NONE is set explicitly to -1, which puts it outside both ranges.
        /// </summary>
        NONE = -1,
    }
}

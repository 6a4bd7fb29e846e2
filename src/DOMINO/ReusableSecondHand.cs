/*
 * Identified base that also stores its slot in a ReusableSecondHandList.
 */
using UnityEngine;

namespace DOMINO
{
    public abstract class ReusableSecondHand : Identified
    {
        public int IdInSecondArray;
    }
}

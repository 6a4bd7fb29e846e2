/*
 * Occupyable that also stores its slot in an OccupyableSecondHandList.
 */
using UnityEngine;

namespace DOMINO
{
    public abstract class OccupyableSecondHand : Occupyable
    {
        public int IdInSecondArray;
    }
}

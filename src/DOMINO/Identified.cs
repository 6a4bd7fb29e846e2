/*
 * Abstract bases that store the IIdentified slot index and, for Occupyable, the flag
 * OccupyableList uses to mark objects handed out.
 */
using UnityEngine;

namespace DOMINO
{
    public abstract class Identified : IIdentified
    {
        public int mIdInArray;

        public int IdInArray
        {
            get { return mIdInArray; }
            set { mIdInArray = value; }
        }

        public abstract void Clear();
    }

    public abstract class Occupyable : Identified
    {
        public bool IsOccupied;
    }
}

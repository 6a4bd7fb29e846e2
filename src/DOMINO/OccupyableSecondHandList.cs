/*
 * Keeps references to OccupyableSecondHand objects packed in the first Count slots of a list, each
 * object's IdInSecondArray naming its slot, so Remove can fill a gap with the last entry in
 * constant time. Slots past Count are null or left for Add to reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DOMINO
{
    public class OccupyableSecondHandList <T> where T : OccupyableSecondHand
    {
        public delegate void ResetCallBack(T _obj);

        protected int mFirstFreeIndex;
        protected List<T> mObjects = new List<T>();

        public int Count { get { return mFirstFreeIndex; } }
        public int Capacity { get { return mObjects.Count; } }

        public OccupyableSecondHandList()
        {
        }

        public void Clear()
        {
            mObjects.Clear();
            mFirstFreeIndex = 0;
        }

        /// <summary>
        /// Nulls the used slots but keeps the list's length, so Capacity stays and Add refills
        /// slots in place.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < mFirstFreeIndex; i++)
            {
                mObjects[i] = null;
            }
            mFirstFreeIndex = 0;
        }

        public void Reset(ResetCallBack _callBack)
        {
            for (int i = 0; i < mFirstFreeIndex; i++)
            {
                _callBack(mObjects[i]);
                mObjects[i] = null;
            }
            mFirstFreeIndex = 0;
        }

        public void ResetWithNull()
        {
            if(mFirstFreeIndex > 0)
            {
                for (int i = 0; i < mFirstFreeIndex; i++)
                {
                    mObjects[i] = null;
                }
                mFirstFreeIndex = 0;
            }
        }

        public T this[int _index]
        {
            get { return _index < mObjects.Count? mObjects[_index]: null; }
        }

        public void Add(T _obj)
        {
            // The stored index must match the slot, because Remove relies on it.
            _obj.IdInSecondArray = mFirstFreeIndex;
            if (mFirstFreeIndex < mObjects.Count)
            {
                mObjects[mFirstFreeIndex] = _obj;
            }
            else
            {
                mObjects.Add(_obj);
            }
            mFirstFreeIndex++;
        }

        public void Remove(T _obj)
        {
            // The object must currently be in this list; its stored index is used without a check.
            int lastOccupiedIndex = mFirstFreeIndex - 1;
            // Swap removal: with A, B, C at 0, 1, 2, removing A moves C to slot 0, sets its index
            // to 0 and nulls slot 2, so order is not kept.
            if(_obj.IdInSecondArray < lastOccupiedIndex)
            {
                mObjects[_obj.IdInSecondArray] = mObjects[lastOccupiedIndex];
                mObjects[_obj.IdInSecondArray].IdInSecondArray = _obj.IdInSecondArray;
                mObjects[lastOccupiedIndex] = null;
            }
            else
            {
                mObjects[_obj.IdInSecondArray] = null;
            }
            mFirstFreeIndex--;
        }

        public void Set(T _obj, int _index)
        {
            // Indices at or past Count are ignored, and the new object's IdInSecondArray is not
            // updated.
            if(_index < mFirstFreeIndex)
            {
                mObjects[_index] = _obj;
            }
        }

        public T GetLast()
        {
            // Needs Count above zero, otherwise the index is -1 and the List throws.
            return mObjects[mFirstFreeIndex - 1];
        }
    }
}

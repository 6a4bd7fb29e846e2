/*
 * Object pool whose first Count entries are in use and the rest are cleared objects kept for
 * reuse; GetFree takes the next spare or creates one, and Remove swaps the removed object to the
 * end of the used part.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DOMINO
{
    public class ReusableList <T> where T : IIdentified, new()
    {
        public delegate T CreationDelegate();

        protected int mObjectsCount;
        protected List<T> mObjects = new List<T>();
        private CreationDelegate mCreation;

        public int Count { get { return mObjectsCount; } }
        public int Capacity { get { return mObjects.Count; } }

        public ReusableList()
        {
            mCreation = null;
        }

        /// <summary>
        /// Objects come from _creation when it is given, otherwise from the parameterless
        /// constructor.
        /// </summary>
        public ReusableList(CreationDelegate _creation = null)
        {
            mCreation = _creation;
        }

        public void Clear()
        {
            for (int i = 0; i < mObjectsCount; i++)
            {
                mObjects[i].Clear();
            }
            mObjects.Clear();
            mObjectsCount = 0;
        }

        public void Reset()
        {
            for (int i = 0; i < mObjectsCount; i++)
            {
                mObjects[i].Clear();
            }
            mObjectsCount = 0;
        }

        public T Last()
        {
            if (mObjectsCount == 0)
            {
                // With no objects in use this returns default(T), which is null for reference
                // types.
                return default(T);
            }
            return mObjects[mObjectsCount - 1];
        }

        public T this[int _index]
        {
            // Not checked against Count, so indices from Count to Capacity minus one reach spare
            // objects.
            get { return mObjects[_index]; }
        }

        public T GetFree()
        {
            if (mObjectsCount < mObjects.Count)
            {
                // A reused object keeps its IdInArray, which Remove keeps equal to its slot.
                return mObjects[mObjectsCount++];
            }

            T obj = (mCreation == null ? new T() : mCreation());
            obj.IdInArray = mObjectsCount;
            mObjects.Add(obj);
            mObjectsCount++;
            return obj;
        }

        public void Remove(T _obj)
        {
            _obj.Clear();

            int removeIdInArray = _obj.IdInArray;
            // With A, B, C in use at 0, 1, 2, removing A puts C at 0 with index 0 and A at 2, so
            // the next GetFree returns A; removing the last used object only shrinks Count.
            if (removeIdInArray < mObjectsCount - 1)
            {
                _obj.IdInArray = mObjectsCount - 1;
                T restObj = mObjects[_obj.IdInArray];
                mObjects[removeIdInArray] = restObj;
                restObj.IdInArray = removeIdInArray;
                mObjects[_obj.IdInArray] = _obj;
            }
            mObjectsCount--;
        }
    }
}

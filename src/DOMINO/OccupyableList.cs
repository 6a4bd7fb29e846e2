/*
 * Pools Occupyable objects that stay in the list once created; GetFree hands out a free one or
 * appends a new one, and Remove only marks an object free, with a cursor remembering where a free
 * slot may be found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DOMINO
{
    public class OccupyableList <T> where T : Occupyable, new()
    {
        /// <summary>
        /// Slot that may hold a free object; GetFree checks it before appending.
        /// </summary>
        protected int mCurObjectId;
        protected List<T> mObjects = new List<T>();

        public int Capacity { get { return mObjects.Count; } }

        public OccupyableList()
        {
        }

        public void Clear()
        {
            T obj;
            for (int i = 0; i < mObjects.Count; i++)
            {
                obj = mObjects[i];
                if (obj.IsOccupied)
                {
                    obj.Clear();
                    obj.IsOccupied = false;
                }
            }
            // Unlike Reset, this drops the objects themselves, so later GetFree calls build new
            // ones.
            mObjects.Clear();
            mCurObjectId = 0;
        }

        public void Reset()
        {
            T obj;
            for (int i = 0; i < mObjects.Count; i++)
            {
                obj = mObjects[i];
                if (obj.IsOccupied)
                {
                    obj.Clear();
                    obj.IsOccupied = false;
                }
            }
            mCurObjectId = 0;
        }

        /// <summary>
        /// Returns null for an index at or past Capacity instead of throwing.
        /// </summary>
        public T this [int _index]
        {
            get { return _index < mObjects.Count ? mObjects[_index] : null; }
        }

        public T GetFree()
        {
            T obj;
            if (mCurObjectId < mObjects.Count)
            {
                obj = mObjects[mCurObjectId];
                // If the cursor's object is taken, a new object is appended and the cursor stays
                // put; other free slots are not searched.
                if (obj.IsOccupied)
                {
                    obj = new T();
                    obj.IdInArray = mObjects.Count;
                    mObjects.Add(obj);
                }
                else
                {
                    mCurObjectId++;
                }
            }
            else
            {
                // Past the end the cursor wraps to 0, but this call still appends a new object.
                mCurObjectId = 0;
                obj = new T();
                obj.IdInArray = mObjects.Count;
                mObjects.Add(obj);
            }
            obj.IsOccupied = true;
            return obj;
        }

        public void Remove(T _obj)
        {
            _obj.Clear();

            _obj.IsOccupied = false;
            // The cursor moves to the removed object only when its own slot is taken or past the
            // end: with three occupied objects and the cursor at 3, removing index 1 sets it to 1,
            // and the next GetFree returns that object.
            if (mCurObjectId < mObjects.Count)
            {
                if (mObjects[mCurObjectId].IsOccupied)
                {
                    mCurObjectId = _obj.IdInArray;
                }
            }
            else
            {
                mCurObjectId = _obj.IdInArray;
            }
        }
    }
}

// Stand-in for the Unity engine: Transform and RectTransform, the object hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition;
		internal Quaternion mLocalRotation = Quaternion.identity;
		internal Vector3 mLocalScale = Vector3.one;

		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get { return mParent == null ? this : mParent.root; }
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		public Transform GetChild(int _index)
		{
			return mChildren[_index];
		}

		public IEnumerator GetEnumerator()
		{
			return mChildren.ToArray().GetEnumerator();
		}

		public void SetParent(Transform _parent)
		{
			SetParent(_parent, true);
		}

		/// <summary>
		/// _worldPositionStays is ignored, so the local position, rotation and scale are kept and
		/// the world position moves with the new parent; Unity does that only for false.
		/// </summary>
		public void SetParent(Transform _parent, bool _worldPositionStays)
		{
			if (mParent != null)
				mParent.mChildren.Remove(this);
			else
				EngineLoop.sRoots.Remove(gameObject);
			mParent = _parent;
			if (_parent != null)
				_parent.mChildren.Add(this);
			else if (!gameObject.mIsAsset)
				EngineLoop.sRoots.Add(gameObject);
			gameObject.RefreshActivation();
		}

		public int GetSiblingIndex()
		{
			return mParent == null ? 0 : mParent.mChildren.IndexOf(this);
		}

		public void SetSiblingIndex(int _index)
		{
			if (mParent == null)
				return;
			mParent.mChildren.Remove(this);
			mParent.mChildren.Insert(Mathf.Clamp(_index, 0, mParent.mChildren.Count), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		//------------------------------------------------------------------------------

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		public Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 _point)
		{
			return position + rotation * Vector3.Scale(lossyScale, _point);
		}

		public Vector3 InverseTransformPoint(Vector3 _point)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (_point - position);
			Vector3 scale = lossyScale;
			return new Vector3(scale.x == 0 ? 0 : local.x / scale.x, scale.y == 0 ? 0 : local.y / scale.y, scale.z == 0 ? 0 : local.z / scale.z);
		}
	}

	//------------------------------------------------------------------------------

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		public Vector2 anchorMin;
		public Vector2 anchorMax;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);

		public Rect rect
		{
			get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
		}

		public void GetWorldCorners(Vector3[] _corners)
		{
			// These corners ignore rotation and scale, and they add anchoredPosition on top of
			// position, where Unity's position already includes it.
			Vector3 p = position + new Vector3(anchoredPosition.x, anchoredPosition.y, 0);
			Rect r = rect;
			_corners[0] = p + new Vector3(r.xMin, r.yMin, 0);
			_corners[1] = p + new Vector3(r.xMin, r.yMax, 0);
			_corners[2] = p + new Vector3(r.xMax, r.yMax, 0);
			_corners[3] = p + new Vector3(r.xMax, r.yMin, 0);
		}
	}
}

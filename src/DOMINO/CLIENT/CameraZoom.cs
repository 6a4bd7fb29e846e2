/*
 * Turns one-finger drags into camera pans over the ground plane and two-finger pinches into
 * field-of-view zoom, and it only does this on devices that support touch. StartWork resets the
 * camera and copies the scene's pan limits. ZoomCamera widens or narrows the active limits in
 * proportion to how far the view is zoomed in, and PanCamera clamps every move to them, so at the
 * starting field of view the camera stays at its start position. HandleTouch tracks which fingers
 * began a gesture through a bit set plus finger ids, and starts over whenever those fingers
 * change.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
	[RequireComponent(typeof(Camera))]
	public class CameraZoom : MonoBehaviour
	{
		#region var
		/// <summary>
		/// Set in Awake; if several cameras carry this component, the last one to wake is kept.
		/// </summary>
		public static CameraZoom Instance;

		public float PanZoomSpeed = 20.0f;
		
		/// <summary>
		/// Degrees of field of view per pixel of change in the distance between the two fingers.
		/// </summary>
		public float ZoomSpeedTouch = 0.05f;
		
		public float ZoomSpeedMouse = 20.0f;

		/// <summary>
		/// Lower limit for the field of view; the upper limit is the starting field of view.
		/// </summary>
		public float mFovMin = 20.0f;

		private Vector3 mOriginPos;
		/// <summary>
		/// Scene pan limits as (min, max) offsets from the start position; the full range applies
		/// only if the field of view reached zero.
		/// </summary>
		private Vector2 mBoundX = Vector2.zero;
		private Vector2 mBoundZ = Vector2.zero;
		/// <summary>
		/// Limits PanCamera actually applies; they stay zero until the first zoom.
		/// </summary>
		private Vector2 mCurBoundX = Vector2.zero; 
		private Vector2 mCurBoundZ = Vector2.zero; 

		private float mFovOrigin;
		/// <summary>
		/// Reciprocal of the starting field of view, so ZoomCamera can multiply instead of divide.
		/// </summary>
		private float mFovOriginParam;
		private Camera mCamera;

		private Vector2 mLastPanPosition;
		private int mPanFingerId0 = -1; // Touch mode only

		private const int TOUCH_PHASE_FIRST_INIT = 1;
		private const int TOUCH_PHASE_SECOND_INIT = 2;
		/// <summary>
		/// Bit set of the TOUCH_PHASE_* flags: first finger recorded, second finger recorded.
		/// </summary>
		private int mTouchPhase = 0; // Touch mode only

		private float mPrevZoomDistance = 0.0f;
		private int mPanFingerId1 = -1;

		private Vector2 mScreenCenterOrigin;
		#endregion

		#region construct

		private void Awake()
		{
			Instance = this;
			mCamera = GetComponent<Camera>();
			mOriginPos = transform.position;
			mFovOrigin = mCamera.fieldOfView;
			mFovOriginParam = 1.0f / mFovOrigin;

			// Captured once here; ZoomCamera measures the pinch center against this point.
			mScreenCenterOrigin = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

			// Off until StartWork, so Update does nothing before then.
			enabled = false;
		}

		/// <summary>
		/// Call after the camera's field of view changes, so the zoom limit and ratio use the new
		/// value as origin.
		/// </summary>
		public void Init()
		{
			mFovOrigin = mCamera.fieldOfView;
			mFovOriginParam = 1.0f / mFovOrigin;
		}

		public void StartWork(GameScene _gameScene)
		{
			enabled = true;

			transform.position = mOriginPos;
			mCamera.fieldOfView = mFovOrigin;
			mBoundX = _gameScene.mBoundX;
			mBoundZ = _gameScene.mBoundZ;

			// Zero limits pin the camera to mOriginPos in x and z until a zoom widens them.
			mCurBoundX = Vector2.zero;
			mCurBoundZ = Vector2.zero;
		}

		public void EndWork()
		{
			enabled = false;
		}
		#endregion

		#region Unity events
		private void Update()
		{
			if (Input.touchSupported) { HandleTouch(); }
		}
		#endregion

		#region private methods

		private void HandleTouch()
		{
			switch (Input.touchCount)
			{
				case 1: // Panning
					Touch touch = Input.GetTouch(0);

					if (touch.phase == TouchPhase.Ended ||
						touch.phase == TouchPhase.Canceled)
					{
						mTouchPhase = 0; mPanFingerId0 = -1;
						return;
					}

					// A finger is already tracked, so the camera pans only while that same finger
					// moves; a different id resets the state, and the next frame starts a new
					// gesture.
					if ((mTouchPhase & TOUCH_PHASE_FIRST_INIT) == TOUCH_PHASE_FIRST_INIT)
					{
						if (touch.fingerId != mPanFingerId0)
						{
							mPanFingerId0 = -1;
							mTouchPhase = 0;
							break;
						}

						if (touch.phase == TouchPhase.Moved)
						{
							// Previous minus current, so the view moves opposite to the finger's
							// motion.
							PanCamera(mLastPanPosition - touch.position); 
							mLastPanPosition = touch.position;
						}
					}else
					{
						// The first frame of a drag only records the start point; no pan happens
						// yet.
						mLastPanPosition = touch.position;

						//---
						mPanFingerId0 = touch.fingerId;
						mTouchPhase |= TOUCH_PHASE_FIRST_INIT; 
					}
					break;
				case 2: // Zooming
					Touch t0 = Input.GetTouch(0);
					Touch t1 = Input.GetTouch(1);
					
					if (t0.phase == TouchPhase.Ended ||
						t0.phase == TouchPhase.Canceled ||
						t1.phase == TouchPhase.Ended ||
						t1.phase == TouchPhase.Canceled)
					{
						mTouchPhase = 0; mPanFingerId0 = -1; mPanFingerId1 = -1;
						return;
					}

					// Both fingers are known; zoom happens only while both ids still match.
					if ((mTouchPhase & TOUCH_PHASE_SECOND_INIT) == TOUCH_PHASE_SECOND_INIT)
					{
						if (t0.fingerId != mPanFingerId0 ||
							t1.fingerId != mPanFingerId1)
						{
							mPanFingerId0 = -1;
							mPanFingerId1 = -1;
							mTouchPhase = 0;
							break;
						}

						if (t0.phase == TouchPhase.Moved ||
							t1.phase == TouchPhase.Moved)
						{
							Vector2 p0 = t0.position;
							Vector2 p1 = t1.position;

							float curDistance = Vector2.Distance(p0, p1);
							// Example: the fingers were 300 px apart last frame and are 320 px
							// apart now, so the offset is 20, and 20 × 0.05 narrows the view by 1
							// degree.
							float offset = curDistance - mPrevZoomDistance;
							// p0 becomes the midpoint of the two touches.
							p0 += (p1 - p0) * 0.5f;
							ZoomCamera(offset * ZoomSpeedTouch, p0);
							
							mPrevZoomDistance = curDistance; 
						}
					}else if ((mTouchPhase & TOUCH_PHASE_FIRST_INIT) == TOUCH_PHASE_FIRST_INIT)
					{
						// One finger was already tracking. The second finger is adopted only if
						// touch 0 is still that finger, and the start distance is stored so the
						// first zoom step is relative to it.
						if (t0.fingerId != mPanFingerId0)
						{
							mPanFingerId0 = -1;
							mPanFingerId1 = -1;
							mTouchPhase = 0;
							break;
						}
						//---
						mPanFingerId1 = t1.fingerId;

						mPrevZoomDistance = Vector2.Distance(t0.position, t1.position);
						mTouchPhase |= TOUCH_PHASE_SECOND_INIT; 
					}else
					{
						// Two fingers landed in the same frame: the first is recorded now and the
						// second on the next frame.
						mLastPanPosition = t0.position;
						mPanFingerId0 = t0.fingerId;
						mTouchPhase |= TOUCH_PHASE_FIRST_INIT;
					}
					break;
				default:
					// No touches, or three or more, cancel any gesture.
					mTouchPhase = 0;
					mPanFingerId0 = -1;
					mPanFingerId1 = -1;
					break;
			}
		}

		private void PanCamera(Vector2 dir)
		{
			// Converts the pixel delta to viewport fractions; screen y becomes world z and the
			// height is left unchanged.
			Vector3 offset = mCamera.ScreenToViewportPoint(dir); 
			offset.z = offset.y; offset.y = 0.0f;

			Vector3 center = transform.position;
			// Works as an offset from the start position, clamped on each axis to the current
			// limits.
			Vector3 newDirection = center + offset - mOriginPos;
			newDirection.x = Mathf.Clamp(newDirection.x, mCurBoundX.x, mCurBoundX.y);
			newDirection.z = Mathf.Clamp(newDirection.z, mCurBoundZ.x, mCurBoundZ.y);
			
			newDirection.y = 0.0f;
			center = mOriginPos + newDirection;
			transform.position = center;
		}

		private void ZoomCamera(float offset, Vector2 _center)
		{
			if (Mathf.Abs(offset) < float.Epsilon) { return; }
			
			float newFov = mCamera.fieldOfView - offset;
			newFov = Mathf.Clamp(newFov, mFovMin, mFovOrigin);

			mCamera.fieldOfView = newFov;
			// Reused as the zoom ratio. Example: origin 60 and new 40 give 1 - 40/60 ≈ 0.33, so a
			// third of the scene limits; at 60 the ratio is 0.
			newFov = 1.0f - (newFov * mFovOriginParam);

			mCurBoundX = mBoundX * newFov;
			mCurBoundZ = mBoundZ * newFov;

			// Builds a vector from the screen center toward the pinch center, PanZoomSpeed pixels
			// long; at the exact center, Normalize yields zero. The PanCamera call also re-clamps
			// the position after the limits shrink when zooming out.
			_center -= mScreenCenterOrigin; _center.Normalize();
			_center *=  PanZoomSpeed;
			PanCamera(_center);
		}
		#endregion

		
	}
}

/*
 * Slides a text panel between a hidden and a shown anchored position, shows one message at a time,
 * queues messages that arrive while it is busy, and can cycle through a shuffled list of localized
 * tips. The public methods only set flags and timestamps. Update drives every slide against the
 * GameManager clocks and starts the next message or tip when a hide finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace DOMINO.CLIENT
{
	public class GuiInfoPanel : MonoBehaviour
	{
		private int mTandTCounter = 0;
		public Text mText = null;
		public Vector2 mHidePos;
		public Vector2 mShowPos;
		public float mAnimateTime;

		private bool mIsShow = false;
		private bool mIsShowTandT = false;
		/// <summary>
		/// End time of the running slide, in GameManager seconds; 0 means no slide is in progress.
		/// </summary>
		private float mTime = 0.0f;
		/// <summary>
		/// Auto-hide deadline in GameManager milliseconds; 0 means none is set.
		/// </summary>
		private long mShowTime = 0;
		private RectTransform mTransform;

		private Queue<string> mNextShows = new Queue<string>();

		private static EnumGuiId[] sTandTIds = new EnumGuiId[] 
		{
			EnumGuiId.INVITE_FRIENDS_READY,
            EnumGuiId.TOURNAMENT_SCORE,
            EnumGuiId.TICKETS_ADD,
            EnumGuiId.TICKETS_ADD_VIP,
            EnumGuiId.VISIT_STORE,

            EnumGuiId.T_AND_T_1,
			EnumGuiId.T_AND_T_2,
			EnumGuiId.T_AND_T_3,
			EnumGuiId.T_AND_T_4,
			EnumGuiId.T_AND_T_5,
			EnumGuiId.T_AND_T_6,
			EnumGuiId.T_AND_T_7,
			EnumGuiId.T_AND_T_8,
			EnumGuiId.T_AND_T_9,
			EnumGuiId.T_AND_T_10,
			EnumGuiId.T_AND_T_11,
			EnumGuiId.T_AND_T_12,
			EnumGuiId.T_AND_T_13,
			EnumGuiId.T_AND_T_14,
			EnumGuiId.T_AND_T_15,
			EnumGuiId.T_AND_T_16,
			EnumGuiId.T_AND_T_17,
			EnumGuiId.T_AND_T_18,
		};
		/// <summary>
		/// Shuffled copy of sTandTIds for the current run; mTandTCounter indexes the next tip.
		/// </summary>
		private EnumGuiId[] mTandTIds = new EnumGuiId[sTandTIds.Length];

		private void Start()
		{
			mTransform = GetComponent<RectTransform>();
			mIsShow = false;
			mIsShowTandT = false;
			mTime = 0.0f;
			mShowTime = 0;
			mTransform.anchoredPosition = mHidePos;
		}

		private void Update()
		{
			if (mTime > 0.0f)
			{
				if (mTime < GameManager.sSeconds)
				{
					mTransform.anchoredPosition = mIsShow ? mShowPos : mHidePos;
					mTime = 0.0f;
					if (mIsShow)
					{
						// The show slide has finished, so arm auto-hide: 15 s for a tip, 10 s for
						// a message.
						mShowTime = GameManager.sMilliseconds + (mIsShowTandT ? 15000 : 10000);
					}
					else if (mIsShowTandT && mNextShows.Count == 0)
					{
						// The hide has finished and nothing is queued, so show the next tip, or
						// leave tip mode once all have been shown.
						if (mTandTCounter < sTandTIds.Length)
						{
							mIsShow = true;
							mTime = GameManager.sSeconds + mAnimateTime;
							mText.text = LocalizeManager.GetGuiText(mTandTIds[mTandTCounter++]);
						}
						else
						{
							mIsShowTandT = false;
						}
					}
					else if (mNextShows.Count > 0)
					{
						// Show calls HideTandT, so a queued message ends a running tip sequence.
						Show(mNextShows.Dequeue());
					}
					else if (mIsShowTandT)
					{
						mShowTime = 0;
						mIsShow = true;
						mTime = GameManager.sSeconds + mAnimateTime;
						mText.text = LocalizeManager.GetGuiText(mTandTIds[mTandTCounter++]);
					}
				}
				else
				{
					// Counts down from mAnimateTime to 0, and Lerp clamps it to 0..1. With
					// mAnimateTime 2, the panel holds still for the first second and then moves.
					float lPercent = mTime - GameManager.sSeconds;
					mTransform.anchoredPosition = mIsShow ? Vector2.Lerp(mShowPos, mHidePos, lPercent) : 
						Vector2.Lerp(mHidePos, mShowPos, lPercent);
				}
			}

			if (mShowTime > 0 && mShowTime < GameManager.sMilliseconds)
			{
				mIsShow = false;
				mTime = GameManager.sSeconds + mAnimateTime;
				mShowTime = 0;
			}
		}

		public void HideCurInfo()
		{
			if (mIsShow)
			{
				mIsShow = false;
				mTime = GameManager.sSeconds + mAnimateTime;
			}
		}

		public void Reset()
		{
			HideTandT();

			mNextShows.Clear();

			if (mIsShow || mTime > 0.0f)
			{
				mIsShow = false;
				mTime = GameManager.sSeconds + mAnimateTime;
			}
		}

		public void Show(string _text)
		{
			HideTandT();

			// While the panel is shown or sliding, the text is queued, and Update shows it after a
			// hide finishes.
			if (mIsShow || mTime > 0.0f)
			{
				mNextShows.Enqueue(_text);
				return;
			}

			mIsShow = true;
			mTime = GameManager.sSeconds + mAnimateTime;
			mText.text = _text;
		}

		public void ShowTandT()
		{
			if (mIsShowTandT)
			{
				return;
			}

			for (int i = 0; i < sTandTIds.Length; ++i)
			{
				mTandTIds[i] = sTandTIds[i];
			}

			// Shuffles by swapping each slot with a random slot at or after it.
			for (int i = 0; i < sTandTIds.Length; ++i)
			{
				int j = RandomGenerator.Range(i, sTandTIds.Length);
				EnumGuiId lSwap = mTandTIds[i];
				mTandTIds[i] = mTandTIds[j];
				mTandTIds[j] = lSwap;
			}

			mTandTCounter = 0;

			mIsShowTandT = true;
			// If the panel is busy, the first tip waits until the current hide ends.
			if (mIsShow || mTime > 0.0f)
			{
				return;
			}

			mShowTime = 0;
			mIsShow = true;
			mTime = GameManager.sSeconds + mAnimateTime;
			mText.text = LocalizeManager.GetGuiText(mTandTIds[mTandTCounter++]);
		}

		public void HideTandT()
		{
			if (!mIsShowTandT)
			{
				return;
			}

			mIsShowTandT = false;
			if (mIsShow)
			{
				mIsShow = false;
				mTime = GameManager.sSeconds + mAnimateTime;
			}
		}
	}
}

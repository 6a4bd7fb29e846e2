/*
 * Keeps a fixed array of event widgets and an mHasEvents indicator that is shown when any event is
 * active. Select refreshes every widget and then orders the visible ones on screen. Each reward or
 * game notification method invokes the widget at a fixed array position and sorts again only while
 * the page is selected. While the page is hidden, UpdateUnselected and the per-widget updates
 * refresh the indicator instead. Init must run first because it sets Instance and sizes
 * mSortedEvents.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
	public class GuiPageEvents : GuiPage
	{
		public static GuiPageEvents Instance = null;

		public GuiEvent[] mEvents;
		public GameObject mHasEvents;
		public Sprite mDisabledIcon;

		/// <summary>
		/// Scratch buffer sized to mEvents in Init; SortEvents fills its first entries with the
		/// visible events and reorders them in place.
		/// </summary>
		private GuiEvent[] mSortedEvents;

		/// <summary>
		/// True at startup and again after LoginComplete, so the next UpdateUnselected passes a
		/// reset request to every event once and then clears it.
		/// </summary>
		private bool mIsResetEvents = true;

		//---------------------------------------------------------------
		/// <summary>
		/// initialize at begin of game
		/// </summary>
		public override void Init()
		{
			Instance = this;

			mSortedEvents = new GuiEvent[mEvents.Length];

			//---Init events
			for (int i = 0; i < mEvents.Length; i++)
			{
				mEvents[i].gameObject.SetActive(false);
			}
			mHasEvents.SetActive(false);
			base.Init();
		}

		public sealed override bool HasInfo() { return true; }

		public sealed override string InfoAssetName() { return "page_events_"; }

		public void UpdateUnselected()
		{
			bool hasEvent = false;
			for (int i = 0; i < mEvents.Length; i++)
			{
				if (mEvents[i].UpdateUnselected(mIsResetEvents))
				{
					hasEvent = true;
				}
			}
			mIsResetEvents = false;
			mHasEvents.SetActive(hasEvent);
		}

		//---------------------------------------------------------------
		/// <summary>
		/// catch user keys press
		/// </summary>
		public sealed override void Update()
		{
			base.Update();
		}

		//---------------------------------------------------------------
		public override void Select(GuiPage _prevPage)
		{
			GuiManager.Instance.ResetInfoPanel();
			//---Select events
			for (int i = 0; i < mEvents.Length; i++)
			{
				mEvents[i].Select();
			}
			// Sorting runs after every event's Select, so it uses their refreshed active flags and
			// times.
			SortEvents();
			base.Select(_prevPage);
		}

		//---------------------------------------------------------------
		/// <summary>
		/// На первое место встает евент, который активен и наступит раньше всех
		/// Если активных нет - раньше всех наступит отключенный евет
		/// </summary>
		public void SortEvents()
		{
			int count = 0;
			GuiEvent ev, earlyEvent;
			bool hasEvent = false;
			// The first pass copies only visible events, so count can be smaller than
			// mEvents.Length, and it shows the indicator only if one of those events is active.
			for (int i = 0; i < mEvents.Length; i++)
			{
				ev = mEvents[i];
				if (ev.IsNotVisible())
				{
					continue;
				}
				if (ev.mIsActive)
				{
					hasEvent = true;
				}
				mSortedEvents[count++] = ev;
			}
			mHasEvents.SetActive(hasEvent);
			int index = 0;
			// Selection sort: each pass picks the best remaining event, swaps it into slot i and
			// moves its transform to sibling index i. An active event always beats an inactive
			// one, and the smaller mTime wins among actives. Among inactives, only a positive,
			// smaller mTime replaces the current pick. Example: active 30, inactive 5, active 10
			// are ordered active 10, active 30, inactive 5.
			for (int i = 0; i < count; i++)
			{
				index = -1;
				earlyEvent = null;
				for (int j = i; j < count; j++)
				{
					ev = mSortedEvents[j];
					if (ev.mIsActive)
					{
						if (earlyEvent == null || !earlyEvent.mIsActive || ev.mTime < earlyEvent.mTime)
						{
							index = j;
							earlyEvent = ev;
						}
					}
					else
					{
						if (earlyEvent == null || (!earlyEvent.mIsActive && ev.mTime > 0 && ev.mTime < earlyEvent.mTime))
						{
							index = j;
							earlyEvent = ev;
						}
					}
				}
				if (index < 0)
				{
					continue;
				}
				earlyEvent.transform.SetSiblingIndex(i);
				mSortedEvents[index] = mSortedEvents[i];
				mSortedEvents[i] = earlyEvent;
			}
		}

		public void LoginComplete()
		{
			mIsResetEvents = true;
		}

		public void GetDayChips()
		{
			// The widget at this position is told whether the page is shown, and the list is
			// sorted again only in that case; the same pattern repeats in the methods below.
			mEvents[0].Invoke(mIsSelected);
			if (mIsSelected)
			{
				SortEvents();
			}
		}

		public void RandomGamePlayed()
		{
			// Refreshes this widget with a reset request but does not sort or touch the indicator,
			// even while the page is selected.
			mEvents[2].UpdateUnselected(true);
		}

		public void GetLevelChips()
		{
			mEvents[1].Invoke(mIsSelected);
			if (mIsSelected)
			{
				SortEvents();
			}
		}

		public void LevelChipsReady()
		{
			mEvents[1].UpdateUnselected(true);
		}

		public void GetRandomGameChips()
		{
			mEvents[2].Invoke(mIsSelected);
			if (mIsSelected)
			{
				SortEvents();
			}
		}

		public void StartTournament()
		{
			mEvents[6].Invoke(mIsSelected);
			if (mIsSelected)
			{
				SortEvents();
			}
		}


		public void GetTickets()
		{
			mEvents[3].Invoke(mIsSelected);
			if (mIsSelected)
			{
				SortEvents();
			}
		}

		public void GetRewardLinkGoogle()
		{
			mEvents[4].Invoke(mIsSelected);
			if (mIsSelected)
			{
				SortEvents();
			}
		}

		public void GetRewardLinkVk()
		{
			mEvents[5].Invoke(mIsSelected);
			if (mIsSelected)
			{
				SortEvents();
			}
		}

		public void GetRewardLinkOk()
		{
			mEvents[8].Invoke(mIsSelected);
			if (mIsSelected)
			{
				SortEvents();
			}
		}

		public void GetRewardLinkFb()
		{
			mEvents[9].Invoke(mIsSelected);
			if (mIsSelected)
			{
				SortEvents();
			}
		}

		public void GetRewardInviteFriends()
		{
			mEvents[10].Invoke(mIsSelected); 
			if (mIsSelected)
			{
				SortEvents();
			}
		}

		public void CheckTournament()
		{
			if (mIsSelected)
			{
				SortEvents();
			}
			else
			{
				// While the page is hidden, a tournament update can only turn the indicator on.
				// Only UpdateUnselected or SortEvents turn it off again.
				if (mEvents[6].UpdateUnselected(true))
				{
					mHasEvents.SetActive(true);
				}
			}
		}

		public void OnSocialFriends(int _count)
		{
			((GuiEventInviteFriends)mEvents[10]).OnSocialFriends(_count);
		}

		public sealed override EnumGuiId GetTitleText() { return EnumGuiId.PAGE_EVENTS; }
	}
}

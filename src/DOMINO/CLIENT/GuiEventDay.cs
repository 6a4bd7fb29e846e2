/*
 * Base for lobby event rows whose reward becomes available at a moment on the
 * GameManager.sSecondsRelative clock, which each subclass gives through GetNeededTime. Select
 * decides visibility and calls Setup, which either enables the row or dims it and runs a countdown
 * to that moment. While the row is shown, Update polls the clock and re-enables the row once that
 * moment passes. UpdateUnselected makes the same check for rows that are not on screen and shows
 * the ready message. These methods share mTime, the availability moment, and mUpdateTime, the next
 * moment to re-check.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public abstract class GuiEventDay : GuiEvent
    {
        /// <summary>
        /// True only once the needed time is strictly behind the clock: with a needed time of 1000,
        /// the clock at 1001 gives true and the clock at 1000 still gives false.
        /// </summary>
        protected virtual bool IsInteractable()
        {
            return GetNeededTime() < GameManager.sSecondsRelative;
        }
        /// <summary>
        /// Visibility is checked first, so a hidden row runs none of the rest.
        /// UpdateUnselected(false) runs before Setup and may show the ready panel.
        /// </summary>
        public sealed override void Select()
        {
            if (IsNotVisible())
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            if (mReward != null)
                mReward.text = GetChipsCount();

            UpdateUnselected(false);

            Setup(IsInteractable());
        }

        protected virtual void Setup(bool _isInteractable)
        {
            // In the enabled branch the countdown is stopped and hidden, since there is nothing
            // left to wait for.
            if (_isInteractable)
            {
                mName.color = Color.white;
                if (mReward != null)
                    mReward.color = Color.white;

                if (mTimer != null)
                {
                    mTimer.mTimerText.color = Color.white;
                    mTimer.StopTimer();
                    mTimer.gameObject.SetActive(false);
                }

                mBg.interactable = true;
                mIcon.interactable = true;
                mGetButton.interactable = true;
                mGetText.gameObject.SetActive(true);
                mRewardButton.interactable = true;
            }
            else
            {
                mName.color = sTextDisabledColor;
                if (mReward != null)
                    mReward.color = sTextDisabledColor;

                // mTime is stored here so that Update knows when to stop returning early. The
                // timer gets the seconds left: a needed time of 5000 with the clock at 4400 starts
                // it at 600.
                mTime = GetNeededTime();
                if (mTimer != null)
                {
                    mTimer.mTimerText.color = sTextDisabledColor;
                    mTimer.StartTimer(mTime - GameManager.sSecondsRelative, true);
                    mTimer.gameObject.SetActive(true);
                }

                mBg.interactable = false;
                mIcon.interactable = false;
                mGetButton.interactable = false;
                mGetText.gameObject.SetActive(false);
                mRewardButton.interactable = false;
            }

            SetupRemind(_isInteractable);
        }

        /// <summary>
        /// Clears mIsActive, reloads mTime from the subclass and pushes the next check a day ahead.
        /// The row is redrawn only when it is the selected one.
        /// </summary>
        public sealed override void Invoke(bool _isSelected)
        {
            mIsActive = false;
            mTime = GetNeededTime();
            mUpdateTime = GameManager.sSecondsRelative + TimeConverter.SecondsInDay;

            if (_isSelected)
                Select();
        }

        /// <summary>
        /// Runs every frame but does nothing until mTime has passed, and then acts only once
        /// mUpdateTime has passed too.
        /// </summary>
        void Update()
        {
            if (mTime > GameManager.sSecondsRelative) return;

            if (mUpdateTime < GameManager.sSecondsRelative)
            {
                // If the event is ready, the next check is set a day away and the event list is
                // re-sorted. Otherwise the check is retried after 2 seconds.
                if (IsInteractable())
                {
                    mUpdateTime = GameManager.sSecondsRelative + TimeConverter.SecondsInDay;

                    Setup(true);
                    GuiPageEvents.Instance.SortEvents();
                }
                else
                {
                    mUpdateTime = GameManager.sSecondsRelative + 2;
                }
            }
        }

        /// <summary>
        /// Returns whether the row should remind the user. With _isReset it recomputes mIsActive
        /// and mIsRemind and zeroes mUpdateTime, so the time check below runs at once.
        /// </summary>
        public override bool UpdateUnselected(bool _isReset)
        {
            if (_isReset)
            {
                mUpdateTime = 0;
                mIsActive = IsInteractable();
                mIsRemind = IsRemind();
            }

            // A row that is inactive or does not remind reports false without touching the timers.
            if (!mIsActive || !mIsRemind) return false;

            if (mUpdateTime < GameManager.sSecondsRelative)
            {
                // A row that has become hidden is switched off and reports false.
                if (IsNotVisible())
                {
                    mIsActive = false;
                    return mIsActive;
                }

                mTime = GetNeededTime();
                // When ready, the next check is set a day away and the subclass's ready message is
                // shown. EnumGuiId.COUNT skips the panel.
                if (mTime < GameManager.sSecondsRelative)
                {
                    mUpdateTime = GameManager.sSecondsRelative + TimeConverter.SecondsInDay;

                    EnumGuiId readyMessage = GetReadyMessage();
                    if (readyMessage != EnumGuiId.COUNT)
                        GuiManager.Instance.ShowInfoPanel(readyMessage);

                    mIsActive = true;
                    return mIsActive;
                }

                // Not ready yet, so the row looks again after SECONDS_IN_MINUTE.
                mUpdateTime = GameManager.sSecondsRelative + SECONDS_IN_MINUTE;
            }

            return mIsActive;
        }

        /// <summary>
        /// Sends the claim only when a lobby connection exists. The get button is disabled first,
        /// so further clicks send nothing more. Without a connection nothing changes.
        /// </summary>
        public virtual void OnGet()
        {
            if (UserInfoClient.sLobbyConnectionClient != null)
            {
                mGetButton.interactable = false;
                UserInfoClient.sLobbyConnectionClient.SendGetEventReward((int)mEventType);
            }
        }

        #region Virtual
        /// <summary>
        /// The moment on the sSecondsRelative clock when the reward becomes available.
        /// </summary>
        protected abstract int GetNeededTime();
        /// <summary>
        /// The info panel to show when the reward is ready; EnumGuiId.COUNT means no panel is
        /// shown.
        /// </summary>
        protected abstract EnumGuiId GetReadyMessage();
        /// <summary>
        /// The text that Select puts into mReward.
        /// </summary>
        protected abstract string GetChipsCount();
        #endregion Virtual

    }
}

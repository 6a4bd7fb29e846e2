/*
 * Lobby row for the tournament, built directly on GuiEvent with its own timing. It compares
 * UserInfoClient.mTournamentId with GameManager.sTournamentId: when they match the row is
 * disabled, and otherwise it is enabled and reminds. Timing uses
 * GameManagerClientLobby.sTournamentTimeNext and sTournamentTimeCur. Once the next time passes,
 * UpdateUnselected asks the lobby connection to check the tournament over and over.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiEventTournament : GuiEvent
    {
        /// <summary>
        /// The countdown to the next tournament runs in both states; only the colors and buttons
        /// change. When the row is enabled, the type icon follows IsRemind.
        /// </summary>
        void Interactable(bool _isActive)
        {
            mTimer.StartTimer(GameManagerClientLobby.sTournamentTimeNext - GameManager.sSecondsRelative, true);
            mTimer.gameObject.SetActive(true);

            if (_isActive)
            {
                mName.color = Color.white;
                mTimer.mTimerText.color = Color.white;

                mGetButton.interactable = true;
                mBg.interactable = true;
                mIcon.interactable = true;
                mIconType.interactable = IsRemind();
                mGetText.gameObject.SetActive(true);
                mRewardButton.interactable = true;
            }
            else
            {
                mName.color = sTextDisabledColor;
                mTimer.mTimerText.color = sTextDisabledColor;

                mGetButton.interactable = false;
                mBg.interactable = false;
                mIcon.interactable = false;
                mIconType.interactable = false;
                mGetText.gameObject.SetActive(false);
                mRewardButton.interactable = false;
            }
        }
        public sealed override bool UpdateUnselected(bool _isReset)
        {
            // A reset reloads both times and reports false when the ids match. Otherwise the row
            // becomes active and reports whether it reminds.
            if (_isReset)
            {
                mUpdateTime = GameManagerClientLobby.sTournamentTimeNext;
                mTime = GameManagerClientLobby.sTournamentTimeCur;
                if (UserInfoClient.Instance.mTournamentId == GameManager.sTournamentId)
                {
                    mIsActive = false;
                    return mIsActive;
                }

                mIsActive = true;
                mIsRemind = IsRemind();
                return (mIsActive && mIsRemind);
            }
            
            // mUpdateTime moves forward by SECONDS_IN_MINUTE from its old value, not from now. If
            // it lags far behind, successive calls each send a check until it passes the clock.
            // Without a connection no request is sent, but the time still moves forward.
            if (mUpdateTime < GameManager.sSecondsRelative)
            {
                mUpdateTime += SECONDS_IN_MINUTE;
                if (UserInfoClient.sLobbyConnectionClient != null)
                    UserInfoClient.sLobbyConnectionClient.SendCheckTournament(); 
            }
            // The ids are not re-checked between resets; the flags from the last reset are
            // reported.
            return (mIsActive && mIsRemind);
            
        }
        /// <summary>
        /// The row is always shown, and the same id comparison as in UpdateUnselected picks the
        /// enabled or disabled look.
        /// </summary>
        public sealed override void Select()
        {
            gameObject.SetActive(true);

            if (UserInfoClient.Instance.mTournamentId == GameManager.sTournamentId)
            {
                Interactable(false);
                SetupRemind(false);
            }
            else
            {
                Interactable(true);
                SetupRemind(true);
            }
        }
        /// <summary>
        /// Clears mIsActive and stores the next tournament time, redrawing the row only when it is
        /// selected.
        /// </summary>
        public sealed override void Invoke(bool _isSelected)
        {
            mIsActive = false;
            mTime = GameManagerClientLobby.sTournamentTimeNext;

            if (_isSelected)
                Select();
        }
        
        /// <summary>
        /// Hands the start over to UserInfoClient.TournamentStart.
        /// </summary>
        public void OnStart()
        {
            UserInfoClient.Instance.TournamentStart();     
        }
    }
}

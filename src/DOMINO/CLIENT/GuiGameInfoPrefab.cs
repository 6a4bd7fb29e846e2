/*
 * One entry in the user's game history, filled from hidden fields and chained to the next entry
 * through mNext. Init finds the user's seat among the four user ids and writes the start time as a
 * local short date and time. It also writes the game description from GameManager.sGamePatterns,
 * the duration, and the result.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiGameInfoPrefab : MonoBehaviour
    {
        public Text mStartTimeGui;
        public Text mDurationGui;
        public Text mTypeGui;
        public Text mWinGui;

        [HideInInspector]
        public int mId;
        [HideInInspector]
        public int mStartTime;
        [HideInInspector]
        public int mDuration;
        [HideInInspector]
        public int mType;
        [HideInInspector]
        public bool mIsFirstWin;
        [HideInInspector]
        public int mFlags;

        [HideInInspector]
        public int mUserId1;
        [HideInInspector]
        public int mUserId2;
        [HideInInspector]
        public int mUserId3;
        [HideInInspector]
        public int mUserId4;

        [HideInInspector]
        public GuiGameInfoPrefab mNext;

        public void Init()
        {
            int userId = UserInfoClient.Instance.mUserId;
            // The seat is the index of the first id that matches, or 3 when none of the first
            // three match. seatFlag is that seat's bit, so a user in mUserId3 gets seat 2 and flag
            // 4.
            int seat = mUserId1 == userId ? 0 : mUserId2 == userId ? 1 : mUserId3 == userId ? 2 : 3;
            int seatFlag = 1 << seat;

            DateTime startTime = TimeConverter.ConvertFromUnixToLocal(mStartTime);
            mStartTimeGui.text = startTime.ToShortDateString() + " " + startTime.ToShortTimeString();
            mTypeGui.text = GuiManager.Instance.GetGameDescription(GameManager.sGamePatterns[mType]); 
            // With a positive duration the result is WIN if the seat's bit is set in mFlags, as
            // with flags 5 and flag 4. Otherwise seats 0 and 2 count as one side, and DRAW is
            // chosen when that side test equals mIsFirstWin, else LOOSE. So seat 1 with flags 0
            // and mIsFirstWin false gives DRAW.
            if (mDuration > 0)
            {
                mDurationGui.text = GameManagerClientLobby.GetTimeString(mDuration);
                EnumGuiId winResult = (mFlags & seatFlag) == seatFlag ? EnumGuiId.WIN : (seat == 0 || seat == 2) == mIsFirstWin ? EnumGuiId.DRAW : EnumGuiId.LOOSE;
                mWinGui.text = LocalizeManager.GetGuiText(winResult);
            }
            else
            {
                // With a zero or negative duration no duration is shown, and SURRENDERED appears
                // only when the seat's bit is set.
                mDurationGui.text = string.Empty;
                mWinGui.text = (mFlags & seatFlag) == seatFlag ? LocalizeManager.GetGuiText(EnumGuiId.SURRENDERED) : string.Empty;
            }
        }
    }
}

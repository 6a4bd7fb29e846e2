/*
 * Hosts the statistics screen with three tabs: current tournament, previous tournament and
 * personal game history. It keeps one tab active and switches tabs from toggle events. Tournament
 * data arriving from elsewhere is routed to a tournament tab by comparing its tournament id with
 * GameManager.sTournamentId. While the page is not open, user updates are dropped, lookups return
 * null and IsNotReady reports true. A static pool hands out reusable TournamentUserInfo objects to
 * any caller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiPageStatistic : GuiPage
    {
        public static GuiPageStatistic Instance;

        private const int sUpdateOnlinePeriod = 30000;

        public GuiPageTabTournamentCur mTournamentCurTab;
        public GuiPageTabTournamentPrev mTournamentPrevTab;
        public GuiPageTabPersonal mPersonalTab;

        private GuiPageTab mCurTab;
        /// <summary>
        /// Shared by all instances and created on the first GetUserInfo call.
        /// </summary>
        private static ReusableList<TournamentUserInfo> sTournamentUsers;

        /// <summary>
        /// When true, Select resets all three tabs. Select sets it back to true afterwards, so
        /// setting it to false skips the reset for one selection only.
        /// </summary>
        public bool mIsNormalSelection = true;

        private TournamentUserInfo mTempUserInfo;

        //-----------------------------------------------------------------------------------
        public GuiPageStatistic()
        {
        }

        //-----------------------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            return EnumGuiId.PAGE_STATISTIC;
        }

        //-----------------------------------------------------------------------------------
        public static TournamentUserInfo GetUserInfo()
        {
            // Lazily creates the pool, then takes a free entry from it.
            if (sTournamentUsers == null)
                sTournamentUsers = new ReusableList<TournamentUserInfo>();
            return sTournamentUsers.GetFree();
        }

        //-----------------------------------------------------------------------------------
        public static void RemoveUserInfo(TournamentUserInfo _userInfo)
        {
            // There is nothing to remove if no entry was ever requested.
            if (sTournamentUsers == null)
                return;
            sTournamentUsers.Remove(_userInfo);
        }

        //-----------------------------------------------------------------------------------
        public sealed override void Init()
        {
            Instance = this;

            base.Init();
        }

        //-----------------------------------------------------------------------------------
        public sealed override void Select(GuiPage _prevPage)
        {
            // Each tab's Init also hides that tab, so only the tab selected below ends up visible.
            if (mIsNormalSelection)
            {
                mTournamentCurTab.Init();
                mTournamentPrevTab.Init();
                mPersonalTab.Init();
            }

            mIsNormalSelection = true;

            // base.Select runs before the tab is shown. The first time, the personal tab is the
            // default; later selections reopen whichever tab was last active.
            base.Select(_prevPage);
            if (mCurTab == null)
                mCurTab = mPersonalTab;
            mCurTab.Select();
        }

        //-----------------------------------------------------------------------------------
        public void OnTabSelected(GuiPageTabHelper _helper)
        {
            // Toggle changes also fire for the toggle turning off. Those calls are ignored, so
            // only the toggle turning on switches tabs.
            if (_helper.IsOff())
                return;

            if (mCurTab != null)
                mCurTab.Unselect();

            mCurTab = _helper.mTab;
            mCurTab.Select();
        }

        //-----------------------------------------------------------------------------------
        public void TournamentInfo(bool _isCur, int _id, int _count, float _maxScore, int _place, float _score,
            int _gameCount, int _gameWins)
        {
            // Runs before the selection check, so the loading input state is updated even when
            // data arrives after the page was closed.
            GuiManager.Instance.ProcessInput(true, EnumGuiId.LOADING);
            
            if (!mIsSelected)
                return;

            // Here _isCur picks the tab directly, unlike the methods below, which compare a
            // tournament id.
            if (_isCur)
            {
                mTournamentCurTab.TournamentInfo(_id, _count, _maxScore, _place, _score, _gameCount, _gameWins);
            }
            else
            {
                mTournamentPrevTab.TournamentInfo(_id, _count, _maxScore, _place, _score, _gameCount, _gameWins);
            }
        }

        //-----------------------------------------------------------------------------------
        public void TournamentNotStarted()
        {
            // Goes only to the current-tournament tab, and this call does not check whether the
            // page is open.
            GuiManager.Instance.ProcessInput(true, EnumGuiId.LOADING);

            mTournamentCurTab.TournamentNotStarted();
        }

        //-----------------------------------------------------------------------------------
        public bool IsNotReady(int _tId)
        {
            // A closed page reports not ready for either tournament.
            if (!mIsSelected)
                return true;

            // Any id other than the current tournament's goes to the previous-tournament tab, not
            // only the id of the previous tournament.
            if (_tId == GameManager.sTournamentId)
            {
                return mTournamentCurTab.IsNotReady();
            }
            else
            {
                return mTournamentPrevTab.IsNotReady();
            }
        }

        //-----------------------------------------------------------------------------------
        public void UpdateTournamentUser(int _tId, TournamentUserInfo _userInfo)
        {
            if (!mIsSelected)
                return;

            if (_tId == GameManager.sTournamentId)
            {
                mTournamentCurTab.UpdateTournamentUser(_userInfo);
            }
            else
            {
                mTournamentPrevTab.UpdateTournamentUser(_userInfo);
            }
        }

        //-----------------------------------------------------------------------------------
        public void AddTournamentUser(int _tId, TournamentUserInfo _userInfo, bool _isAsc, int count = 0)
        {
            if (!mIsSelected)
                return;

            if (_tId == GameManager.sTournamentId)
            {
                mTournamentCurTab.AddTournamentUser(_userInfo, _isAsc, count);
            }
            else
            {
                mTournamentPrevTab.AddTournamentUser(_userInfo, _isAsc, count);
            }
        }

        //-----------------------------------------------------------------------------------
        public TournamentUserInfo FindUserInfo(int _tId, int _id, bool _isAsc)
        {
            if (!mIsSelected)
                return null;

            if (_tId == GameManager.sTournamentId)
            {
                return mTournamentCurTab.FindUserInfo(_id, _isAsc);
            }
            else
            {
                return mTournamentPrevTab.FindUserInfo(_id, _isAsc);
            }
        }

        //-----------------------------------------------------------------------------------
        public void StartTournament()
        {
            // Resets the current-tournament tab whether or not the page is open.
            mTournamentCurTab.Init();
        }
    }
}

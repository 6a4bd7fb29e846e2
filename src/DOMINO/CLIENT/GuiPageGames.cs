/*
 * Serves as the root lobby page for the game types. It forwards tournament-state changes from
 * UserInfoClient to every GuiGameSuperTypeHelper. While selected, it refreshes events every 10
 * relative seconds when online. When logged in, it also asks the lobby for updated info every
 * mLobbyInfoUpdatePeriod seconds. Select clears mPrevPage and Escape quits the application, so no
 * page sits behind it.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    //-------------------------------------------------------------------------
    public class GuiPageGames : GuiPage
    {
        public static GuiPageGames Instance;

        // Members.
        public Sprite                   mButtonNormal;
        public Sprite                   mButtonTournament;
        public Sprite                   mButtonPressed;
        public Sprite                   mButtonPressedTournament;

        public GuiGameSuperTypeHelper[] mGameSuperTypes;

        // Variables.
        private int                     mUpdateLobbyInfo = 0;
        private const int                     mLobbyInfoUpdatePeriod = 20; // sec.

        private int                     mUpdateEventsTime = 0;


        //---------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            return EnumGuiId.PAGE_GAME_RANDOM;
        }


        //---------------------------------------------------------------------
        public override void Init()
        {
            Instance = this;

            // Subscribed once in Init and never removed here, so the helpers keep updating while
            // the page is hidden.
            UserInfoClient.OnTournamentChanged += OnTournamentChanged;

            foreach (var super in mGameSuperTypes)
            {
                super.Init();
            }


            base.Init();
        }


        //---------------------------------------------------------------------
        public override void Select(GuiPage _prevPage)
        {
            base.Select(_prevPage);
            // Cleared after the base selection, so this page has no previous page to return to.
            mPrevPage = null;
        }


        //---------------------------------------------------------------------
        public sealed override void OnEscPressed()
        {
            Application.Quit();
        }


        //---------------------------------------------------------------------
        public sealed override void Update()
        {
            base.Update();
            if (!mIsSelected)
            {
                return;
            }
            
            // Skipped when offline. The timer advances only when a refresh runs, so the first
            // online frame past it refreshes at once.
            if (!GameManagerClientLobby.sIsOffline && mUpdateEventsTime < GameManager.sSecondsRelative)
            {
                GuiPageEvents.Instance.UpdateUnselected();
                mUpdateEventsTime = GameManager.sSecondsRelative + 10;
            }

            if (UserInfoClient.Instance.mState == EnumLobbyState.LogedIn)
            {
                if (mUpdateLobbyInfo < GameManager.sSecondsRelative)
                {
                    if (UserInfoClient.sLobbyConnectionClient != null)
                    {
                        UserInfoClient.sLobbyConnectionClient.SendLobbyUpdateInfo();
                    }
                    mUpdateLobbyInfo = GameManager.sSecondsRelative + mLobbyInfoUpdatePeriod;
                }
            }
        }


        //---------------------------------------------------------------------
        public void LoginComplete()
        {
            // Offline sessions do not forward login completion to the events page.
            if (GameManagerClientLobby.sIsOffline)
            {
                return;
            }

            GuiPageEvents.Instance.LoginComplete();
        }


        //---------------------------------------------------------------------
        private void OnTournamentChanged(bool _isActive)
        {
            foreach (var super in mGameSuperTypes)
            {
                super.OnTournamentChanged(_isActive);
            }
        }
    }
}

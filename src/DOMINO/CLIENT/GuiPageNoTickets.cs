/*
 * Shows the out-of-tickets page. It displays the player's ticket and chip counts, a VIP or regular
 * free button, and one of two reward panels chosen by the game being started. Select hides the
 * calling page but passes null to the base selection. OnBuy opens the store on top of this page,
 * and AdsNotViewed runs Select again to refresh it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    //-------------------------------------------------------------------------
    public class GuiPageNoTickets : GuiPage
    {
        public static GuiPageNoTickets Instance;

        public GameObject       mChipsButton;

        public GameObject       mVipFreeButton;
        public GameObject       mFreeButton;

        public Text             mTickets;
        public Text             mChips;

        public GameObject       mWin;
        public GameObject       mWithoutWin;


        //---------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            return EnumGuiId.PAGE_TICKETS;
        }


        //---------------------------------------------------------------------
        public sealed override void Init()
        {
            Instance = this;

            base.Init();
        }


        //---------------------------------------------------------------------
        public sealed override void Select(GuiPage _prevPage)
        {
            if (_prevPage != null && _prevPage != this)
            {
                _prevPage.Unselect(true);
            }

            // Exactly one of the two free buttons shows, picked by VIP status.
            if (UserInfoClient.Instance.IsVip())
            {
                mFreeButton.SetActive(false);
                mVipFreeButton.SetActive(true);
            }
            else
            {
                mVipFreeButton.SetActive(false);
                mFreeButton.SetActive(true);
            }

            mChipsButton.gameObject.SetActive(true);

            // Games with friends and the starter types listed here use the no-win panel. Every
            // other starter type shows the win panel.
            if (GuiManager.Instance.mGameStarterIsWithFriend ||
                GuiManager.Instance.mGameStarterType == 8 ||
                GuiManager.Instance.mGameStarterType == GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_KIDS_EUR ||
                GuiManager.Instance.mGameStarterType == GAME_DOMINO_PATTERN.GAME_PATTERN_KOZEL_KIDS_RUS
                )
            {
                mWin.SetActive(false);
                mWithoutWin.SetActive(true);
            }
            else
            {
                mWin.SetActive(true);
                mWithoutWin.SetActive(false);
            }
            

            mTickets.text = UserInfoClient.Instance.mTickets.ToString();
            mChips.text = UserInfoClient.Instance.mChips.ToString();

            // Null is passed even when a previous page was given; that page is only unselected
            // above.
            base.Select(null);
        }


        //---------------------------------------------------------------------
        public void OnBuy()
        {            
            GuiPageStore.Instance.Select(this);
        }


        //---------------------------------------------------------------------
        public void AdsNotViewed()
        {
            // Runs Select again with the stored previous page, which refreshes the counts and
            // buttons. If that page is another page, it is unselected again.
            Select(mPrevPage);
        }
    }
}

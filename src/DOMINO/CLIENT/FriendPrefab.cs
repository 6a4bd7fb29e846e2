/*
 * A clickable friend-list entry that builds on FriendInfoPrefab with a last-visit line and buttons
 * for inviting a friend into a game. Reset puts it back to a plain entry, while SetupForGame marks
 * it as a partner or an opponent and moves it to a set place among its siblings. Loading shows a
 * disabled placeholder until Init fills the card and turns the button back on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    [RequireComponent(typeof(Button))]
    public class FriendPrefab : FriendInfoPrefab
    {
        [Tooltip("Последний заход.")]
        public Text mLastVisitText;
        [Tooltip("Кнопка партнера")]
        public GameObject mPartnerButton;
        [Tooltip("Кнопка противника")]
        public GameObject mEnemyButton;
        public GameObject mToPartnerButton;
        [HideInInspector]
        public bool mIsForGame;

        //==================
        public void Loading()
        {
            Reset();
            GetComponent<Button>().interactable = false;
            mNameText.text = LocalizeManager.GetGuiText(EnumGuiId.LOADING);
        }

        //===============================
        public sealed override void SetupOnline()
        {
            GetComponent<Button>().interactable = true;
            if (mInfo.mIsOnline || mInfo.mIsRealBot)
            {
                mOnlineImage.color = sOnlineColor;
                mLastVisitText.text = string.Empty;
                return;
            }
            mOnlineImage.color = sOfflineColor;
            mLastVisitText.text = (mInfo.mLastVisit > 0) ? GameManagerClientLobby.GetTimeAgoString(mInfo.mLastVisit) : string.Empty;
        }

        //======================
        public override void Init()
        {
            // base.Init runs SetupOnline first, then Reset clears any game marking left from
            // earlier use.
            base.Init();
            Reset();
            GetComponent<Button>().interactable = true;
        }

        //================================================
        public void Reset()
        {
            mIsForGame = false;
            ((Image)GetComponent<Button>().targetGraphic).sprite = GuiPageFriends.Instance.mNormalSprite;
            mPartnerButton.SetActive(false);
            mEnemyButton.SetActive(false);
            mToPartnerButton.SetActive(false);
        }

        ///////////////////////////////////////////////////////////////////
        public void SetupForGame(bool _isPartner, int _pos, bool _isPaired)
        {
            mIsForGame = true;
            ((Image)GetComponent<Button>().targetGraphic).sprite = _isPartner ? GuiPageFriends.Instance.mPartnerSprite : GuiPageFriends.Instance.mEnemySprite;
            mPartnerButton.SetActive(_isPartner);
            mEnemyButton.SetActive(!_isPartner);
            // The button for moving to partner shows only on an opponent entry, and only when
            // _isPaired is true.
            mToPartnerButton.SetActive(!_isPartner && _isPaired);
            // _pos sets where the entry sits among its parent's children, which gives its order in
            // the list.
            transform.SetSiblingIndex(_pos);
        }

    }
}

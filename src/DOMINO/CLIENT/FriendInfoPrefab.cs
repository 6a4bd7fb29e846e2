/*
 * Fills a friend or player card from a PlayerInfoClient: name, id, stars, level, VIP frame, online
 * colour and avatar. Init copies the data into mInfo first and then redraws. The avatar starts as
 * the GUI default and is replaced either from another card that already loaded it or, once the
 * lobby manager has queued this card, through SetAvatar. IsAvatarLoaded and GetAvatarUrl are the
 * hooks that IGuiAvatarObject asks for.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class FriendInfoPrefab : MonoBehaviour, IGuiAvatarObject
    {
        public delegate void OnAvatarLoadedDelegate(FriendInfoPrefab _prefab = null);

        public static readonly Color sOnlineColor = new Color(0f, 1f, 0.553f);
        public static readonly Color sOfflineColor = new Color(0.451f, 0.20784f, 0.24314f);

        [Tooltip("Имя.")]
        public Text mNameText;
        [Tooltip("ID.")]
        public Text mUserIdText;
        [Tooltip("Онлайн статус.")]
        public Image mOnlineImage;
        [Tooltip("VIP")]
        public GameObject mVipFrame;
        [Tooltip("Аватарка")]
        public Image mAvatar;
        [Tooltip("Звездность")]
        public Slider mRatingStars;
        [HideInInspector]
        public PlayerInfoClient mInfo = new PlayerInfoClient();
        [Tooltip("Инфо о реальном игроке")]
        public GameObject mRealInfo;
        public Text mLevel;
        [HideInInspector]
        public bool mIsAvatarLoaded;

        //======================
        public virtual void Init()
        {
            // When avatar loading is off, the card counts as loaded from the start.
            mIsAvatarLoaded = !OptionsClient.Instance.mLoadAvatars;
            mNameText.text = (string.IsNullOrEmpty(mInfo.mNickName)) ? LocalizeManager.GetGuiText(EnumGuiId.GUEST) : mInfo.mNickName;
            // Ids below -NetworkableConfig.UserMinId are shown with the sign flipped; all other
            // ids are shown as they are.
            mUserIdText.text = (mInfo.mUserId < -NetworkableConfig.UserMinId) ? (-mInfo.mUserId).ToString() : mInfo.mUserId.ToString();
            mRatingStars.value = mInfo.mTournamentStars;
            mLevel.text = mInfo.mLevel.ToString();
            // VIP shows only while mVipTime is still ahead of GameManager.sSecondsRelative.
            mVipFrame.SetActive(mInfo.mVipTime > GameManager.sSecondsRelative);
            if (mRealInfo != null)
            {
                // The real-player block shows only for ids of 0 and up.
                mRealInfo.SetActive(mInfo.mUserId > -1);
            }
            mAvatar.sprite = GuiManager.Instance.mAvatarSprite;
            SetupOnline();
        }

        public virtual void Init(int _id)
        {
            mInfo.Init(_id);
            Init();
        }
        /// <summary>
        /// Besides the data, the friend's own prefab is passed to LoadAvatar so an avatar it
        /// already loaded can be reused.
        /// </summary>
        public virtual void Init(PlayerInfoClient _friend)
        {
            mInfo.Init(_friend);
            Init();
            LoadAvatar(_friend.mPrefab);
        }

        public void SetAvatar(Sprite _avatarSprite)
        {
            // The card counts as loaded even with a null sprite; in that case the default avatar
            // stays.
            mIsAvatarLoaded = true;
            if (_avatarSprite != null)
            {
                mAvatar.sprite = _avatarSprite;
            }
         }
        //===============================
        public void SetupOnline(bool _isOnline)
        {
            // Real bots always count as online, whatever is passed.
            if (mInfo.mIsRealBot)
            {
                _isOnline = true;
            }
            // The colour only changes when the state changes; an unchanged state keeps the colour
            // the last Init painted.
            if (mInfo.mIsOnline == _isOnline)
            {
                return;
            }
            mInfo.mIsOnline = _isOnline;
            if (mOnlineImage == null)
            {
                return;
            }
            if (_isOnline)
            {
                mOnlineImage.color = sOnlineColor;
            }
            else
            {
                mOnlineImage.color = sOfflineColor;
            }
        }

        //===============================
        public virtual void SetupOnline()
        {
            if (mOnlineImage == null)
            {
                return;
            }
            if (mInfo.mIsOnline || mInfo.mIsRealBot)
            {
                mOnlineImage.color = sOnlineColor;
            }
            else
            {
                mOnlineImage.color = sOfflineColor;
            }
        }

        public void LoadAvatar(FriendInfoPrefab _pattern)
        {
            // Copies the avatar from a card that already has it; otherwise this card is queued
            // with GameManagerClientLobby to wait for the download.
            if (_pattern != null && _pattern.mIsAvatarLoaded)
            {
                SetAvatar(_pattern.mAvatar.sprite);
            }
            else
            {
                GameManagerClientLobby.Instance.AddFriendWaitAvatar(this);
            }
        }

        //===========================
        public bool IsAvatarLoaded()
        {
        return mIsAvatarLoaded;
        }
        public string GetAvatarUrl()
        {
            return mInfo.mAvatarUrl;
        }
    }
}

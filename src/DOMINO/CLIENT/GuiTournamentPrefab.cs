/*
 * One row in a tournament ranking. Init stores a TournamentUserInfo and Setup copies its fields
 * into the row's labels, star slider and VIP marker.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    [RequireComponent(typeof(Button))]
    public class GuiTournamentPrefab : MonoBehaviour
    {
        public Text mPlace;
        public Text mNameText;
        public Text mPoints;
        public Text mWins;
        public Slider mStars;
        public GameObject mVip;
        [HideInInspector]
        public TournamentUserInfo mUserInfo;
        public void Init(TournamentUserInfo _userInfo)
        {
            mUserInfo = _userInfo;
            Setup();
        }
        
        /// <summary>
        /// Can be called again to refresh the row after mUserInfo has changed.
        /// </summary>
        public void Setup()
        {
            // A null or empty name shows the localized guest text instead.
            mNameText.text = string.IsNullOrEmpty(mUserInfo.mName)?LocalizeManager.GetGuiText(EnumGuiId.GUEST):mUserInfo.mName;
            // The score is truncated to a whole number.
            mPoints.text = ((int)mUserInfo.mScore).ToString();
            // Shown as wins over games played, e.g. "7/12".
            mWins.text = mUserInfo.mGameWins + "/" + mUserInfo.mGameCount;
            mPlace.text = mUserInfo.mPlace.ToString();
            mStars.value = mUserInfo.mStars;
            mVip.SetActive(mUserInfo.mIsVip);
        }

        public void SetAvatar (Sprite _avatarSprite)
        {

        }

        public bool IsAvatarLoaded ()
        {
            return true;
        }

        public string GetAvatarUrl ()
        {
            return null;
        }
    }
}

/*
 * A lobby top bar showing the player's card, online counts, level progress, chips, tickets,
 * tournament score and VIP state, plus a star-by-star animation of tournament stars. Init sets the
 * static Instance and subscribes to UserInfoClient and lobby events. Each handler refreshes its
 * views from UserInfoClient.Instance. The star animation is driven by a deadline:
 * ChangeTournamentStars plays one star and sets mRatingStarsTime, and Update calls it again once
 * that time passes, until the target count is reached.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiTopPanel : MonoBehaviour
    {
        public static GuiTopPanel Instance;
        [Tooltip("Количество игроков онлайн.")]
        public Text mOnlineUsers;
        [Tooltip("Таймер VIP.")]
        public TimerReverse mVipTimer;
        public FriendInfoPrefab mPrefab;
        public GameObject mVip;
        public GameObject mNoVip;
        public Text mOnlineFriends;
        public GameObject mOnlineFriendsRoot;
        public RectTransform mRatingStarsRoot;
        public Text mLevelScoreInfo;
        public Slider mLevelScoreSlider;
        public Text mChips;
        public Text mTickets;
        public Text mTournamentScore;
        public GameObject mCTT;


        /// <summary>
        /// mRatingStarsFrom counts stars shown so far, mRatingStarsTo is the target, and
        /// mRatingStarsTime is the next step's deadline in GameManager milliseconds, with 0 meaning
        /// idle.
        /// </summary>
        private Animation mRatingStarsAnimation;
        private int mRatingStarsFrom;
        private int mRatingStarsTo;
        private long mRatingStarsTime;

        public void Init()
        {
            Instance = this;

            UserInfoClient.OnTournamentChanged += OnTournamentChanged;

            mPrefab.Init(-1);
            // Points the card's info object back at the card it belongs to.
            mPrefab.mInfo.mPrefab = mPrefab;

            UserInfoClient.OnUserInfoChanged += OnUserInfoChanged;
            GameManagerClientLobby.OnInfoUpdated += OnInfoUpdated;
            // Friend count and star overlay start hidden until the handlers show them.
            mOnlineFriendsRoot.SetActive(false);
            mRatingStarsRoot.gameObject.SetActive(false);
            mRatingStarsAnimation = mRatingStarsRoot.GetComponent<Animation>();
            mRatingStarsAnimation.Stop();

            mVip.SetActive(false);
            mNoVip.SetActive(true);
            mRatingStarsTime = 0;
        }
        
        private void OnInfoUpdated()
        {
            if (UserInfoClient.Instance.mOnlineFriendsCount > 0)
            {
                mOnlineFriendsRoot.SetActive(true);
                mOnlineFriends.text = UserInfoClient.Instance.mOnlineFriendsCount.ToString();
            }
            else
            {
                mOnlineFriendsRoot.SetActive(false);
            }
            mOnlineUsers.text = GameManagerClientLobby.sOnlineUsers.ToString();
        }

        private void OnUserInfoChanged()
        {
            mPrefab.mInfo.Init(UserInfoClient.Instance);
            mPrefab.Init();

            // The avatar is fetched only when the avatar option is on and a URL exists. The
            // coroutine runs on GuiManager rather than on this component.
            if (OptionsClient.Instance.mLoadAvatars && !string.IsNullOrEmpty(UserInfoClient.Instance.mAvatarUrl))
            {
                GuiManager.Instance.StartCoroutine(LoadAvatar());
            }
            mLevelScoreSlider.maxValue = UserInfoClient.Instance.mNextLevelScore;
            mLevelScoreSlider.value = UserInfoClient.Instance.mLevelScore;
            // Both values are truncated, so 150.7 of 300 reads "150/300".
            mLevelScoreInfo.text = (int)UserInfoClient.Instance.mLevelScore + "/" + (int)UserInfoClient.Instance.mNextLevelScore;
            OnVipChanged();
            ChipsChanged();
            TicketsChanged();
            mTournamentScore.text = ((int)UserInfoClient.Instance.mTournamentScore).ToString();
        }

        public void ChipsChanged()
        {
            mChips.text = UserInfoClient.Instance.mChips.ToString();
        }
        public void TicketsChanged()
        {
            mTickets.text = UserInfoClient.Instance.mTickets.ToString();
        }

        public void OnVipChanged()
        {
            if (UserInfoClient.Instance.IsVip())
            {
                mVip.SetActive(true);
                mNoVip.SetActive(false);
                mPrefab.mVipFrame.SetActive(true);
                // The timer gets the remaining VIP time, computed as mVipTime minus
                // GameManager.sSecondsRelative.
                mVipTimer.StartTimer(UserInfoClient.Instance.mVipTime - GameManager.sSecondsRelative, false);
            }
            else
            {
                mVip.SetActive(false);
                mNoVip.SetActive(true);
                mPrefab.mVipFrame.SetActive(false);
                mVipTimer.StopTimer();
            }
        }

        private void Update()
        {
            if (mRatingStarsTime > 0 && mRatingStarsTime < GameManager.sMilliseconds)
            {
                // Called after ChangeTournamentStars has incremented mRatingStarsFrom, so the
                // slider catches up to the star that just finished animating. With a target of 3,
                // the slider reads 1, 2, then 3, after which the next call stops the animation.
                mPrefab.mRatingStars.value = mRatingStarsFrom;
                ChangeTournamentStars();
            }
        }

        private System.Collections.IEnumerator LoadAvatar ()
        {
            // The size query is added only when the URL has no '?'; a URL that already carries a
            // query is used unchanged.
            string url = UserInfoClient.Instance.mAvatarUrl.IndexOf('?') < 0 ? UserInfoClient.Instance.mAvatarUrl + "?sz=" + NetworkableConfig.AvatarSize : UserInfoClient.Instance.mAvatarUrl;
            WWW www = new WWW(url);
            while (!www.isDone) yield return null;
            Texture2D avatar = www.texture;
            www.Dispose();
            // If no texture was produced, the current avatar is left as it is.
            if (avatar == null) yield break;
            mPrefab.SetAvatar(Sprite.Create(avatar, new Rect (0, 0, avatar.width, avatar.height), new Vector2 (0.5f, 0.5f)));
        }

        private void OnTournamentChanged(bool _isActive)
        {
            // Animates only when the tournament becomes inactive, restarting the star count from
            // zero up to the user's current stars.
            if (_isActive) return;
            mPrefab.mInfo.mTournamentStars = UserInfoClient.Instance.mTournamentStars;
            mRatingStarsFrom = 0;
            mRatingStarsTo = UserInfoClient.Instance.mTournamentStars;
            mPrefab.mRatingStars.value = mRatingStarsFrom;
            ChangeTournamentStars();
        }

        private void ChangeTournamentStars()
        {
            if (mRatingStarsFrom < mRatingStarsTo)
            {
                // Each star sits 44 units right of the previous one, starting at 19, so star index
                // 2 is drawn at x = 107.
                mRatingStarsRoot.anchoredPosition = new Vector2(19 + 44 * mRatingStarsFrom, 0);
                mRatingStarsFrom++;
                mRatingStarsRoot.gameObject.SetActive(true);
                mRatingStarsAnimation.Play("RatingStarAdd");
                // Each star gets 1100 ms before Update advances to the next.
                mRatingStarsTime = GameManager.sMilliseconds + 1100;
            }
            else
            {
                // Target reached, or there were no stars: clears the deadline and hides the
                // overlay.
                mRatingStarsTime = 0;
                mRatingStarsRoot.gameObject.SetActive(false);
                mRatingStarsAnimation.Stop();
            }
        }
        public void SwitchOnlineMode(bool _isOnline)
        {
            // Toggles the mCTT object and the online-users label together.
            mCTT.SetActive(_isOnline);
            mOnlineUsers.gameObject.SetActive(_isOnline);
        }
    }
}

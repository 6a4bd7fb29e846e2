/*
 * Button for a single game type that shows live info for its GamePattern: how many are playing,
 * the wait time, the tournament marker and the waiting count. It subscribes to
 * OnDominoesInfoUpdated in Awake, refreshes once, and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiGameTypeHelper : GuiGameHelper
    {
        [Tooltip("Время ожидания игры.")]
        public Text mWaitTime;

        [Tooltip("Количество играющих.")]
        public Text mPlayedUsers;

        [Tooltip("Тип игры.")]
        public EnumGameType mPatternType;

        [Tooltip("Игра с друзьями?.")]
        public bool mIsWithFriends;

        public GameObject mWaitRoot;
        public Text mWaitCount;

        void Awake()
        {
            GameManagerClientLobby.OnDominoesInfoUpdated += new GameManagerClientLobby.OnInfoUpdatedHandler(OnGamesInfoChanged);
            OnGamesInfoChanged();
        }
        void OnDestroy()
        {
            GameManagerClientLobby.OnDominoesInfoUpdated -= new GameManagerClientLobby.OnInfoUpdatedHandler(OnGamesInfoChanged);
        }
        public void OnGamesInfoChanged()
        {
            // Friend games show none of this info.
            if (mIsWithFriends)
                return;

            GamePattern pattern = GameManager.sGamePatterns[(int)mPatternType];
            if (mPlayedUsers != null)
                mPlayedUsers.text = pattern.mInfoPlayedCount.ToString();

            // Each text is optional and skipped when unassigned. mTournament, inherited from
            // GuiGameHelper, follows IsInTournament.
            if (mWaitTime != null)
                mWaitTime.text = GameManagerClientLobby.GameWaitTimeString(pattern.mInfoWaitTime);

            if (mTournament != null)
                mTournament.SetActive(UserInfoClient.Instance.IsInTournament());

            // Without a wait badge the count is skipped. Otherwise the badge is shown only when
            // someone is waiting.
            if (mWaitRoot == null)
                return;

            if (pattern.mWaitCount > 0)
            {
                mWaitRoot.SetActive(true);
                mWaitCount.text = pattern.mWaitCount.ToString();
            }
            else
                mWaitRoot.SetActive(false);
        }
    }
}

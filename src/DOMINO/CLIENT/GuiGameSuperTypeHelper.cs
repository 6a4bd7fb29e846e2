/*
 * Toggle for a group of game types. It shows a combined waiting count and, when selected, reveals
 * its GuiGameTypeHelperGroup. The static sSelectedHelperGroup is shared by all instances, so only
 * one group is open at a time. Init hides the group, subscribes to
 * GameManagerClientLobby.OnDominoesInfoUpdated and refreshes once. OnDestroy removes the handler,
 * which works with a new delegate because delegates compare equal by target and method.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    [RequireComponent(typeof(Toggle))]
    public class GuiGameSuperTypeHelper : MonoBehaviour
    {
        static GuiGameTypeHelperGroup sSelectedHelperGroup;

        public EnumGameType[] mTypes;
        public GuiGameTypeHelperGroup mHelperGroup;
        public GameObject mTournament;
        public GameObject mWaitRoot;
        public Text mWaitCount;

        public void Init()
        {
            mHelperGroup.gameObject.SetActive(false);

            GameManagerClientLobby.OnDominoesInfoUpdated += new GameManagerClientLobby.OnInfoUpdatedHandler(OnDominoesInfoUpdated);
            OnDominoesInfoUpdated();
        }
        void OnDestroy()
        {
            GameManagerClientLobby.OnDominoesInfoUpdated -= new GameManagerClientLobby.OnInfoUpdatedHandler(OnDominoesInfoUpdated);
        }
        /// <summary>
        /// Swaps the toggle's background and its graphic, which must be an Image for the cast, to
        /// the tournament or normal sprites. It then passes the state on to the group.
        /// </summary>
        public void OnTournamentChanged(bool _isActive)
        {
            if (mTournament == null)
                return;

            Toggle toggle = GetComponent<Toggle>();
            toggle.image.sprite = _isActive ? GuiPageGames.Instance.mButtonTournament : GuiPageGames.Instance.mButtonNormal;
            ((Image)toggle.graphic).sprite = _isActive ? GuiPageGames.Instance.mButtonPressedTournament : GuiPageGames.Instance.mButtonPressed;

            mTournament.SetActive(_isActive);
            mHelperGroup.OnTournamentChanged(_isActive);
        }


        /// <summary>
        /// Sums mWaitCount over the patterns of mTypes, so 2 and 3 waiting shows "5". The badge is
        /// hidden when the sum is zero.
        /// </summary>
        void OnDominoesInfoUpdated()
        {
            if (mWaitRoot == null || mTypes == null)
                return;

            int count = 0;
            for (int i = 0; i < mTypes.Length; i++)
            {
                count += GameManager.sGamePatterns[(int)mTypes[i]].mWaitCount;
            }

            if (count > 0)
            {
                mWaitRoot.SetActive(true);
                mWaitCount.text = count.ToString();
            }
            else
                mWaitRoot.SetActive(false);
        }

        /// <summary>
        /// Selecting the group that is already open does nothing. Otherwise the previous group is
        /// hidden before this one is shown.
        /// </summary>
        public void OnSelect()
        {
            if (sSelectedHelperGroup == mHelperGroup)
                return;

            if (sSelectedHelperGroup != null)
                sSelectedHelperGroup.gameObject.SetActive(false);

            sSelectedHelperGroup = mHelperGroup;
            sSelectedHelperGroup.gameObject.SetActive(true);
        }
    }
}

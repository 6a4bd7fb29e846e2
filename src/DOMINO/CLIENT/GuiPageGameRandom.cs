/*
 * Runs the waiting screen for a random match. Select works in one of two ways. If the page is
 * already shown or the game has started, it only refreshes the opponent icons and the wait timer.
 * Otherwise it builds the page from the current game pattern, resets the bot toggle and sets a
 * poll deadline. Update then calls SendGameWaitCheck with the bot choice each time
 * GameManager.sMilliseconds passes that deadline, and moves the deadline sWaitPeriod further on.
 * Escape and back both go to OnStopWait, whose confirmation sends SendGameWaitStop on OK.
 * GamePrepare fills every seat once the match is formed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    //-------------------------------------------------------------------------
    public class GuiPageGameRandom : GuiPage
    {
        /// <summary>
        /// Added to GameManager.sMilliseconds after each check to set the next deadline in
        /// mWaitTime.
        /// </summary>
        private const long  sWaitPeriod = 5000;

        public static GuiPageGameRandom Instance;

        // Members.
        [Tooltip("Иконки соперников.")]
        public GuiPlayerWaitHelper[]    mPlayers;
        [Tooltip("Таймер предположительного времени ожидания.")]
        public TimerReverse             mWaitTimer;
        [Tooltip("Кнопка игры с ботами.")]
        public Toggle                   mPlayWithBotToggle;
        public Text                     mGameType;

        // Variables.
        private long                    mWaitTime = -1;
        /// <summary>
        /// Sent with every wait check. OnPlayWithBot is the only thing that sets it to true, and
        /// each fresh Select resets it to false.
        /// </summary>
        private bool                    mIsPlayWithBot = false;


        //---------------------------------------------------------------------
        public sealed override bool HasInfo()
        {
            return true;
        }


        //---------------------------------------------------------------------
        public sealed override string InfoAssetName()
        {
            // Each with-bots type and its without-bots counterpart share one rules asset prefix.
            // Any other starter type gives null.
            switch (GuiManager.Instance.mGameStarterType)
            {
                case GameRandomType.WITH_BOTS:
                case GameRandomType.WITHOUT_BOTS: 
                    return "rules_rus_";
                case GameRandomType.WITH_BOTS_500:
                case GameRandomType.WITHOUT_BOTS_500: 
                    return "rules_eur_";
                case GameRandomType.WITH_BOTS_PHONE:
                case GameRandomType.WITHOUT_BOTS_PHONE: 
                    return "rules_phone_";
            }

            return null;
        }


        //---------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            return EnumGuiId.PAGE_GAME_RANDOM;
        }


        //---------------------------------------------------------------------
        public sealed override bool IsInfoBg()
        {
            return true;
        }


        //---------------------------------------------------------------------
        public override void Init()
        {
            Instance = this;

            base.Init();
        }


        //---------------------------------------------------------------------
        public void Select(int _waitPlayersCount, int _waitTime, bool _isStarted)
        {
            // This refresh path passes true as the timer's restart flag. It leaves the icons,
            // description and bot toggle alone, so a repeated call while waiting keeps the
            // player's bot choice.
            if (mIsSelected || _isStarted)
            {
                OnWaitInfoChanged(_waitPlayersCount, _waitTime, true);
                return;
            }

            GamePattern gamePattern = GameManager.sGamePatterns[GuiManager.Instance.mGameStarterType];

            for (int i = 0; i < mPlayers.Length; ++i)
            {
                // Shows only as many icons as the pattern has players. For example, a 3-player
                // pattern with four icons hides the last icon.
                mPlayers[i].Show(i < gamePattern.mNumPlayers);
            }

            mGameType.text = GuiManager.Instance.GetGameDescription(gamePattern);

            OnWaitInfoChanged(_waitPlayersCount, _waitTime, false);

            gameObject.SetActive(true);

            // Sets the first poll deadline; for example, Select at clock 10000 sets 15000. A
            // negative mWaitTime keeps Update from polling.
            mWaitTime = GameManager.sMilliseconds + sWaitPeriod;

            mIsPlayWithBot = false;
            mPlayWithBotToggle.isOn = false;
            mPlayWithBotToggle.interactable = true;

            // Passes GuiPageGames to the base Select as the previous page, not the page that
            // called this method.
            Select(GuiPageGames.Instance);

            GuiManager.Instance.ShowTipsAndTricks();
        }


        //---------------------------------------------------------------------
        private void OnWaitInfoChanged(int _waitPlayersCount, int _waitTime, bool _isRestart=false)
        {
            // Clamps the server's waiting count to the pattern size before indexing mPlayers. For
            // example, 5 reported for a 4-player pattern marks icons 0 to 3 as found.
            int maxWaitPlayerscount = GameManager.sGamePatterns[GuiManager.Instance.mGameStarterType].mNumPlayers;
            if (_waitPlayersCount > maxWaitPlayerscount)
            {
                _waitPlayersCount = maxWaitPlayerscount;
            }

            for (int i = 0; i < _waitPlayersCount; ++i)
            {
                mPlayers[i].Find();
            }

            // Only times from 1 to 1199 start a countdown. Zero, negative values and 1200 or more
            // show the MORE_THAN_20_MIN text instead.
            if (_waitTime > 0 && _waitTime < 1200)
            {
                mWaitTimer.StartTimer(_waitTime, _isRestart);
            }
            else
            {
                mWaitTimer.StartTimer(EnumGuiId.MORE_THAN_20_MIN);
            }
        }


        //---------------------------------------------------------------------
        public sealed override void OnEscPressed()
        {
            OnStopWait();
        }


        //---------------------------------------------------------------------
        public sealed override void Update()
        {
            base.Update();
            if (mWaitTime < 0)
            {
                return;
            }

            // The deadline is reset from the current clock, not from the old deadline, so late
            // frames push later checks back. A missing lobby connection skips the send but still
            // resets the deadline.
            if (mWaitTime < GameManager.sMilliseconds)
            {
                if (UserInfoClient.sLobbyConnectionClient != null)
                {
                    UserInfoClient.sLobbyConnectionClient.SendGameWaitCheck(mIsPlayWithBot);
                }

                mWaitTime = GameManager.sMilliseconds + sWaitPeriod;
            }
        }


        //---------------------------------------------------------------------
        public void OnPlayWithBot()
        {
            // Switching the toggle off is ignored. Once it is on, the toggle is locked, so the
            // choice stays until the next fresh Select.
            if (!mPlayWithBotToggle.isOn)
            {
                return;
            }

            mPlayWithBotToggle.interactable = false;
            mIsPlayWithBot = true;
        }


        //---------------------------------------------------------------------
        public void OnStopWait()
        {
            GuiManager.Instance.HideTipsAndTricks();
            // Tips are hidden before the prompt appears. The prompt's OK sends the stop request,
            // while its Cancel and Escape just return to this page.
            GuiPageOkCancel.Instance.Select(this, EnumGuiId.STOP_WAIT_GAME, UserInfoClient.Instance.SendGameWaitStop);
        }


        //---------------------------------------------------------------------
        public void GamePrepare()
        {
            // Ignored while the page is not selected. Otherwise it marks every seat as found and
            // starts the timer at 5 with the restart flag false.
            if (!mIsSelected)
            {
                return;
            }

            OnWaitInfoChanged(GameManager.sGamePatterns[GuiManager.Instance.mGameStarterType].mNumPlayers, 5);
        }


        //---------------------------------------------------------------------
        public sealed override void SelectPrevPage()
        {
            OnStopWait();
        }
    }
}

/*
 * Keeps a two-team score header current. Init sets both labels to "0". OnScoreChanged shows the
 * running round scores and OnRoundEnd shows the round-end result, both read from
 * GameDominoClient's rules. Each method orders the two score slots so the player's team always
 * lands in mScoreMy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public abstract class GuiScoreGamePanel : MonoBehaviour
    {
        public EnumGameType mType;

        public abstract void Init();
        
        public abstract void OnScoreChanged();
        public abstract void OnRoundEnd();
    }
    
    public class GuiScoreGamePanelTwoTeams : GuiScoreGamePanel
    {
        public Text mScoreMy;
        public Text mScoreEnemy;

        public sealed override void Init()
        {
            mScoreMy.text = "0";
            mScoreEnemy.text = "0";
        }

        public sealed override void OnScoreChanged()
        {
            GameRules rules = GameDominoClient.Instance.mRules;
            int myId = GameDominoClient.Instance.mPlayerMy.mIdInGame;
            int score, bonus;

            // Seats 0 and 2 own score slot 0, and any other seat owns slot 1, so the slot queries
            // swap order between the branches.
            if (myId == 0 || myId == 2)
            {
                rules.GetRoundScore(0, out score, out bonus);
                // A positive bonus is appended as coloured "(+bonus)", so 8 with bonus 3 shows "8
                // (+3)"; otherwise only the score is shown.
                mScoreMy.text = bonus > 0 ? string.Concat(score, " <color=#EEE56EFF>(+", bonus.ToString(), ")</color>") : score.ToString();
                rules.GetRoundScore(1, out score, out bonus);
                mScoreEnemy.text = bonus > 0 ? string.Concat(score, " <color=#EEE56EFF>(+", bonus.ToString(), ")</color>") : score.ToString();
            }
            else
            {
                rules.GetRoundScore(1, out score, out bonus);
                mScoreMy.text = bonus > 0 ? string.Concat(score, " <color=#EEE56EFF>(+", bonus.ToString(), ")</color>") : score.ToString();
                rules.GetRoundScore(0, out score, out bonus);
                mScoreEnemy.text = bonus > 0 ? string.Concat(score, " <color=#EEE56EFF>(+", bonus.ToString(), ")</color>") : score.ToString();
            }
        }
        public sealed override void OnRoundEnd()
        {
            GameRules rules = GameDominoClient.Instance.mRules;
            int myId = GameDominoClient.Instance.mPlayerMy.mIdInGame;
            int score, bonus;
            bool unused;

            if (myId == 0 || myId == 2)
            {
                // Passes -1 as the round index instead of a history position, and discards the
                // fish-bonus flag.
                rules.GetRoundEndScore(0, out score, out bonus, out unused, -1);
                mScoreMy.text = bonus > 0 ? string.Concat(score, " <color=#EEE56EFF>(+", bonus.ToString(), ")</color>") : score.ToString();
                rules.GetRoundEndScore(1, out score, out bonus, out unused, -1);
                mScoreEnemy.text = bonus > 0 ? string.Concat(score, " <color=#EEE56EFF>(+", bonus.ToString(), ")</color>") : score.ToString();
            }
            else
            {
                rules.GetRoundEndScore(1, out score, out bonus, out unused, -1);
                mScoreMy.text = bonus > 0 ? string.Concat(score, " <color=#EEE56EFF>(+", bonus.ToString(), ")</color>") : score.ToString();
                rules.GetRoundEndScore(0, out score, out bonus, out unused, -1);
                mScoreEnemy.text = bonus > 0 ? string.Concat(score, " <color=#EEE56EFF>(+", bonus.ToString(), ")</color>") : score.ToString();
            }
        }
    }
}

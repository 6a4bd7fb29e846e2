/*
 * A page listing each round's scores for two-team games. OnGameStart clears earlier rows and
 * builds one row per entry in the rules' score history, then OnScoreChanged appends a row for the
 * newest entry. Each row is a clone of a hidden template holding a GuiScoreHelperTwoTeams. The
 * player's own team goes in column one and the other team in column two, with a fish image where
 * the rules report a fish bonus. OnRules looks up the rules text for the current game family and
 * opens it in the shared OK dialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public abstract class GuiScoreDetailPanel : GuiPage
    {
        public RectTransform mScoreContainer;
        public GameObject mScorePrefab;
        public GameObject mImageFish;
        public Text mGameInfo;

        private void Awake()
        {
            // Keeps the template from showing; CreateScore activates each clone only after filling
            // it.
            mScorePrefab.SetActive(false);
        }

        public abstract void OnScoreChanged();
        public abstract void OnGameStart();
    }

    public sealed class GuiScoreDetailPanelTwoTeams : GuiScoreDetailPanel
    {
        public sealed override EnumGuiId GetTitleText()
        {
            return EnumGuiId.DETAILED_SCORE;
        }
        public sealed override bool HasInfo()
        {
            return true;
        }
        public sealed override bool IsInfoBg()
        {
            return true;
        }
        public sealed override string InfoAssetName()
        {
            return "game_score_";
        }
        public void OnRules()
        {
            // The postfix picks the rules resource by game family, and any other game type returns
            // without a dialog. LoadInfoAssets then appends the language name, giving for example
            // "rules_rus_" plus the language.
            string postfix = string.Empty;

            int game = GameDominoClient.Instance.mPattern.mTypeId;
            if (game == (int)EnumGameType.KOZEL_RUS_PAIRED ||
                game == (int)EnumGameType.KOZEL_RUS_1_VS_1)
            {
                postfix = "rus_";
            }
            else if (
                game == (int)EnumGameType.KOZEL_EUR_PAIRED ||
                game == (int)EnumGameType.KOZEL_EUR_1_VS_1)
            {
                postfix = "eur_";
            }
            else if (
                game == (int)EnumGameType.PHONE_PAIRED ||
                game == (int)EnumGameType.PHONE_1_VS_1)
            {
                postfix = "phone_";
            }
            else
                return;
            string text = LocalizeManager.LoadInfoAssets("rules_" + postfix);
            // If the resource is missing or empty, no dialog opens.
            if (string.IsNullOrEmpty(text)) return;
            GuiPageOk.Instance.Select(this, text, null, EnumGuiId.OK, EnumGuiId.INFO, true);
        }

        public sealed override void Unselect(bool _isRealUnselect)
        {
            mIsSelected = false;
            // When _isRealUnselect is false, the page is only flagged unselected and stays active.
            if (_isRealUnselect) gameObject.SetActive(false);
            GuiManager.Instance.OnPageUnSelected(this, false);
        }

        public sealed override void Select(GuiPage _prevPage)
        {
            mIsSelected = true;
            gameObject.SetActive(true);
            GuiManager.Instance.OnPageSelected(this, false);
        }

        public sealed override void OnGameStart()
        {
            while (mScoreContainer.childCount > 1) GameObject.DestroyImmediate(mScoreContainer.GetChild(1).gameObject);
            // The loop keeps the container's first child and destroys the rest. DestroyImmediate
            // is needed because plain Destroy is deferred to the end of the frame, so childCount
            // would never drop inside the loop. Rows are then rebuilt for history indices 0 to
            // mScoreHistoryCount - 1.
            GameRules rules = GameDominoClient.Instance.mRules;
            for (int iter = 0; iter < rules.mScoreHistoryCount; ++iter) CreateScore(iter);

            mGameInfo.text = GuiManager.Instance.GetGameDescription(GameDominoClient.Instance.mPattern);
        }

        public sealed override void OnScoreChanged()
        {
            // Adds only the newest history entry, so it relies on the count having already been
            // increased.
            CreateScore(GameDominoClient.Instance.mRules.mScoreHistoryCount - 1);
        }

        private void CreateScore(int _curScoreId)
        {
            GameRules rules = GameDominoClient.Instance.mRules;
            int myId = GameDominoClient.Instance.mPlayerMy.mIdInGame;
            // Seats 0 and 2 share score slot 0, and seats 1 and 3 share slot 1. For example, seat
            // 3 gives myScoreId 1, so column one shows slot 1 and column two shows slot 0.
            int myScoreId = myId == 0 || myId == 2 ? 0 : 1;
            int score, bonus;
            bool isFishBonus;

            GameObject scoreObject = GameObject.Instantiate(mScorePrefab, mScoreContainer);
            // Resets the scale after the clone is parented under the container.
            scoreObject.transform.localScale = Vector3.one;
            GuiScoreHelperTwoTeams scoreHelper = scoreObject.GetComponent<GuiScoreHelperTwoTeams>();
            // Round numbers are shown 1-based, so history index 0 is labelled "1".
            scoreHelper.mRoundId.text = (_curScoreId + 1).ToString();

            rules.GetRoundEndScore(myScoreId, out score, out bonus, out isFishBonus, _curScoreId);
            if (isFishBonus)
            {
                GameObject fishObject = GameObject.Instantiate(mImageFish, scoreHelper.mFishRect1);

                Image image = fishObject.GetComponent<Image>();
                image.SetNativeSize();
                image.rectTransform.anchoredPosition = Vector2.zero;
                fishObject.transform.localScale = Vector3.one;
                fishObject.SetActive(true);
            }
            // A positive bonus is appended in coloured rich text, so score 12 with bonus 5 reads
            // "12 (+5)" with the bonus highlighted. A zero or negative bonus shows just the score.
            scoreHelper.mScore1.text = bonus > 0 ? string.Concat(score, " <color=#EEE56EFF>(+", bonus, ")</color>") : score.ToString();

            // Queries the slot opposite the player's team for column two.
            rules.GetRoundEndScore(myScoreId == 0 ? 1 : 0, out score, out bonus, out isFishBonus, _curScoreId);

            if (isFishBonus)
            {
                GameObject fishObject = GameObject.Instantiate(mImageFish, scoreHelper.mFishRect2);
                fishObject.transform.SetParent(scoreHelper.mFishRect2);

                Image image = fishObject.GetComponent<Image>();
                image.SetNativeSize();
                image.rectTransform.anchoredPosition = Vector2.zero;
                fishObject.transform.localScale = Vector3.one;
                fishObject.SetActive(true);
            }
            scoreHelper.mScore2.text = bonus > 0 ? string.Concat(score, " <color=#EEE56EFF>(+", bonus, ")</color>") : score.ToString();
            scoreObject.SetActive(true);
        }
    }
}

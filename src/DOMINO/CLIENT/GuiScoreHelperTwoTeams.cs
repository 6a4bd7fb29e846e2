/*
 * Holds one score row's labels and fish anchors for GuiScoreDetailPanelTwoTeams to fill, with
 * index 1 for the player's team.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiScoreHelperTwoTeams : MonoBehaviour
    {
        public Text mRoundId;
        public Text mScore1;
        public Text mScore2;
        public RectTransform mFishRect1;
        public RectTransform mFishRect2;
    }
}

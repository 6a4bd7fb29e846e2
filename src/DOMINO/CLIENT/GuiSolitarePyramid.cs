/*
 * Button handlers for the pyramid solitaire screen. Each forwards redeal, redeal-current or info
 * to the current game, and each is ignored while GameDominoClient's mIsProcessInput is false.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiSolitarePyramid : MonoBehaviour
    {
        public Button mRedealButton;
        public Button mRedealCurrentButton;
        public Button mInfoButton;

        public void OnRedeal()
        {
            if (GameDominoClient.Instance.mIsProcessInput)
                GameDominoClient.Instance.mCurGame.OnRedeal();
        }

        public void OnRedealCurrent()
        {
            if (GameDominoClient.Instance.mIsProcessInput)
                GameDominoClient.Instance.mCurGame.OnRedealCurrent();
        }

        public void OnInfo()
        {
            if (GameDominoClient.Instance.mIsProcessInput)
                GameDominoClient.Instance.mCurGame.OnInfo();
        }
    }
}

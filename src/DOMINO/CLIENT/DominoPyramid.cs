/*
 * Tracks the dominoes of a pyramid solitaire layout, row by row, and turns their scene tiles face
 * up. Each DominoPyramid links a slot to its DominoPrefab and records the DominoPattern it shows.
 * Each DominoPyramidLine holds the slots of one row and asks SolitaireGame_PYRAMID for the next
 * pattern every time it flips one. Flips are staggered by 0.15 s so the tiles turn one after
 * another.
 */
namespace DOMINO.CLIENT
{
    public class DominoPyramid : UnityEngine.MonoBehaviour
    {
        [UnityEngine.HideInInspector]
        public DominoPrefab mSceneDomino;
        [UnityEngine.HideInInspector]
        public int mLineId;
        [UnityEngine.HideInInspector]
        public int mIdInLine;
        [UnityEngine.HideInInspector]
        public int mIdInTable;
        [UnityEngine.HideInInspector]
        public bool mIsFaceUp;
        [UnityEngine.HideInInspector]
        public int mIdPattern;

        public void FaceUp(DominoPattern _pattern, float _time = 0)
        {
            // The collider is enabled here so the tile can be clicked once it is face up.
            mSceneDomino.GetComponent<UnityEngine.Collider>().enabled = true;
            mSceneDomino.Setup(_pattern.mValue1, _pattern.mValue2);
            mSceneDomino.FaceUp(GameDominoClient.QuaternionIdentity, _time);
            mIdPattern = _pattern.mId;
            mIsFaceUp = true;
        }
    }

    //======================================================
    public class DominoPyramidLine
    {
        public int mId;
        public DominoPyramid[] mDominoes;

        public DominoPyramidLine(int _id)
        {
            mId = _id;
            // Row n has n + 1 slots, so row 0 holds one domino and row 3 holds four.
            mDominoes = new DominoPyramid[_id + 1];
        }

        //======================================================
        public void ReInit()
        {
            for (int i = 0; i < mDominoes.Length; ++i)
            {
                mDominoes[i] = null;
            }
        }

        ///////////////////////////////////////////////////////
        public bool FaceUp(SolitaireGame_PYRAMID _game, out DominoPyramid _domino, ref float _time)
        {
            // Flips the row's dominoes from left to right, each drawing the game's next pattern.
            // It returns true and stops at the first empty slot, or returns false if every slot
            // was filled. _time moves forward by 0.15 for each flip and is passed by ref, so the
            // caller can continue the stagger on the next row. _domino ends as the last tile
            // flipped.
            _domino = null;
            DominoPyramid domino;
            for (int i = 0; i < mDominoes.Length; ++i)
            {
                domino = mDominoes[i];
                if (domino == null)
                {
                    return true;
                }
                domino.FaceUp(_game.GetNextDomino(), _time);
                _time = _time + 0.15f;
                _domino = domino;
            }
            return false;
        }

        ///////////////////////////////////////////
        public void FaceUpPartial(SolitaireGame_PYRAMID _game, out DominoPyramid _domino, float _time)
        {
            _domino = null;
            // Needs a row mId + 1 in _game.mLines, so this cannot be called on the last row.
            DominoPyramid[] nextLine = _game.mLines[mId + 1].mDominoes;
            DominoPyramid domino = null;

            for (int i = 0; i < mDominoes.Length; ++i)
            {
                domino = mDominoes[i];
                if (domino == null)
                {
                    return;
                }
                // A slot is flipped only when both neighbours in the next row are empty: slot 1 of
                // row 2 opens once slots 1 and 2 of row 3 are gone. _time is a copy here, so the
                // caller's clock does not move.
                if (nextLine[i] == null && nextLine[i + 1] == null)
                {
                    domino.FaceUp(_game.GetNextDomino(), _time);
                    _time += 0.15f;
                    _domino = domino;
                }
            }
        }
    }
}

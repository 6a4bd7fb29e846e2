/*
 * Sets what both phone variants share: a 28-domino deck, seven dominoes per hand, four open ends,
 * an end score of 50 and no domino importance. Each subclass then sets its own player count,
 * market and pairing.
 */
using UnityEngine;
using DOMINO;



namespace DOMINO
{
    public abstract class GamePattern_PHONE : GamePattern
    {
        public static int sMaxCountFromHands = 40;
        public static int sDomino_5_5 = 25;
        public GamePattern_PHONE()
        {
            mHasDominoImportance = false;
            mNumDominoInDeck = DominoPattern.sNumDomino28;
            mNumDominoInDeckNulable = mNumDominoInDeck - 1;
            mNumDominoInHand = 7;
            // The start domino differs from the Kozel patterns, which use 1 and 1 with id 7.
            mStartDominoValue1 = 2;
            mStartDominoValue2 = 3;
            mStartDominoId = 14;

            mNumEnds = 4;
            mDominoPatterns = DominoPattern.GetPatterns_28();
            mEndScore = 50;
        }
    }
}

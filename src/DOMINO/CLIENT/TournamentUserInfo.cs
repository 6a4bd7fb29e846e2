/*
 * Holds one reusable tournament standings entry, linked to its neighbours through mPrev and mNext
 * and optionally shown by a GuiTournamentPrefab. Init copies a pattern's data, and Clear unlinks
 * the entry and destroys its prefab object before reuse.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public class TournamentUserInfo : ReusableSecondHand
    {
        public int mUserId;
        public int  mPlace;
        public int  mStars;
        public int  mGameWins;
        public int  mGameCount;
        public float mScore;
        public bool mIsVip;
        public string mName;

        public TournamentUserInfo   mPrev = null;
        public TournamentUserInfo   mNext = null;

        public GuiTournamentPrefab  mPrefab = null;

        /// <summary>
        /// Only the id, links and prefab are reset; the other fields keep their values until Init
        /// overwrites them. The prefab's back reference is cleared before its object is destroyed.
        /// </summary>
        sealed override public void Clear()
        {
            mUserId = 0;
            mPrev = null;
            mNext = null;
            if (mPrefab != null)
            {
                mPrefab.mUserInfo = null;
                Object.DestroyImmediate(mPrefab.gameObject);
                mPrefab = null;
            }
        }

        /// <summary>
        /// Copies data fields only, so the links and prefab of this entry are left unchanged.
        /// </summary>
        public void Init(TournamentUserInfo _pattern)
        {
            mUserId    = _pattern.mUserId;
            mPlace     = _pattern.mPlace;
            mStars     = _pattern.mStars;
            mScore     = _pattern.mScore;
            mIsVip     = _pattern.mIsVip;
            mName      = _pattern.mName;
            mGameWins  = _pattern.mGameWins;
            mGameCount = _pattern.mGameCount;
        }
    }
}

/*
 * Player deck that scales its whole transform uniformly. When the row grows wider than mSizeMy it
 * shrinks, and as the row narrows it grows back toward sMyScale. The CheckAfterAdding call made at
 * the end of Center picks a target scale, and Update lerps the transform toward it.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public sealed class SceneDeckHelperMy : SceneDeckHelper
    {
        /// <summary>
        /// Размер стола для доминошек.
        /// </summary>
        [Tooltip("Размер стола для доминошек.")]
        public float mSizeMy = 0.7f;

        private static float sSpeedCenter = 4.0f;
        public static float sMyScale = 1.8f;
        private float mCurScale;
        private float mNextScale;
        private float mTime;

        protected sealed override void Clear()
        {
            // mTime of -1 stops any scale animation in progress.
            mTime = -1.0f;
            Vector3 pos = this.transform.position;
            pos.y = GameDominoClient.Instance.mDominoSizeHalf.y * sMyScale + mOriginY;
            this.transform.position = pos;
            mNextScale = sMyScale;
            mCurScale = sMyScale;

            this.transform.localScale = new Vector3(sMyScale, sMyScale, sMyScale);
        }

        protected sealed override void CheckAfterAdding()
        {
            float width = mDominosCount * GameDominoClient.Instance.mDominoSizeExpanded.x * mCurScale;
            if (width > mSizeMy)
            {
                // Example: 5 dominoes of expanded width 0.1 at scale 1.8 give a width of 0.9,
                // which is over 0.7. The target becomes 1.8 * 0.7 / 0.9 = 1.4.
                mNextScale = mCurScale * mSizeMy / width;
                mTime = GameManager.sSeconds;
            }
            else if (mCurScale < sMyScale)
            {
                // With no dominoes the width is 0 and the float division gives infinity, which the
                // cap turns back into sMyScale.
                mNextScale = mCurScale * mSizeMy / width;
                if (mNextScale > sMyScale)
                    mNextScale = sMyScale;
                mTime = GameManager.sSeconds;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (mTime < 0)
                return;
            // A speed of 4 ends the lerp after 0.25 of GameManager.sSeconds. The lerp starts from
            // mCurScale, which is updated only once t passes 1.
            float t = (GameManager.sSeconds - mTime) * sSpeedCenter;
            if (t > 1.0f)
            {
                mTime = -1;
                mCurScale = mNextScale;
                this.transform.localScale = new Vector3(mCurScale, mCurScale, mCurScale);
                return;
            }
            float scale = Mathf.Lerp(mCurScale, mNextScale, t);
            this.transform.localScale = new Vector3(scale, scale, scale);
        }
    }
}

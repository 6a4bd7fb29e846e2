/*
 * Shows an invited friend's answer by switching between three state objects: Ready(true) shows the
 * accept object, Ready(false) the wait object, and Cancel the decline object.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public class FriendGamePrefab : FriendInfoPrefab
    {
        [Tooltip("ожидаем друга")]
        public GameObject mWait;
        [Tooltip("друг принял игру")]
        public GameObject mReady;
        [Tooltip("друг отказался от игры")]
        public GameObject mCancel;

        //=============
        public void Ready(bool _isReady)
        {
            mWait.SetActive(!_isReady);
            mReady.SetActive(_isReady);
            mCancel.SetActive(false);
        }

        //=============
        public void Cancel()
        {
            mWait.SetActive(false);
            mReady.SetActive(false);
            mCancel.SetActive(true);
        }
    }
}

/*
 * Counts down to a UTC end time and shows the remaining time in a Text. StartTimer(int) sets the
 * deadline and arms updates; Update refreshes the text whenever GameManager.sMilliseconds passes
 * mUpdateTime, using the formatter chosen by mType, and deactivates the object once the deadline
 * passes. StartTimer(EnumGuiId) shows fixed localized text without counting.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class TimerReverse : MonoBehaviour
    {
        [System.Serializable]
        public enum EnumTimerType
        {
            FULL,
            MINUTES,
            MORE_THAN_20_MIN,

            COUNT,
        }

        public Text         mTimerText;
        public EnumTimerType mType = EnumTimerType.FULL;

        public long           mUpdatePeriod = 1000;//msec

        private DateTime       mEndDateTime;
        /// <summary>
        /// Next refresh time in GameManager.sMilliseconds units; 0 means idle, and 1 forces a
        /// refresh on the first Update.
        /// </summary>
        private long           mUpdateTime = 0;

        delegate bool TimerWork(TimeSpan _ts, Text _text);
        /// <summary>
        /// Indexed by mType, so the order must follow the enum, with COUNT sizing the array.
        /// </summary>
        private TimerWork[] mWorkDelegates = new TimerWork[(int)EnumTimerType.COUNT]
        {
           WorkFullString,
           WorkMinutes,
           Work20Min,
        };

        public void StopTimer()
        {
            gameObject.SetActive(false);
            mUpdateTime = 0;
        }

        public void StartTimer(EnumGuiId _textId)
        {
            mUpdateTime = 0;
            mTimerText.text = LocalizeManager.GetGuiText(_textId);
            gameObject.SetActive(true);
        }

        public void StartTimer(int _sec, bool _isRestart = false)
        {
            DateTime endDateTime = DateTime.UtcNow.AddSeconds(_sec);
            // A restart only shortens a running timer: with 30 s left, restarting with 60 is
            // ignored, while restarting with 10 replaces it.
            if (_isRestart && mUpdateTime > 0 && endDateTime > mEndDateTime)
            {
                return;
            }
            mEndDateTime = endDateTime;
            mUpdateTime = 1;
            mTimerText.text = string.Empty;
            gameObject.SetActive(true);
        }

        public bool IsExpired()
        {
            return  mEndDateTime < DateTime.UtcNow;
        }

        public bool IsChanged()
        {
            return mUpdateTime < GameManager.sMilliseconds;
        }

        private void Update()
        {
            if (mUpdateTime > 0 && mUpdateTime < GameManager.sMilliseconds)
            {
                if (IsExpired())
                {
                    StopTimer();
                    return;
                }

                TimeSpan ts = mEndDateTime - DateTime.UtcNow;
                // A formatter returning false causes a one-second refresh instead of
                // mUpdatePeriod.
                if (mWorkDelegates[(int)mType](ts, mTimerText))
                {
					mUpdateTime = GameManager.sMilliseconds + mUpdatePeriod;
				}
                else
                {
                    mUpdateTime = GameManager.sMilliseconds + 1000;
                }
            }
        }

        private static bool WorkFullString(TimeSpan ts, Text _text)
        {
            // For example, 1 day 2 hours shows "1" and the day symbol, 1 h 5 min shows "01:05:00",
            // and 4 min 7 s shows "04:07".
            if (ts.Days > 0)
                _text.text = ts.Days + " " + LocalizeManager.GetGuiText(EnumGuiId.DAYS_SYMBOL);
            else if (ts.Hours > 0)
                _text.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
            else
                _text.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
            return true;
        }

        private static bool WorkMinutes(TimeSpan ts, Text _text)
        {
            // ts.Days is not checked, and minutes and seconds appear only when under an hour
            // remains.
            if (ts.Hours > 0)
                _text.text = "> 1 " + LocalizeManager.GetGuiText(EnumGuiId.DAYS_SYMBOL);
            else
                _text.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
            return true;
        }

        private static bool Work20Min(TimeSpan ts, Text _text)
        {
            // Above 20 minutes the fixed text refreshes at mUpdatePeriod; at or below it,
            // returning false makes the digits update every second.
            if (ts.TotalMinutes > 20)
            {
                _text.text = LocalizeManager.GetGuiText(EnumGuiId.MORE_THAN_20_MIN);
                return true;
            }
            else
            {
                _text.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
                return false;
            }
        }
    }
}

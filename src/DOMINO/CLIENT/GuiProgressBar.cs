/*
 * Counts a fixed duration down on a Slider. Show stores an end time on the GameManager millisecond
 * clock and the reciprocal of the duration. Each frame, Update fills the slider from 0 toward 1.
 * Once the remaining whole seconds go negative, the bar deactivates itself and hands its optional
 * wait command to GameDominoClient.CommandFinish. Subclasses override UpdatePrivate, which gets
 * the remaining whole seconds each frame; GuiProgressBarMy uses it to rewrite a localized
 * countdown label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    [RequireComponent(typeof(Slider))]
    public class GuiProgressBar : MonoBehaviour
    {
        protected Slider mSlider;
        /// <summary>
        /// A negative value means no countdown is running: Update returns at once, and Hide puts it
        /// back to -1.
        /// </summary>
        protected long mEndTime = -1;
        protected float mTimeParam;
        private DominoCommand mWaitCommand;

        private void Awake()
        {
            mSlider = GetComponent<Slider>();
        }

        public virtual void Show(long _time, EnumGuiId _info, DominoCommand _WaitCommand = null)
        {
            mEndTime = GameManager.sMilliseconds + _time;
            // The reciprocal lets Update scale by multiplying. With a duration of 0, the remaining
            // time is never positive, so this value is never used and the slider goes straight to
            // full.
            mTimeParam = 1.0f / _time;
            gameObject.SetActive(true);
            mWaitCommand = _WaitCommand;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            mEndTime = -1;
        }

        private void Update()
        {
            if (mEndTime < 0) return;

            // Example: with a 4000 ms duration and 1000 ms left, value is 1000 and the slider
            // shows 1 - 1000 * (1/4000) = 0.75.
            int value = (int)(mEndTime - GameManager.sMilliseconds);
            if (value > 0)
                mSlider.value = 1.0f - value * mTimeParam;
            else
                mSlider.value = 1.0f;

            // Integer division truncates toward zero, so 2500 ms gives 2 and anything from -1 to
            // -999 ms gives 0. The bar therefore closes only once at least a full second has
            // passed the end time, and UpdatePrivate(0) keeps being called during that second.
            value /= 1000;
            if (value < 0)
            {
                gameObject.SetActive(false);
                if (mWaitCommand != null)
                {
                    GameDominoClient.Instance.CommandFinish(mWaitCommand);
                    mWaitCommand = null;
                }
                return;
            }

            UpdatePrivate(value);
        }

        protected virtual void UpdatePrivate(int _diff)
        {
        }
    }

    public class GuiProgressBarMy : GuiProgressBar
    {
        public Text mInfoText;

        private EnumGuiId mInfoId;
        private int mPrevSeconds;

        public sealed override void Show(long _time, EnumGuiId _info, DominoCommand _WaitCommand)
        {
            base.Show(_time, _info, _WaitCommand);
            mInfoId = _info;
            // Seeds the label with the full duration in whole seconds, so 4500 ms shows 4.
            mPrevSeconds = (int)(_time / 1000);
            mInfoText.text = LocalizeManager.GetGuiText(mInfoId, mPrevSeconds);
        }

        protected sealed override void UpdatePrivate(int _diff)
        {
            // Reformats the localized text only when the whole-second count changes, not every
            // frame.
            if (_diff != mPrevSeconds)
            {
                mPrevSeconds = _diff;
                mInfoText.text = LocalizeManager.GetGuiText(mInfoId, mPrevSeconds);
            }
        }
    }
}

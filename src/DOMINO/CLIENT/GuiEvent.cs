/*
 * Base for event items on the events page. Subclasses do the selection and timing; the base
 * handles whether the reminder icon can be clicked from the user's stored reminder settings.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public abstract class GuiEvent : MonoBehaviour
    {
        /// <summary>
        /// About 200/255 gray, used for disabled text.
        /// </summary>
        public static readonly Color sTextDisabledColor = new Color(0.784f, 0.784f, 0.784f, 1f);
        protected const int SECONDS_IN_MINUTE = 60;

        public Button mIcon, mIconType, mBg, mGetButton, mRewardButton;
        public TimerReverse mTimer;
        public Text mReward, mName, mGetText;
        public EnumEventType mEventType;
        [HideInInspector]
        public int mTime;
        [HideInInspector]
        public bool mIsActive;
        protected bool mIsRemind;
        protected int mUpdateTime;
        public abstract bool UpdateUnselected(bool _isReset);
        public abstract void Select();
        public abstract void Invoke(bool _isSelected);
        protected bool IsRemind()
        {
            return UserInfoClient.Instance.IsRemindEvent((int)mEventType);
        }
        public virtual bool IsNotVisible()
        {
            return false;
        }
        /// <summary>
        /// The value returned by SetRemindClient becomes the active flag for SetupRemind.
        /// </summary>
        public void OnRemind()
        {
            SetupRemind(UserInfoClient.Instance.SetRemindClient((int)mEventType));
        }
        /// <summary>
        /// The icon is interactable only when the event is active and a reminder is set for this
        /// event type. The events page is then refreshed in either case.
        /// </summary>
        protected void SetupRemind(bool _isActive)
        {
            mIsRemind = IsRemind();
            if (_isActive)
                mIconType.interactable = mIsRemind;
            else
                mIconType.interactable = false;
            GuiPageEvents.Instance.UpdateUnselected();
        }
    }
}

/*
 * An options tab binding graphics, sound, vibration, consent and avatar controls to OptionsClient.
 * Select copies the current options into mStartOptions and loads the controls while mIsSelectPhase
 * makes the handlers return early. Each handler then applies its change straight to OptionsClient.
 * Unselect passes the snapshot to SaveOptions, which sends only if something differs. Sound
 * changes also schedule a sample click one second later, which Update plays.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiTabOptions : MonoBehaviour
    {
        public Toggle mLowGraphics;
        public Toggle mMediumGraphics;
        public Toggle mHighGraphics;
        public Slider mSoundLevel;
        public Toggle mVibration;
        public Toggle mGdrp;
        public Toggle mLoadAvatars;

        private Options mStartOptions;
        private long mSoundLevelTime;
        /// <summary>
        /// True only while Select is writing control values, so the handlers ignore those writes
        /// instead of applying them as user changes.
        /// </summary>
        private bool mIsSelectPhase;
    
        public void Select()
        {
            mIsSelectPhase = true;
            mSoundLevelTime = 0;
            // This copy is taken before any edit, so Unselect can tell whether anything changed.
            mStartOptions = new Options(OptionsClient.Instance);

            int graphics = mStartOptions.mGraphicLevel;
            // Any stored level other than LOW or MEDIUM, including HIGH, turns on the high toggle.
            if (graphics == (int)EnumOptionsGraphicLevel.LOW)
            {
                mLowGraphics.isOn = true;
                mMediumGraphics.isOn = false;
                mHighGraphics.isOn = false;
            }
            else if (graphics == (int)EnumOptionsGraphicLevel.MEDIUM)
            {
                mMediumGraphics.isOn = true;
                mLowGraphics.isOn = false;
                mHighGraphics.isOn = false;
            }
            else
            {
                mHighGraphics.isOn = true;
                mLowGraphics.isOn = false;
                mMediumGraphics.isOn = false;
            }
            mSoundLevel.value = (float)mStartOptions.mSoundEffectLevel;
            mVibration.gameObject.SetActive(true);
            mVibration.isOn = mStartOptions.mVibration;
            mGdrp.isOn = UserInfoClient.Instance.IsAccessGdrp();
            mGdrp.gameObject.SetActive(true);
            mLoadAvatars.isOn = mStartOptions.mLoadAvatars;

            mIsSelectPhase = false;
        }

        public void Unselect()
        {
            if (mStartOptions != null)
            {
                // Clearing the snapshot keeps a second Unselect from sending again.
                OptionsClient.Instance.SaveOptions(mStartOptions);
                mStartOptions = null;
            }
        }

        private void Update()
        {
            // When the deadline set by OnChangeSoundEffectLevel passes, it plays a button click as
            // a sample at the new volume, unless the slider is at 0. It then clears the deadline.
            if (mSoundLevelTime > 0 && mSoundLevelTime < GameManager.sMilliseconds)
            {
                if (mSoundLevel.value > 0)
                    GuiManager.Instance.OnButtonClick();

                mSoundLevelTime = 0;
            }
        }

        public void OnChangeGraphicLevel(Toggle _toggle)
        {
            // A toggle turning off is ignored, so only the one turning on applies its level. Any
            // toggle other than low or medium applies HIGH.
            if (mIsSelectPhase || !_toggle.isOn) return;

            if (_toggle == mLowGraphics) OptionsClient.Instance.SetupGraphicLevel((int)EnumOptionsGraphicLevel.LOW);
            else if (_toggle == mMediumGraphics) OptionsClient.Instance.SetupGraphicLevel((int)EnumOptionsGraphicLevel.MEDIUM);
            else OptionsClient.Instance.SetupGraphicLevel((int)EnumOptionsGraphicLevel.HIGH);
        }
    
        public void OnChangeSoundEffectLevel()
        {
            if (mIsSelectPhase) return;
            int level = (int)mSoundLevel.value;
            OptionsClient.Instance.SetupSoundEffectLevel(level);
            // The sample is armed only if none is pending, so a drag with changes at 0, 300 and
            // 700 ms plays a single click at about 1000 ms. A level of 0 never arms it.
            if (mSoundLevelTime == 0 && level > 0)
                mSoundLevelTime = GameManager.sMilliseconds + 1000;
        }

        public void OnVibration()
        {
            if (mIsSelectPhase) return;
            OptionsClient.Instance.mVibration = mVibration.isOn;

            if (mVibration.isOn)
                GuiManager.Instance.OnVibrate();
        }

        public void OnLoadAvatars()
        {
            if (mIsSelectPhase) return;
            OptionsClient.Instance.mLoadAvatars = mLoadAvatars.isOn;
        }

        public void OnGdrp()
        {
            if (mIsSelectPhase) return;

            // Consent is stored through UserInfoClient, not OptionsClient, so it is outside the
            // snapshot comparison in SaveOptions.
            UserInfoClient.Instance.SetupAccessGdrp(mGdrp.isOn);
        }
    }
}

/*
 * Client-side options singleton. The constructor registers Instance and sets defaults. Init maps
 * the PC graphics levels to their plain equivalents and applies graphics and sound. The setters
 * check the range before storing and applying. SaveOptions sends the options to the lobby only
 * when they differ from a given snapshot and a lobby connection exists.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
	public class OptionsClient : Options
	{
        public static OptionsClient Instance;

        public OptionsClient()
		{
			Instance = this;
			mGraphicLevel = (int)EnumOptionsGraphicLevel.MEDIUM;
			mSoundEffectLevel = 100;
			mVibration = false;
            mLoadAvatars = true;
		}

		public void Init()
		{
            // MEDIUM_PC becomes MEDIUM and HIGH_PC becomes HIGH before the level is applied.
            if (mGraphicLevel == (int)EnumOptionsGraphicLevel.MEDIUM_PC)
                mGraphicLevel = (int)EnumOptionsGraphicLevel.MEDIUM;
            else if (mGraphicLevel == (int)EnumOptionsGraphicLevel.HIGH_PC)
                mGraphicLevel = (int)EnumOptionsGraphicLevel.HIGH;

            SetupGraphicLevel(mGraphicLevel);
			SetupSoundEffectLevel(mSoundEffectLevel);
		}
		
		public void SetupGraphicLevel(int level)
		{
			// Levels outside 0 to COUNT - 1 are ignored and the stored level is kept. An accepted
			// level is used directly as the Unity quality index, and true also applies the
			// expensive settings changes.
			if (level < 0 || level >= (int)EnumOptionsGraphicLevel.COUNT) return;
			mGraphicLevel = level;
			QualitySettings.SetQualityLevel(mGraphicLevel, true);
		}
		
		public void SetupSoundEffectLevel(int soundLevel)
		{
			// Only 0 to 100 is accepted; 150 or -1 leaves the stored level unchanged.
			if (soundLevel < 0 || soundLevel > 100) return;
			mSoundEffectLevel = soundLevel;
			GuiManager.Instance.SetupSoundEffectLevel(soundLevel);
		}
		public void SaveOptions (Options _startOptions)
        {
            if (_startOptions.mGraphicLevel != mGraphicLevel ||
                _startOptions.mSoundEffectLevel != mSoundEffectLevel ||
                _startOptions.mVibration != mVibration ||
                _startOptions.mLoadAvatars != mLoadAvatars)
            {
                // Without a lobby connection, the differing options are not sent.
                if (UserInfoClient.sLobbyConnectionClient != null)
                {
                    UserInfoClient.sLobbyConnectionClient.SendSaveOptions(this);
                }
            }
        }
	}
}

/*
 * Player settings that are copied, sent and received as two ints and two bools; Read replaces
 * out-of-range values with defaults instead of failing.
 */
using UnityEngine.Networking;

namespace DOMINO
{
    public class Options : Identified
    {
        public int mGraphicLevel;
        public int mSoundEffectLevel;
        public bool mVibration;
        public bool mLoadAvatars;

        public Options()
        {
        }

        public Options(Options _pattern)
        {
            mGraphicLevel = _pattern.mGraphicLevel;
            mSoundEffectLevel = _pattern.mSoundEffectLevel;
            mVibration = _pattern.mVibration;
            mLoadAvatars = _pattern.mLoadAvatars;
        }

        public override sealed void Clear()
        {
        }

        public void Write(NetworkWriter _stream)
        {
            _stream.Write(mGraphicLevel);
            _stream.Write(mSoundEffectLevel);
            _stream.Write(mVibration);
            _stream.Write(mLoadAvatars);
        }

        /// <summary>
        /// Field order must match Write exactly, since the stream carries no field tags.
        /// </summary>
        public bool Read(NetworkReader _stream)
        {
            mGraphicLevel = _stream.ReadInt32();
            // A graphic level outside 0 to COUNT minus one falls back to MEDIUM.
            if(mGraphicLevel < 0 || mGraphicLevel >= (int)EnumOptionsGraphicLevel.COUNT)
            {
                mGraphicLevel = (int)EnumOptionsGraphicLevel.MEDIUM;
            }
            mSoundEffectLevel = _stream.ReadInt32();
            // A sound level outside 0 to 100 becomes 100, so both -5 and 150 read as 100.
            if (mSoundEffectLevel < 0 || mSoundEffectLevel > 100)
            {
                mSoundEffectLevel = 100;
            }
            mVibration = _stream.ReadBoolean();
            mLoadAvatars = _stream.ReadBoolean();
            // Always true; invalid values are corrected above rather than reported.
            return true;
        }
    }
}

/*
 * Holds one user's profile and progression: identity, chips and tickets, level, tournament and
 * game counters, and two bit sets. mFlags stores account links, rewards and one-off markers
 * through the FLAG constants. mRemindFlags stores one bit per event type. GameEnd updates the
 * counters and level after each game, and the Is and Set methods read or change single bits.
 */
using UnityEngine;
using System;

namespace DOMINO
{
    public abstract class UserInfo : OccupyableSecondHand
    {
        public int mUserId;
        public int mLangId;     // не используется здесь, для запроса предварительных данных необязательный параметр
        public string mNickName;
        public string mAvatarUrl;
        public string mEmail;

        /// <summary>
        /// Expiry on the GameManager.sSecondsRelative scale; VIP is active while this value is
        /// later than that clock.
        /// </summary>
        public int mVipTime;
        public int mTickets;

        public bool mIsInviteOnlyFromFriends;  //ЛИПИМ информацию о приватности (при входе в игру от сервера)

        public int mLevel;
        public float mLevelScore;
        public int mChips;
        public int mDayChipsTime;   // время последнего получения ежедневных фишек
        public int mLevelChipsTime; // счетчик фишек, получаемый за повышение уровня
        public int mRandomGameChipsTime;            // Счетчик фишек, получаемых за случайную игру
        public int mTicketsTime;    // время последнего пересчета билетов
        
        public int mTournamentId;
        public float mTournamentScore;
        public int mTournamentStars;
        public int mTournamentStarsId;
        public int mTournamentGameWins;
        public int mTournamentGameCount;

        public int mGameWins;
        public int mGameCount;
        public int mGameSurrendered;

        public int mTournaments;
        public int mEventAdsTime;       // время просмотра рекламы с целью получения 100 фишек

        /// <summary>
        /// Bit values for mFlags; each is a distinct power of two, so they combine with | and are
        /// tested with &amp;.
        /// </summary>
        public const int FLAG_RANDOM_GAME_PLAYED = 1; // Если флага нет то первый раз идет игра случайного режима - присваивается бот.
        public const int FLAG_LINK_WITH_GOOGLE = 2;
        public const int FLAG_LINK_WITH_VK = 4;
        public const int FLAG_ADS_VIEWED = 8;
        public const int _NOT_USED_1 = 16;
        public const int FLAG_TOURNAMENT_END = 32;
        public const int FLAG_LINK_WITH_OK = 64;
        public const int FLAG_REWARD_OK = 128;
        public const int FLAG_REWARD_VK = 256;
        public const int FLAG_REWARD_GOOGLE = 512;
        public const int FLAG_EVENT_ADS_VIEWED = 1024;
        public const int FLAG_GDRP = 2048;            // согласие на передачу данных
        public const int FLAG_LINK_WITH_FB = 4096;
        public const int FLAG_REWARD_FB = 8192;

        public int mFlags;
        public int mRemindFlags;    // обратная логика: если флажек есть пользователь не хочет показывать информацию по данному событию
        public int mIdVk;
        public long mIdOk;
        public long mIdFb;

        // Statistics
        public int mFriendsInvited;

        protected UserInfo() : base() 
        {
        }
        
        /// <summary>
        /// Resets identity, links, flags and invite count, with mUserId -1; level, chips, tickets,
        /// VIP and tournament fields keep their values.
        /// </summary>
        public override void Clear()
        {
            mUserId = -1;
            mNickName = null;
            mAvatarUrl = null;
            mEmail = null;
            mFlags = 0;
            mRemindFlags = 0;
            mIdVk = 0;
            mIdOk = 0;
            mIdFb = 0;

            mFriendsInvited = 0;
        }

        /// <summary>
        /// True when VIP time is not in the future and no tickets remain; when mVipTime equals
        /// sSecondsRelative, both this and IsVip return false.
        /// </summary>
        public bool HasNotGameEnter()
        {
            return mVipTime < GameManager.sSecondsRelative
                && mTickets == 0;
        }

        /// <summary>
        /// True when the chips do not cover NetworkableConfig.GameCost.
        /// </summary>
        public bool HasNotGameChips()
        {
            return mChips < NetworkableConfig.GameCost;
        }

        // return true if level up
        public bool GameEnd(bool _isWin, bool _isNeedChips, float _nextLevelScore)
        {
            // Records one finished game. Tournament counters change only when mTournamentId
            // matches GameManager.sTournamentId, and chips are added only for a win with
            // _isNeedChips.
            mGameCount++;
            float _levelScore = 0;

            if (_isWin)
            {
                mGameWins++;

                if (mTournamentId == GameManager.sTournamentId)
                {
                    mTournamentGameCount++;
                    mTournamentGameWins++;
                }

                if (_isNeedChips) { mChips += NetworkableConfig.GameChipsReward; }
                _levelScore = NetworkableConfig.LevelScoreWinner;

                
            }
            else
            {
                if (mTournamentId == GameManager.sTournamentId)
                    mTournamentGameCount++;

                _levelScore = NetworkableConfig.LevelScoreLooser;
            }

            // A VIP with stars multiplies the base score by 1 + stars × VipStarExpUp; for example,
            // 10 points, 2 stars and a factor of 0.1 give 10 + 10 × 2 × 0.1 = 12.
            if (mVipTime > GameManager.sSecondsRelative && mTournamentStars > 0)
            {
                _levelScore += _levelScore * mTournamentStars * NetworkableConfig.VipStarExpUp;
            }

            mLevelScore += _levelScore;
            
            // At most one level is gained per call, and the excess carries over: 95 + 12 against
            // 100 gives one more level and a score of 7. A score still above the next threshold
            // waits for the next game.
            if (mLevelScore >= _nextLevelScore)
            {
                mLevel++;
                mLevelScore = mLevelScore - _nextLevelScore;
                // Resets the level-up chip counter for the new level.
                mLevelChipsTime = 0;

				return true;
            }

			return false;
        }

        /// <summary>
        /// A guest has none of the four account link bits set.
        /// </summary>
        public bool IsGuest()
        {
            return !IsLinkWithGoogle() && !IsLinkWithVk() && !IsLinkWithOk() && !IsLinkWithFb();
        }

        /// <summary>
        /// The reward and link pairs below test a bit with &amp; and set it with |; none of them
        /// can clear it.
        /// </summary>
        public bool IsRewardGoogle()
        {
            return (mFlags & FLAG_REWARD_GOOGLE) == FLAG_REWARD_GOOGLE;
        }

        public void SetRewardGoogle()
        {
            mFlags |= FLAG_REWARD_GOOGLE;
        }

        public bool IsRewardVk()
        {
            return (mFlags & FLAG_REWARD_VK) == FLAG_REWARD_VK;
        }

        public void SetRewardVk()
        {
            mFlags |= FLAG_REWARD_VK;
        }

        public bool IsRewardOk()
        {
            return (mFlags & FLAG_REWARD_OK) == FLAG_REWARD_OK;
        }

        public void SetRewardOk()
        {
            mFlags |= FLAG_REWARD_OK;
        }

        public bool IsRewardFb()
        {
            return (mFlags & FLAG_REWARD_FB) == FLAG_REWARD_FB;
        }

        public void SetRewardFb()
        {
            mFlags |= FLAG_REWARD_FB;
        }

        public bool IsLinkWithGoogle()
        {
            return (mFlags & FLAG_LINK_WITH_GOOGLE) == FLAG_LINK_WITH_GOOGLE;
        }

        public void SetLinkedWithGoogle()
        {
            mFlags |= FLAG_LINK_WITH_GOOGLE;
        }

        public bool IsLinkWithVk()
        {
            return (mFlags & FLAG_LINK_WITH_VK) == FLAG_LINK_WITH_VK;
        }

        public void SetLinkedWithVk()
        {
            mFlags |= FLAG_LINK_WITH_VK;
        }

        public bool IsLinkWithOk()
        {
            return (mFlags & FLAG_LINK_WITH_OK) == FLAG_LINK_WITH_OK;
        }

        public void SetLinkedWithOk()
        {
            mFlags |= FLAG_LINK_WITH_OK;
        }

        public bool IsLinkWithFb()
        {
            return (mFlags & FLAG_LINK_WITH_FB) == FLAG_LINK_WITH_FB;
        }

        public void SetLinkedWithFb()
        {
            mFlags |= FLAG_LINK_WITH_FB;
        }

        public bool IsEventAdsViewed()
        {
            return (mFlags & FLAG_EVENT_ADS_VIEWED) == FLAG_EVENT_ADS_VIEWED;
        }

        /// <summary>
        /// Set methods that take _yes set the bit when it is true and clear it when it is false.
        /// </summary>
        public void SetEventAdsViewed(bool _yes)
        {
            if (_yes)
            {
                mFlags |= FLAG_EVENT_ADS_VIEWED;
            }
            else
            {
                mFlags &= ~FLAG_EVENT_ADS_VIEWED;
            }
        }

        public bool IsRandomGamePlayed()
        {
            return (mFlags & FLAG_RANDOM_GAME_PLAYED) == FLAG_RANDOM_GAME_PLAYED;
        }

        public void SetRandomGamePlayed(bool _yes)
        {
            if (_yes)
            {
                mFlags |= FLAG_RANDOM_GAME_PLAYED;
            }
            else
            {
                mFlags &= ~FLAG_RANDOM_GAME_PLAYED;
            }
        }
        
        public bool IsAccessGdrp()
        {
            return (mFlags & FLAG_GDRP) == FLAG_GDRP;
        }

        public void SetAccessGdrp(bool _yes)
        {
            if (_yes)
            {
                mFlags |= FLAG_GDRP;
            }
            else
            {
                mFlags &= ~FLAG_GDRP;
            }
        }

        public void SetTournamentEnd(bool _isEnd)
        {
            if (_isEnd)
            {
                mFlags |= FLAG_TOURNAMENT_END;
            }
            else
            {
                mFlags &= ~FLAG_TOURNAMENT_END;
            }
        }

        public bool IsTournamentEnd()
        {
            return (mFlags & FLAG_TOURNAMENT_END) == FLAG_TOURNAMENT_END;
        }


        public bool IsAdsViewed()
        {
            return false;
        }

        public void SetAdsViewed(bool _yes)
        {
            mFlags &= ~FLAG_ADS_VIEWED;
        }

        /// <summary>
        /// _type selects bit 1 &lt;&lt; _type, and a clear bit means the reminder is shown; for
        /// example, type 3 tests bit 8. C# masks shift counts to five bits, so type 32 would share
        /// a bit with type 0.
        /// </summary>
        public bool IsRemindEvent(int _type)
        {
            int _bit = 1 << _type;
            return (mRemindFlags & _bit) != _bit;
        }

        /// <summary>
        /// _yes true clears the bit so the reminder shows again; false sets the bit to suppress it.
        /// </summary>
        public void SetRemindEvent(int _type, bool _yes)
        {
            int _bit = 1 << _type;

            if (_yes)
            {
                mRemindFlags &= ~_bit;
            }
            else
            {
                mRemindFlags |= _bit;
            }
        }

        /// <summary>
        /// Active only while mVipTime is strictly later than GameManager.sSecondsRelative.
        /// </summary>
        public bool IsVip()
        {
            return mVipTime > GameManager.sSecondsRelative;
        }
    }

    /// <summary>
    /// Explicit numbers fix each member's value, and COUNT is one past the last member, at 11.
    /// </summary>
    [Serializable]
    public enum EnumEventType
    {
        DAY_CHIPS = 0,
        LEVEL_CHIPS = 1,
        RANDOM_GAME = 2,
        TICKETS = 3,
        LINK_WITH_GOOGLE = 4,
        LINK_WITH_VK = 5,
        TOURNAMENT = 6,
        STARS_TO_VIP = 7,
        LINK_WITH_OK = 8,
        LINK_WITH_FB = 9,
        INVITE_FRIENDS = 10,
        COUNT = 11,
    }
}

/*
 * Identifies message texts, mostly errors, by Int32 ids; NONE is 0, and COUNT comes last, so it
 * equals the number of ids before it.
 */
using System;

namespace DOMINO
{
    public enum EnumWordsId : Int32
    {
        NONE = 0,
        VIP_EXPIRED,
        ERROR_NO_TICKETS,
        PURCHASE_NOT_COMPLETE,
        ERROR_BAD_LOGIN,
        ERROR_USER_BLOCKED,
        ERROR_BAD_USER_NAME,
        ERROR_NO_GAME_SERVERS,
        EERROR_FRIEND_NOT_FOUND,
        ERROR_BAD_FRIEND_ID,
        ERROR_DB,
        ERROR_BAD_GAME,
        ERROR_NO_CHIPS,
        ERROR_BAD_VERSION,
        ERROR_BAD_REPORT,
        REPORT_OK,
        ERROR_SIGN_GOOGLE,
        ERROR_SIGN_VK,
        ERROR_ALREADY_IN_TOURNAMENT,
        ERROR_TOURNAMENT_NOT_START,
        ERROR_SIGN_OK,
        ERROR_SIGN_FB,
        ERROR_ADS_NOT_VIEWED,
        /// <summary>
        /// COUNT is 23 here; a new id added before COUNT raises it, and one inserted mid-list
        /// shifts the values after it.
        /// </summary>
        COUNT
    };
}

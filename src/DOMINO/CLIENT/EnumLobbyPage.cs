/*
 * Lists the lobby pages as serializable Int32 values starting at zero. COUNT comes last, so its
 * value, 15, equals the number of pages before it.
 */
using System;

namespace DOMINO.CLIENT
{
    [Serializable]
    public enum EnumLobbyPage : Int32
    {
        GAMES = 0,
        FRIENDS,
        GAME_WITH_FRIENDS,
        GAME_RANDOM,
        STORE,
        NO_TICKETS,
        ADD_DELETE_FRIEND,
        OK_CANCEL,
        OK,
        PROFILE,
        SEND_REPORT,

        FRIENDS_SOCIALS,
        FIRST_LOGIN,
        EVENTS,
        STATISTIC,
        COUNT
    }
}

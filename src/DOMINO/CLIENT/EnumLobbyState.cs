/*
 * Lists the lobby states as Int32 values from Idle = 0, covering connection, login, lobby and
 * game-start steps.
 */
using System;
namespace DOMINO.CLIENT
{
    public enum EnumLobbyState : Int32
    {
        Idle = 0,
        Connection,
        GetCharacters,
        CharacterSelect,
        SendGetUserInfo,
        LogedIn,
        Disconnected,
        Connected,
        ConnectionBadVersion,
        IN_LOBBY,
        SendGameWaitStart,
        SendGameWaitStop,
        GameWaitStart,
        GamePrepare,
        LobbyGameReady,
        Handover,
        /// <summary>
        /// GameStart is the last member, with value 16, and there is no COUNT member.
        /// </summary>
        GameStart,
    }
}

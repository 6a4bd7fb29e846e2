namespace DOMINO
{
    // Lobby server message ids, as short constants for RegisterHandler.
    public static class EnumNetworkLobbyMessageCode
    {
        /// <summary>
        /// Equals EnumRpc.RpcLobbyBadCommand and must fit in a short for this constant to compile.
        /// </summary>
        public const short BadCommand = (short)EnumRpc.RpcLobbyBadCommand;
    }
}

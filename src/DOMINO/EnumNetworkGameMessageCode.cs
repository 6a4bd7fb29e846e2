/*
 * GameServer writes the seven Rpc ids as messages to its seats' clients and dispatches on the four
 * Cmd ids that it reads from them. Because these are constants, a value that does not fit in a
 * short fails to compile instead of wrapping.
 */
namespace DOMINO
{
    // Game server message ids, as short constants for RegisterHandler and StartMessage.
    public static class EnumNetworkGameMessageCode
    {
        public const short GameStart = (short)EnumRpc.RpcGameStart;
        public const short RoundEnd = (short)EnumRpc.RpcGameRoundEnd;
        public const short PlayerStep = (short)EnumRpc.RpcGamePlayerStep;
        public const short PlayerStepCanNot = (short)EnumRpc.RpcGamePlayerStepCanNot;
        public const short GameSnap = (short)EnumRpc.RpcGameSnap;
        public const short PlayerGetMarket = (short)EnumRpc.RpcGamePlayerGetMarket;
        public const short GameIsNotAwake = (short)EnumRpc.RpcGameIsNotAwake;

        /// <summary>
        /// UserReady is handled before the session has a seat, and the other three are ignored
        /// until it has one.
        /// </summary>
        public const short UserReady = (short)EnumRpc.CmdGameUserReady;
        public const short UserPlayerStep = (short)EnumRpc.CmdGamePlayerStep;
        public const short UserIsNotAwake = (short)EnumRpc.CmdGamePlayerIsNotAwake;
        public const short Capitulate = (short)EnumRpc.CmdGameCapitulate;
    }
}

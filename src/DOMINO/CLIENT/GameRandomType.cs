namespace DOMINO.CLIENT
{
    // Game types as int constants, for case labels on a game type index.
    public static class GameRandomType
    {
        /// <summary>
        /// Each WITH_BOTS name maps to a paired type, and each WITHOUT_BOTS name to the matching
        /// 1-vs-1 type of the same rules.
        /// </summary>
        public const int WITH_BOTS = (int)EnumGameType.KOZEL_RUS_PAIRED;
        public const int WITHOUT_BOTS = (int)EnumGameType.KOZEL_RUS_1_VS_1;
        public const int WITH_BOTS_500 = (int)EnumGameType.KOZEL_EUR_PAIRED;
        public const int WITHOUT_BOTS_500 = (int)EnumGameType.KOZEL_EUR_1_VS_1;
        public const int WITH_BOTS_PHONE = (int)EnumGameType.PHONE_PAIRED;
        public const int WITHOUT_BOTS_PHONE = (int)EnumGameType.PHONE_1_VS_1;
    }
}

namespace DOMINO
{
    // GamePattern.mTypeId of each pattern: its index in GamePattern.Create and EnumGameType.
    public static class GAME_DOMINO_PATTERN_TYPE
    {
        public const int GAME_DOMINO_PATTERN_KOZEL_RUS_PAIRED = (int)EnumGameType.KOZEL_RUS_PAIRED;
        public const int GAME_DOMINO_PATTERN_KOZEL_RUS_1_VS_1 = (int)EnumGameType.KOZEL_RUS_1_VS_1;
        /// <summary>
        /// These values come straight from EnumGameType, so they match the creator order only while
        /// the enum keeps that order.
        /// </summary>
        public const int PATTERN_GAME_PHONE_PAIRED = (int)EnumGameType.PHONE_PAIRED;
        public const int PATTERN_GAME_PHONE_1_VS_1 = (int)EnumGameType.PHONE_1_VS_1;
    }
}

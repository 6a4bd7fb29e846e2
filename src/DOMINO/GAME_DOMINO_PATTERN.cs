/*
 * Each pattern index equals its EnumGameType value, so a game's type picks its pattern in
 * GameManager.sGamePatterns directly.
 */
namespace DOMINO
{
    // Indexes into GameManager.sGamePatterns.
    public static class GAME_DOMINO_PATTERN
    {
        public const int GAME_PATTERN_KOZEL_DOMINO_RUS_PAIRED = (int)EnumGameType.KOZEL_RUS_PAIRED;
        public const int GAME_PATTERN_KOZEL_DOMINO_RUS_1_VS_1 = (int)EnumGameType.KOZEL_RUS_1_VS_1;
        /// <summary>
        /// These two names point at the EUR paired and EUR one-versus-one types.
        /// </summary>
        public const int GAME_PATTERN_KOZEL_DOMINO = (int)EnumGameType.KOZEL_EUR_PAIRED;
        public const int GAME_PATTERN_NO_KOZEL_DOMINO = (int)EnumGameType.KOZEL_EUR_1_VS_1;
        public const int GAME_PATTERN_KOZEL_KIDS_EUR = (int)EnumGameType.KOZEL_KIDS_EUR;
        public const int GAME_PATTERN_KOZEL_KIDS_RUS = (int)EnumGameType.KOZEL_KIDS_RUS;
    }
}

/*
 * Enumerations for game variants, game states and graphics levels; where a COUNT member exists, it
 * equals the number of members listed before it.
 */
using System;
using UnityEngine;

namespace DOMINO
{
	[Serializable]
	public enum EnumGameType
	{
		KOZEL_RUS_PAIRED,
		KOZEL_RUS_1_VS_1,

		KOZEL_EUR_PAIRED,
		KOZEL_EUR_1_VS_1,

		PHONE_PAIRED,
		PHONE_1_VS_1,

		KOZEL_KIDS_EUR,
		KOZEL_KIDS_RUS,

		COUNT,

	}
	
	public enum EnumGameState
	{
		IDLE,
		WAIT_USERS,
		START,
		END,
		INIT,
		BETWEEN_ROUNDS,
		ROUND_END,
		RETAKE,
	}

    public enum EnumOptionsGraphicLevel
    {
        LOW,
        MEDIUM,
        HIGH,
        MEDIUM_PC,
        HIGH_PC,
        COUNT
    }
}

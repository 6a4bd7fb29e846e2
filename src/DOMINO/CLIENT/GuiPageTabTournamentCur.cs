/*
 * Leaderboard tab for the current tournament. It supplies its description text id and sets mIsCur
 * to true.
 */
using UnityEngine;
using DominoNetwork;

namespace DOMINO.CLIENT
{
	public class GuiPageTabTournamentCur : GuiPageTabTournament
	{
		//==========================================================================================
		
		public GuiPageTabTournamentCur()
		{
		}
		
		//==========================================================================================
		
		protected sealed override EnumGuiId GetTournamentDesc()
		{
			return EnumGuiId.TOURNAMENT_CUR_DESC;
		}

		//==========================================================================================
		
		public sealed override void Init()
		{
			// mIsCur set here makes own-row stats come from live local data and is passed to
			// SendTournamentInfo.
			mIsCur = true;
			base.Init();
		}

		//==========================================================================================
	}
}

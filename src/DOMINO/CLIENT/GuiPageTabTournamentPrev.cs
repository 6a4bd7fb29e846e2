/*
 * Leaderboard tab for the previous tournament. It supplies its description text id and sets mIsCur
 * to false.
 */
using UnityEngine;
using DominoNetwork;

namespace DOMINO.CLIENT
{
	public class GuiPageTabTournamentPrev : GuiPageTabTournament
	{
		//==========================================================================================
		
		public GuiPageTabTournamentPrev()
		{
		}
		
		//==========================================================================================
		
		protected sealed override EnumGuiId GetTournamentDesc()
		{
			return EnumGuiId.TOURNAMENT_PREV_DESC;
		}
		
		//==========================================================================================
		
		public sealed override void Init()
		{
			// With mIsCur false, own-row stats are taken from the values in TournamentInfo instead
			// of local live data.
			mIsCur = false;
			base.Init();
		}

		//==========================================================================================
	}
}

/*
 * A table domino: its two values, the table end it went to, array and scene ids, and two links in
 * mEnds to other table dominoes.
 */
using UnityEngine;

namespace DOMINO
{
	public class TableDomino
	{
		public int mIdInArray;
		public int mDominoValue1;
		public int mDominoValue2;
		public int mTableEnd;
		
		public TableDomino[] mEnds = new TableDomino[2];
		
		public int mIdInScene;
		
		public TableDomino(int _id)
		{
			this.mIdInArray = _id;
		}
		
		public TableDomino(int _id, int _DominoValue1, int _DominoValue2, int _TableEnd)
		{
			this.mIdInArray = _id;
			this.mDominoValue1 = _DominoValue1;
			this.mDominoValue2 = _DominoValue2;
			this.mTableEnd = _TableEnd;
		}
	}

}

/*
 * Keeps a row of dominoes parented under this transform. Only the first mDominosCount list entries
 * are live. Each domino records its list index (mIdInDeck) and its slot in the visual row
 * (mRealIdInDeck), and the two diverge after ReplaceDomino. Adding moves a domino to the next
 * slot. Every removal lowers the count and then calls Center, which renumbers slots, re-spreads
 * the row around zero and runs the CheckAfterAdding hook. Clear(bool) latches the base height and
 * orientation that later placement reads.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DOMINO.CLIENT
{
	public class SceneDeckHelper : MonoBehaviour
	{
        [HideInInspector]
        public bool mIsPlayer;
        /// <summary>
        /// float.MaxValue means the starting height has not been captured yet. The first
        /// Clear(bool) stores transform.position.y and later clears reuse it, so repeated lifts
        /// never accumulate.
        /// </summary>
        protected float mOriginY = float.MaxValue;
        /// <summary>
        /// Entries past mDominosCount may be null or stale. AddDomino overwrites them before it
        /// grows the list.
        /// </summary>
        protected List<DominoPrefab> mDominos = new List<DominoPrefab>();
        private static float sSpeedCenter = 5.0f;
        public int mDominosCount;

        // Очищает стол.
        public void Clear(bool _isPlayer = true)
        {
            mIsPlayer = _isPlayer;
            if (mOriginY >= float.MaxValue)
                mOriginY = this.transform.position.y;
            // Entries are nulled rather than removed, so the list keeps its length and later adds
            // reuse the slots.
            mDominosCount = 0;
            for (int i = 0; i < mDominos.Count; ++i)
                mDominos[i] = null;
            Clear();
        }

        protected virtual void Clear()
        {
            Vector3 pos = this.transform.position;
            // Raises the deck half a domino above the stored origin: mDominoSizeHalf.y for the
            // player, mDominoSizeHalf.x for any other deck.
            pos.y = (mIsPlayer ? GameDominoClient.Instance.mDominoSizeHalf.y : GameDominoClient.Instance.mDominoSizeHalf.x) + mOriginY;
            this.transform.position = pos;
        }

        /// <summary>
        /// Проверка после добавления.
        /// </summary>
        protected virtual void CheckAfterAdding() { }

        /// <summary>
		/// Поднимает доминошку со стола.
		/// </summary>
		/// <param name='_domino'>
		/// Доминошка.
		/// </param>
		public void AddDominoFromMarket(DominoPrefab _domino, DominoCommand _command)
        {
            float sizeExpandedX = mIsPlayer ? GameDominoClient.Instance.mDominoSizeExpanded.x : GameDominoClient.Instance.mDominoSizeExpanded.y;
            // With 2 dominoes already in the row and spacing 1, x is -0.5. The current dominoes
            // sit at -0.5 and 0.5, and the new one goes to -0.5 + 2 = 1.5, one slot past the right
            // end. Nothing re-centres the row here.
            float x = (1.0f - mDominosCount) * 0.5f * sizeExpandedX;
            AddDomino(new Vector3(x + sizeExpandedX * mDominosCount, 0, 0), _domino, _command, 0, 2.0f);
        }

		/// <summary>
		/// Добавляет домино.
		/// </summary>
		/// <param name='_pos'>
		/// Позиция добавления.
		/// </param>
		/// <param name='_domino'>Домино.</param>
		public void AddDomino(Vector3 _pos, DominoPrefab _domino, DominoCommand _command, float _addTime, float _speed = 1.4f)
		{
            // Reuses a vacated entry past the live count before appending, so the list grows only
            // to the largest size the deck has held.
            if (mDominosCount < mDominos.Count)
                mDominos[mDominosCount] = _domino;
            else
                mDominos.Add(_domino);
            _domino.mIdInDeck = mDominosCount;
            _domino.mRealIdInDeck = mDominosCount;
            _domino.mCanUsed = false;
            ++mDominosCount;
			Transform dominoT = _domino.transform;
            dominoT.SetParent(this.transform);
			// A negative _addTime snaps the domino into place with Translate. Otherwise Goto
			// animates it, using _command, _addTime and _speed.
			if(_addTime < 0.0f)
				_domino.Translate(_pos, mIsPlayer ? GameDominoClient.QuaternionIdentity : GameDominoClient.QuaternionIdentityMarket);
			else
				_domino.Goto(_pos, mIsPlayer ? GameDominoClient.QuaternionIdentity : GameDominoClient.QuaternionIdentityMarket, _command, 2, _addTime, _speed, 0.4f);
		}

		/// <summary>
		/// Устанавливает доминошку.
		/// </summary>
		/// <param name='_id'>Индекс доминошки в колоде.</param>
		/// <param name='_value1'>Значение 1.</param>
		/// <param name='_value2'>Значение 2.</param>
		public DominoPrefab SetupDomino(int _id, int _value1, int _value2)
		{
            // _id is a list index (mIdInDeck), not a visual slot.
            return mDominos[_id].Setup(_value1, _value2);
		}

        /// <summary>
        /// Moves the last live entry into the removed index and fixes its mIdInDeck, but leaves its
        /// visual slot alone. Center then closes the gap at the removed domino's slot. Example:
        /// with count 4 and index 1 removed, entry 3 moves to index 1, entry 3 is nulled and count
        /// becomes 3.
        /// </summary>
        public void ReplaceDomino(int _dominoInDeckId)
        {
            --mDominosCount;
            DominoPrefab domino = mDominos[_dominoInDeckId];
            mDominos[_dominoInDeckId] = mDominos[mDominosCount];
            mDominos[_dominoInDeckId].mIdInDeck = _dominoInDeckId;
            mDominos[mDominosCount] = null;
            Center(domino.mRealIdInDeck);
        }

		/// <summary>
		/// Удаляет последнюю доминошку в колоде.
		/// </summary>
		public void RemoveLastDomino()
		{
            Center(mDominos[--mDominosCount].mRealIdInDeck);
            mDominos[mDominosCount] = null;
		}

        /// <summary>
        /// берет последнюю доминошку в колоде.
        /// </summary>
        public DominoPrefab TakeLastDomino()
        {
            // Unlike RemoveLastDomino, this entry is not nulled. It stays past the live count
            // until AddDomino overwrites it.
            DominoPrefab domino = mDominos[--mDominosCount];
            Center(domino.mRealIdInDeck);
            return domino;
        }

        /// <summary>
        /// Slots above _realIdInDeck drop by one, and then each domino is sent to (1 - count) / 2 *
        /// spacing + slot * spacing. Example: four dominoes at spacing 1 with slot 1 removed give
        /// count 3, slots 2 and 3 become 1 and 2, and x lands at -1, 0 and 1. Every caller here
        /// lowers mDominosCount before calling.
        /// </summary>
        public void Center(int _realIdInDeck)
        {
            float sizeExpandedX = mIsPlayer ? GameDominoClient.Instance.mDominoSizeExpanded.x : GameDominoClient.Instance.mDominoSizeExpanded.y;
            float x = (1.0f - mDominosCount) * 0.5f * sizeExpandedX;
            Vector3 pos = GameDominoClient.Vector3Zero;
            for (int i = 0; i < mDominosCount; ++i)
            {
                DominoPrefab domino = mDominos[i];
                if (domino.mRealIdInDeck > _realIdInDeck)
                    --domino.mRealIdInDeck;
                pos.x = x + sizeExpandedX * domino.mRealIdInDeck;
                // Usable dominoes stay pushed out along z by DominoPrefab.sCanUsedPosition through
                // re-centring, and their current rotation is kept.
                pos.z = mDominos[i].mCanUsed ? DominoPrefab.sCanUsedPosition : 0;
                mDominos[i].Goto(pos, mDominos[i].transform.localRotation, null, 0, 0, sSpeedCenter, 0);
            }

            CheckAfterAdding();
        }

        /// <summary>
		/// Получает домино в колоде по значениям.
		/// </summary>
		/// <returns>Домино.</returns>
		/// <param name='_value1'>Значение 1.</param>
		/// <param name='_value2'>Значение 2.</param>
		public DominoPrefab GetDomino(int _value1, int _value2)
        {
            DominoPrefab domino;
            for (int i = 0; i < mDominosCount; ++i)
            {
                domino = mDominos[i];
                if (domino != null)
                {
                    // Either orientation matches, so (2,5) finds a domino stored as (5,2). The
                    // first match is returned, and null when none matches.
                    if ((domino.mValue1 == _value1 && domino.mValue2 == _value2) || (domino.mValue2 == _value1 && domino.mValue1 == _value2))
                        return domino;
                }
            }
            return null;
        }

        /// <summary>
        /// Получает любое домино.
        /// </summary>
        /// <returns>Домино.</returns>
        public DominoPrefab GetRandomDomino()
        {
            return mDominos[RandomGenerator.Range(0, mDominosCount)];
        }

        /// <summary>
        /// Делает доминошки доступными к использованию.
        /// </summary>
        /// <param name='_dominoCanUsed'>Массив значений.</param>
        public void DominoCanUsed(List<int> _dominoCanUsed)
        {
            DominoCanNotUsed();
            int value1;
            int value2;
            DominoPrefab domino;
            for (int i = 0; i < mDominosCount; ++i)
            {
                domino = mDominos[i];
                // Values are read as flat pairs, so {1,3, 6,6} names (1,3) and (6,6).
                // DominoCanNotUsed has already reset every live domino, so only dominoes matched
                // in this call end up usable.
                for (int j = 0; j < _dominoCanUsed.Count; j += 2)
                {
                    value1 = _dominoCanUsed[j];
                    value2 = _dominoCanUsed[j + 1];
                    if ((domino.mValue1 == value1 && domino.mValue2 == value2) || (domino.mValue2 == value1 && domino.mValue1 == value2))
                    {
                        // Я нашел домино в колоде, которую можно использовать.
                        domino.CanUsed();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Resets every live domino except list index _selected. The default -1 matches no index,
        /// so all of them are reset.
        /// </summary>
        public void DominoCanNotUsed(int _selected = -1)
        {
            for (int i = 0; i < mDominosCount; ++i)
            {
                if (i == _selected)
                    continue;
                mDominos[i].CanNotUsed();
            }
        }
    }
}

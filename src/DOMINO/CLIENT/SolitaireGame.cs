/*
 * Runs domino solitaire on the client. SolitaireGame holds shared setup and a factory table, and
 * SolitaireGame_PYRAMID implements a pyramid game in which two face-up dominoes whose pips total
 * 12 are removed together. Start wraps each scene domino in a DominoPyramid component, and
 * RedealCurrent deals the table face down into rows of 1, 2, 3 and more dominoes before queuing
 * the face-up and input commands. A domino gets its values only when it is turned face up, drawn
 * from a pool of patterns. OnDominoSelect pairs clicks, RemovePair moves a pair to side stacks and
 * turns up freed neighbours, and ProcessInputDo enables the redeal buttons only when no pair
 * totals 12.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
	public abstract class SolitaireGame
	{
        protected delegate SolitaireGame SolitaireGameCreator();
        /// <summary>
        /// Factory table indexed by game type. Only type 0, the pyramid, is registered, and Create
        /// calls its entry to build a new instance.
        /// </summary>
        private static SolitaireGameCreator[] sSolitaireGameCreators = new SolitaireGameCreator[] { SolitaireGame_PYRAMID.Create };

        public static SolitaireGame Create(int _type)
        {
            return sSolitaireGameCreators[_type]();
        }

        public abstract void AfterRedeal(DominoCommand _command);
        public abstract void Start(DominoCommand _command);
        public abstract void StartFaceUp();
        public abstract void OnDominoSelect(DominoPrefab _domino);
        public abstract void ProcessInputDo();
        public abstract void Clear();

        /// <summary>
        /// Кол-во костей игре
        /// </summary>
        protected int mDominoCount = DominoPattern.sNumDomino28;
        protected DominoPrefab[] mSceneDominos;
        protected GuiPlayer mPlayerMy;
        
        public virtual void Init(GuiPlayer[] _guiPlayers)
        {
            mSceneDominos = GameDominoClient.Instance.mSceneDominos;
            SceneDeckHelper marketDeck = GameDominoClient.Instance.mMarketDeck;
            // Init snaps every scene domino into the market row, because an add time of -1 selects
            // Translate. The row starts 13.5 domino y sizes left of zero and steps by the expanded
            // y size; 13.5 is half of 27, the number of gaps between 28 dominoes.
            float x = -13.5f * GameDominoClient.Instance.mDominoSize.y;
            Vector3 pos = GameDominoClient.Vector3Zero;
            DominoPrefab domino;
            for (int i = 0; i < mDominoCount; ++i)
            {
                pos.x = x + i * GameDominoClient.Instance.mDominoSizeExpanded.y;
                domino = mSceneDominos[i];
                marketDeck.AddDomino(pos, domino, null, -1);
            }

            // Solitaire uses a single player panel. Index 0 is shown with its message closed, and
            // panels 1 to 3 are hidden, so _guiPlayers needs at least four entries.
            mPlayerMy = _guiPlayers[0];
            mPlayerMy.mMessage.Close();
            _guiPlayers[0].gameObject.SetActive(true);
            _guiPlayers[1].gameObject.SetActive(false);
            _guiPlayers[2].gameObject.SetActive(false);
            _guiPlayers[3].gameObject.SetActive(false);

            GuiManager.Instance.mSolitarePyramid.gameObject.SetActive(true);
        }

        public virtual void OnRedeal()
        {
        }

        public virtual void OnRedealCurrent()
        {
        }

        public virtual void OnInfo()
        {
        }
	}

    public class SolitaireGame_PYRAMID : SolitaireGame
    {
        public DominoPyramidLine[] mLines { get; protected set; }
        private int mLinesCount;
        /// <summary>
        /// Live count of table dominoes. Removals null the entries past it.
        /// </summary>
        private int mTableDominoesCount;
        private DominoPyramid[] mTableDominoes;

        /// <summary>
        /// Pool of pattern indices still free for face-up draws. Only the first mDeckHelperCount
        /// entries are live.
        /// </summary>
        private int[] mDeckHelper;
        private int mDeckHelperCount;
        private DominoPattern[] mDominoPatterns;

        /// <summary>
        /// Currently highlighted domino, or null; at most one is selected at a time.
        /// </summary>
        private DominoPyramid mSelectedDomino;

        private Vector3 mLeftPairs;
        private Vector3 mRightPairs;
        /// <summary>
        /// Pairs removed since Start. This count decides which side stack receives the next pair.
        /// </summary>
        private int mPairsCount;

        public static SolitaireGame Create()
        {
            return new SolitaireGame_PYRAMID();
        }

        public sealed override void Init(GuiPlayer[] _guiPlayers)
        {
            base.Init(_guiPlayers);
            GuiManager.Instance.mSolitarePyramid.gameObject.SetActive(true);
            // Both redeal buttons start disabled. ProcessInputDo enables them once no removable
            // pair is left.
            GuiManager.Instance.mSolitarePyramid.mRedealButton.interactable = false;
            GuiManager.Instance.mSolitarePyramid.mRedealCurrentButton.interactable = false;
        }

        public sealed override void Start(DominoCommand _command)
        {
            // Start resets a full 28-domino game. Its arrays are allocated on the first call and
            // reused afterwards.
            mPairsCount = 0;
            mSelectedDomino = null;
            mTableDominoesCount = DominoPattern.sNumDomino28;
            if (mDeckHelper == null)
                mDeckHelper = new int[mTableDominoesCount];
            for (int i = 0; i < mTableDominoesCount; ++i)//доминошки которые можно выбрать
                mDeckHelper[i] = i;
            // The pool starts as the indices 0 to 27 in order, and GetNextDomino draws from it at
            // random.
            mDeckHelperCount = mTableDominoesCount;
            mDominoPatterns = DominoPattern.GetPatterns_28();
            if (mTableDominoes == null)
                mTableDominoes = new DominoPyramid[mTableDominoesCount];
            DominoPrefab domino = null;
            DominoPyramid tableDomino;
            for (int i = 0; i < mTableDominoesCount; ++i)
            {
                domino = mSceneDominos[i];
                domino.GetComponent<Collider>().enabled = false;
                // The DominoPyramid component is added once per scene domino, on its own
                // GameObject, and reused by later Starts. mSceneDomino points back to the
                // DominoPrefab.
                tableDomino = domino.GetComponent<DominoPyramid>();
                if (tableDomino == null)
                    tableDomino = domino.gameObject.AddComponent<DominoPyramid>();
                tableDomino.mSceneDomino = domino;
                mTableDominoes[i] = tableDomino;
            }

            // Seven lines of 1 to 7 slots hold 28 dominoes. RedealCurrent recomputes mLinesCount
            // when fewer dominoes remain.
            mLinesCount = 7;
            if (mLines == null)
            {
                mLines = new DominoPyramidLine[7];
                for (int i = 0; i < 7; ++i)
                    mLines[i] = new DominoPyramidLine(i);
            }

            // Stack origins for removed pairs sit 2.9 expanded depths ahead of the table
            // connector, shifted 0.6 of the scene width to the left and to the right.
            mLeftPairs = GameDominoClient.Instance.mGameScene.mTableConnector.position;
            mLeftPairs.z += GameDominoClient.Instance.mDominoSizeExpanded.z * 2.9f;
            mRightPairs = mLeftPairs;
            mLeftPairs.x -= GameDominoClient.Instance.mGameScene.mSizeX * 0.6f;
            mRightPairs.x += GameDominoClient.Instance.mGameScene.mSizeX * 0.6f;

            RedealCurrent(_command);
        }

        /// <summary>
        /// Deals the first mTableDominoesCount entries of mTableDominoes face down, row by row, and
        /// gives each domino its line, slot and table index. Row i holds up to i+1 dominoes and
        /// sits i expanded depths further along -z. Example: with 12 dominoes left, rows 0 to 3
        /// take 10, row 4 takes 2 and mLinesCount becomes 5. Each Goto gets 0.15 more add time than
        /// the previous one, so the deal ripples across the table.
        /// </summary>
        private void RedealCurrent(DominoCommand _command)
        {
            Vector3 size = GameDominoClient.Instance.mDominoSizeExpanded;
            Vector3 pos = GameDominoClient.Instance.mGameScene.mTableConnector.position;
            float offsetZ = size.z * 2.9f;
            pos.z += offsetZ;
            // The table connector is enlarged to 1.3 while the pyramid is dealt; Clear sets it
            // back to one.
            GameDominoClient.Instance.mTableConnector.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            Vector3 linePos;
            Vector3 dominoPos;
            int id = 0;
            DominoPrefab domino = null;
            float addTime = 0;
            DominoPyramid pyramid;
            DominoPyramidLine line;
            for (int i = 0; i < 7; ++i)
                mLines[i].ReInit();
            for (int i = 0; i < 7; ++i)
            {
                line = mLines[i];
                linePos = pos;
                linePos.z -= i * size.z;
                // Row i starts (i+1)/2 widths left of the top position and steps one width per
                // slot. For example, row 2 gets x offsets of -1.5, -0.5 and 0.5 widths.
                linePos.x -= (i + 1) * 0.5f * size.x;
                dominoPos = linePos;
                for (int j = 0; j < i + 1; ++j)
                {
                    pyramid = mTableDominoes[id];
                    domino = pyramid.mSceneDomino;
                    domino.GetComponent<Collider>().enabled = false;
                    line.mDominoes[j] = pyramid;
                    pyramid.mLineId = i;
                    pyramid.mIdInLine = j;
                    pyramid.mIdInTable = id;
                    // Every dealt domino starts face down; StartFaceUp and RemovePair decide which
                    // ones turn up.
                    pyramid.mIsFaceUp = false;

                    domino.transform.SetParent(GameDominoClient.Instance.mTableConnector);

                    domino.Goto(dominoPos, GameDominoClient.QuaternionEnemyFaceUp, null, 1, addTime, 1.4f, 0.6f);
                    dominoPos.x += size.x;
                    addTime += 0.15f;
                    ++id;
                    // Stops mid-row once all remaining dominoes are dealt, which leaves the last
                    // line partly filled.
                    if (id >= mTableDominoesCount)
                        break;
                }
                mLinesCount = i + 1;
                if (id >= mTableDominoesCount)
                    break;
            }
            // The last domino dealt carries _command.
            domino.mWaitCommand = _command;

            // Queued in order: turn up the starting dominoes, then check for removable pairs.
            GameDominoClient.Instance.AddSolitaireCommand(new SolitaireCommandStartFaceUp());
            GameDominoClient.Instance.AddSolitaireCommand(new SolitaireCommandProcessInput());
        }

        /// <summary>
        /// Full redeal. It drops any selection, blocks input and both buttons, and sends all
        /// mDominoCount scene dominoes into the market row, each 0.15 later than the previous one.
        /// The last domino carries a new SolitaireCommandStart, which is also queued.
        /// </summary>
        public sealed override void OnRedeal()
        {
            if (mSelectedDomino != null)
            {
                mSelectedDomino.GetComponent<Renderer>().material = GameManagerClientLobby.Instance.mNormalMaterial;
                mSelectedDomino = null;
            }
            GameDominoClient.Instance.mIsProcessInput = false;
            GuiManager.Instance.mSolitarePyramid.mRedealButton.interactable = false;
            GuiManager.Instance.mSolitarePyramid.mRedealCurrentButton.interactable = false;
            SceneDeckHelper marketDeck = GameDominoClient.Instance.mMarketDeck;
            marketDeck.Clear(false);
            // Starting 13.5 expanded sizes left of zero places 28 dominoes from -13.5 to 13.5
            // spacings, centred on zero.
            float x = -13.5f * GameDominoClient.Instance.mDominoSizeExpanded.y;
            Vector3 pos = GameDominoClient.Vector3Zero;
            float time = 0;
            DominoPrefab domino = null;
            for (int i = 0; i < mDominoCount; ++i)
            {
                pos.x = x + i * GameDominoClient.Instance.mDominoSizeExpanded.y;
                domino = mSceneDominos[i];
                marketDeck.AddDomino(pos, domino, null, time);
                time += 0.15f;
            }
            DominoCommand command = new SolitaireCommandStart();
            domino.mWaitCommand = command;
            GameDominoClient.Instance.AddSolitaireCommand(command, true);
        }

        public sealed override void OnInfo()
        {
            GuiPageOk.Instance.Select(null, EnumGuiId.INFO_PYRAMID, null, EnumGuiId.OK, EnumGuiId.DESCRIPTION, true);
        }

        /// <summary>
        /// Redeals only the dominoes still on the table. Each face-up one returns its pattern index
        /// to mDeckHelper, so that value can be drawn again, while face-down ones never drew a
        /// value. Removed pairs are no longer in mTableDominoes and stay out. The last domino moved
        /// carries a queued SolitaireCommandRedeal.
        /// </summary>
        public sealed override void OnRedealCurrent()
        {
            // Nothing is left to redeal once every pair is removed.
            if (mTableDominoesCount == 0)
                return;
            if (mSelectedDomino != null)
            {
                mSelectedDomino.GetComponent<Renderer>().material = GameManagerClientLobby.Instance.mNormalMaterial;
                mSelectedDomino = null;
            }
            GameDominoClient.Instance.mIsProcessInput = false;
            GuiManager.Instance.mSolitarePyramid.mRedealButton.interactable = false;
            GuiManager.Instance.mSolitarePyramid.mRedealCurrentButton.interactable = false;
            SceneDeckHelper marketDeck = GameDominoClient.Instance.mMarketDeck;
            marketDeck.Clear(false);
            float x = -13.5f * GameDominoClient.Instance.mDominoSizeExpanded.y;
            Vector3 pos = GameDominoClient.Vector3Zero;
            DominoPyramid domino = null;
            float time = 0;
            for (int i = 0; i < mTableDominoesCount; ++i)
            {
                domino = mTableDominoes[i];
                if (domino.mIsFaceUp)
                    mDeckHelper[mDeckHelperCount++] = domino.mIdPattern;
                pos.x = x + i * GameDominoClient.Instance.mDominoSizeExpanded.y;
                marketDeck.AddDomino(pos, domino.mSceneDomino, null, time);
                time += 0.15f;
            }
            DominoCommand command = new SolitaireCommandRedeal();
            domino.mSceneDomino.mWaitCommand = command;
            GameDominoClient.Instance.AddSolitaireCommand(command, true);
        }

        public sealed override void AfterRedeal(DominoCommand _command)
        {
            RedealCurrent(_command);
        }

        /// <summary>
        /// Turns up the top domino and the bottom line. When the bottom line's FaceUp returns true
        /// and there are at least two lines, part of the line above it is turned up too. upDomino
        /// tracks the last domino reported, and GameDominoClient's current command is attached to
        /// that domino.
        /// </summary>
        public sealed override void StartFaceUp()
        {
            float addTime = 0;
            DominoPyramid upDomino = mLines[0].mDominoes[0];            
            if (upDomino != null)
            {
                // Values are assigned at flip time by drawing from the pattern pool.
                upDomino.FaceUp(GetNextDomino(), 0);
                addTime += 0.15f;
            }        
            DominoPyramid lastDomino;
            if (mLines[mLinesCount - 1].FaceUp(this, out lastDomino, ref addTime))
            {
                if(lastDomino != null)
                upDomino = lastDomino;
                if (mLinesCount - 1 > 0)
                {
                    mLines[mLinesCount - 2].FaceUpPartial(this, out lastDomino, addTime);
                    if (lastDomino != null)
                        upDomino = lastDomino;
                }            
            }
            else
            {
                if (lastDomino != null)
                    upDomino = lastDomino;
            }

            upDomino.mSceneDomino.mWaitCommand = GameDominoClient.Instance.mCurCommand;
        }

        /// <summary>
        /// Checks each unordered pair of face-up table dominoes once, because j starts past i. Any
        /// pair whose four values total 12, such as (6,2) with (3,1), disables both redeal buttons
        /// and returns. The buttons are enabled only when no such pair exists.
        /// </summary>
        public sealed override void ProcessInputDo()
        {
            DominoPyramid domino;
            DominoPyramid dominoCompare;
            int dominoSum;
            for (int i = 0; i < mTableDominoesCount; ++i)
            {
                domino = mTableDominoes[i];
                if (!domino.mIsFaceUp)
                    continue;
                dominoSum = domino.mSceneDomino.mValue1 + domino.mSceneDomino.mValue2;
                for (int j = i + 1; j < mTableDominoesCount; ++j)
                {
                    dominoCompare = mTableDominoes[j];
                    if (!dominoCompare.mIsFaceUp)
                        continue;
                    if (dominoSum + dominoCompare.mSceneDomino.mValue1 + dominoCompare.mSceneDomino.mValue2 == 12)
                    {
                        GuiManager.Instance.mSolitarePyramid.mRedealButton.interactable = false;
                        GuiManager.Instance.mSolitarePyramid.mRedealCurrentButton.interactable = false;
                        return;
                    }
                }
            }
            GuiManager.Instance.mSolitarePyramid.mRedealButton.interactable = true;
            GuiManager.Instance.mSolitarePyramid.mRedealCurrentButton.interactable = true;
        }

        /// <summary>
        /// Draws a random pattern without replacement by moving the pool's last live entry into the
        /// drawn slot. Example: with pool 0 to 27 and count 28, drawing index 5 returns pattern 5,
        /// count becomes 27 and slot 5 now holds 27.
        /// </summary>
        public DominoPattern GetNextDomino()
        {
            int index = RandomGenerator.Range(0, mDeckHelperCount);
            int id = mDeckHelper[index];
            DominoPattern pattern = mDominoPatterns[id];
            --mDeckHelperCount;
            mDeckHelper[index] = mDeckHelper[mDeckHelperCount];
            return pattern;
        }

        /// <summary>
        /// The first click selects and highlights a domino, and clicking it again clears the
        /// selection. A second, different domino removes the pair when the four values total 12.
        /// Otherwise the selection is dropped and the second domino is not selected.
        /// </summary>
        public sealed override void OnDominoSelect(DominoPrefab _domino)
        {
            DominoPyramid pyramidDomino = _domino.GetComponent<DominoPyramid>();
            if (mSelectedDomino == null)
            {
                // The renderer is on the same GameObject as DominoPyramid, because Start adds that
                // component to the domino's own GameObject.
                _domino.GetComponent<Renderer>().material = GameManagerClientLobby.Instance.mSelectionMaterial;
                mSelectedDomino = pyramidDomino;
            }
            else
            {
                if (mSelectedDomino == pyramidDomino)
                {
                    mSelectedDomino.GetComponent<Renderer>().material = GameManagerClientLobby.Instance.mNormalMaterial;
                    mSelectedDomino = null;
                }
                else
                {
                    if (mSelectedDomino.mSceneDomino.mValue1 + mSelectedDomino.mSceneDomino.mValue2 + _domino.mValue1 + _domino.mValue2 == 12)
                    {
                        RemovePair(mSelectedDomino, pyramidDomino);
                    }
                    else
                    {
                        mSelectedDomino.GetComponent<Renderer>().material = GameManagerClientLobby.Instance.mNormalMaterial;
                        mSelectedDomino = null;
                    }
                }
            }
        }

        /// <summary>
        /// Убирает пару доминошек со стола.
        /// </summary>
        /// <param name="domino1">Доминошка.</param>
        /// <param name="domino2">Доминошка.</param>
        private void RemovePair(DominoPyramid domino1, DominoPyramid domino2)
        {
            mSelectedDomino = null;
            domino1.mSceneDomino.GetComponent<Collider>().enabled = false;
            domino2.mSceneDomino.GetComponent<Collider>().enabled = false;
            domino1.GetComponent<Renderer>().material = GameManagerClientLobby.Instance.mNormalMaterial;
            domino2.GetComponent<Renderer>().material = GameManagerClientLobby.Instance.mNormalMaterial;
            
            // Swap-removes both dominoes from mTableDominoes and updates the moved entry's
            // mIdInTable, so the order of steps matters. Example: with count 5, domino1 at 1 and
            // domino2 at 4, the first step moves domino2 into slot 1 and sets its mIdInTable to 1.
            // The second step then uses that updated index and moves slot 3 into slot 1.
            --mTableDominoesCount;
            mTableDominoes[domino1.mIdInTable] = mTableDominoes[mTableDominoesCount];
            mTableDominoes[domino1.mIdInTable].mIdInTable = domino1.mIdInTable;
            mTableDominoes[mTableDominoesCount] = null;

            --mTableDominoesCount;
            mTableDominoes[domino2.mIdInTable] = mTableDominoes[mTableDominoesCount];
            mTableDominoes[domino2.mIdInTable].mIdInTable = domino2.mIdInTable;
            mTableDominoes[mTableDominoesCount] = null;

            float offsetX1 = 0;
            float offsetX2 = 0;
            // The pair keeps its left-right order: the domino further left goes 0.6 expanded
            // widths left of the stack point, and the other goes 0.6 to the right.
            if (domino1.transform.position.x < domino2.transform.position.x)
            {
                offsetX1 = -GameDominoClient.Instance.mDominoSizeExpanded.x * 0.6f;
                offsetX2 = GameDominoClient.Instance.mDominoSizeExpanded.x * 0.6f;
            }
            else
            {
                offsetX1 = GameDominoClient.Instance.mDominoSizeExpanded.x * 0.6f;
                offsetX2 = -GameDominoClient.Instance.mDominoSizeExpanded.x * 0.6f;
            }            
            
            Vector3 otherSide;
            // The first seven pairs go on the left stack and later pairs on the right, each one
            // expanded depth further along -z than the previous pair on its side. 28 dominoes make
            // 14 pairs, 7 per side.
            if (mPairsCount < 7)
            {
                otherSide = mLeftPairs;
                mLeftPairs.z -= GameDominoClient.Instance.mDominoSizeExpanded.z;
            }
            else
            {
                otherSide = mRightPairs;
                mRightPairs.z -= GameDominoClient.Instance.mDominoSizeExpanded.z;
            }
            mPairsCount += 1;
            Vector3 pairPos = otherSide;
            pairPos.x += offsetX1;
            domino1.mSceneDomino.Goto(pairPos, GameDominoClient.QuaternionIdentity, null, 1, 0,1.4f, 0.6f);
            pairPos.x = otherSide.x + offsetX2;
            domino2.mSceneDomino.Goto(pairPos, GameDominoClient.QuaternionIdentity, null, 1, 0, 1.4f, 0.6f);
            // Slots are cleared before the neighbour checks, so the removed pair counts as gone.
            mLines[domino1.mLineId].mDominoes[domino1.mIdInLine] = null;
            mLines[domino2.mLineId].mDominoes[domino2.mIdInLine] = null;
            
            // Checks the two positions above and the two below each removed domino. In this
            // layout, slot j of line i touches slots j-1 and j of line i-1 and slots j and j+1 of
            // line i+1.
            CheckFaceUpDomino(domino1.mLineId - 1, domino1.mIdInLine);
            CheckFaceUpDomino(domino1.mLineId - 1, domino1.mIdInLine - 1);
            CheckFaceUpDomino(domino1.mLineId + 1, domino1.mIdInLine);
            CheckFaceUpDomino(domino1.mLineId + 1, domino1.mIdInLine + 1);

            CheckFaceUpDomino(domino2.mLineId - 1, domino2.mIdInLine);
            CheckFaceUpDomino(domino2.mLineId - 1, domino2.mIdInLine - 1);
            CheckFaceUpDomino(domino2.mLineId + 1, domino2.mIdInLine);
            CheckFaceUpDomino(domino2.mLineId + 1, domino2.mIdInLine + 1);

            // If dominoes remain, the buttons are re-evaluated. An empty table instead queues
            // SolitaireCommandWin on domino2 with 1000, enables the full redeal and disables
            // redealing the current table.
            if (mTableDominoesCount > 0)
                ProcessInputDo();
            else
            {
                DominoCommand command = new SolitaireCommandWin();
                domino2.mSceneDomino.mWaitCommand = command;
                GameDominoClient.Instance.AddSolitaireCommand(command, true, 1000);                
                GuiManager.Instance.mSolitarePyramid.mRedealButton.interactable = true;
                GuiManager.Instance.mSolitarePyramid.mRedealCurrentButton.interactable = false;
            }
        }

        private void CheckFaceUpDomino(int _lineId, int _dominoId)
        {
            if (_lineId < 0 || _lineId >= mLinesCount)
                return;
            // Line i has slots 0 to i, and indexes outside that range are ignored.
            if (_dominoId < 0 || _dominoId > _lineId)
                return;
            DominoPyramid domino = mLines[_lineId].mDominoes[_dominoId];
            if (domino != null && !domino.mIsFaceUp)
            {
                if (CheckExistDomino(domino.mLineId - 1, domino.mIdInLine) && CheckExistDomino(domino.mLineId - 1, domino.mIdInLine - 1) ||
                    CheckExistDomino(domino.mLineId + 1, domino.mIdInLine) && CheckExistDomino(domino.mLineId + 1, domino.mIdInLine + 1))
                    domino.FaceUp(GetNextDomino(), 0);
            }
        }

        /// <summary>
        /// Returns true for an empty slot or a position outside the dealt lines, so missing
        /// neighbours never hold a domino face down.
        /// </summary>
        private bool CheckExistDomino(int _lineId, int _dominoId)
        {
            if (_lineId < 0 || _lineId >= mLinesCount)
                return true;
            if (_dominoId < 0 || _dominoId > _lineId)
                return true;
            return mLines[_lineId].mDominoes[_dominoId] == null;
        }

        public sealed override void Clear()
        {
            // Resets the connector scale that RedealCurrent enlarged, drops the selection
            // highlight, and clears every non-null scene domino with its collider disabled.
            GameDominoClient.Instance.mTableConnector.localScale = Vector3.one;
            if (mSelectedDomino != null)
            {
                mSelectedDomino.GetComponent<Renderer>().material = GameManagerClientLobby.Instance.mNormalMaterial;
                mSelectedDomino = null;
            }
            foreach (var domino in mSceneDominos)
            {
                if (domino == null)
                    continue;
                domino.Clear();
                domino.GetComponent<Collider>().enabled = false;
            }
        }
    }
}

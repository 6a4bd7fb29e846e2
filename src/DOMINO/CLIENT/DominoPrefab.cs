/*
 * Animates one domino tile on the table and paints its two faces by rewriting texture coordinates
 * on its mesh. Setup or SetupDomino writes the values; Goto and FaceUp only record start and end
 * poses plus a start time, and Update moves the tile every frame until the time runs out. When a
 * move finishes, Update can notify GuiManager and hand the stored DominoCommand back to
 * GameDominoClient through CommandFinish. CanUsed and CanNotUsed turn the collider on and off, and
 * a click is only forwarded to GameDominoClient through OnMouseDown while it is on.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    [RequireComponent(typeof(BoxCollider))]
    public class DominoPrefab : MonoBehaviour
    {
        /// <summary>
        /// Local z offset that CanUsed gives a playable tile; CanNotUsed puts it back to 0.
        /// </summary>
        public const float sCanUsedPosition = 0.02f;
        [HideInInspector]
        public int mIdInScene;
        [HideInInspector]
        public int mIdInDeck;
        [HideInInspector]
        public int mRealIdInDeck;
        [HideInInspector]
        public int mValue1;
        [HideInInspector]
        public int mValue2;
        /// <summary>
        /// Command handed to GameDominoClient.CommandFinish once the current move ends; Clear drops
        /// it without reporting.
        /// </summary>
        [HideInInspector]
        public DominoCommand mWaitCommand = null;
        [HideInInspector]
        public bool mCanUsed;

        /// <summary>
        /// Indexes into the mesh uv array for the four vertices that take the face for the second
        /// value; mUpIndexes does the same for the first value.
        /// </summary>
        public static readonly int[] mDownIndexes = new []{  
            117,
            118,
            119,
            120
            };
        public static readonly int[] mUpIndexes = new[]{                 84,
                81,
                82,
                83           
        };
        /// <summary>
        /// Seven sets of four UV coordinates, picked by value, so both values passed to SetupDomino
        /// must be 0 to 6 or the lookup throws.
        /// </summary>
        public static readonly Vector2[][] mDownUVs = new[]{
            new[]{
                new Vector2(0.7523026f, 0.7543565f),
                new Vector2(0.7522987f, 0.9958218f),
                new Vector2(0.993777f, 0.9958347f),
                new Vector2(0.9937808f, 0.7543565f)               
            },
            new[]{
                new Vector2(0.7524676f, 0.5016944f),
                new Vector2(0.7524636f, 0.7431599f),
                new Vector2(0.993942f, 0.7431728f),
                new Vector2(0.9939457f, 0.5016944f)
            },
            new[]{
                new Vector2(0.4260982f, 0.04465184f),
                new Vector2(0.4260944f, 0.2861172f),
                new Vector2(0.6675727f, 0.2861301f),
                new Vector2(0.6675764f, 0.04465184f)
            },
            new[]{
                new Vector2(0.4245202f, 0.3660515f),
                new Vector2(0.4245162f, 0.6075168f),
                new Vector2(0.6659946f, 0.6075296f),
                new Vector2(0.6659983f, 0.3660515f)
            },
            new[]{
                new Vector2(0.5034357f, 0.75409f),
                new Vector2(0.5034318f, 0.9955555f),
                new Vector2(0.7449102f, 0.9955683f),
                new Vector2(0.7449139f, 0.75409f)
            },
            new[]{
                new Vector2(0.2542903f, 0.7545857f),
                new Vector2(0.2542864f, 0.996051f),
                new Vector2(0.4957648f, 0.9960639f),
                new Vector2(0.4957685f, 0.7545857f)
            },
            new[]{
                new Vector2(0.005989074f, 0.7548303f),
                new Vector2(0.00598514f, 0.9962958f),
                new Vector2(0.2474635f, 0.9963086f),
                new Vector2(0.2474672f, 0.7548303f)
            }
            
        };

        /// <summary>
        /// Animation state written by Goto or FaceUp and read by Update; mStartTime of -1 means no
        /// move is running.
        /// </summary>
        private Vector3 mStartPos;
        private Vector3 mEndPos;
        private Quaternion mStartRot;
        private Quaternion mEndRot;
        private float mSpeed;
        private float mHeight;
        private float mStartTime = -1;
        /// <summary>
        /// Scale the move shrinks or grows from; an x of -1 tells Update to leave the scale alone.
        /// </summary>
        private Vector3 mStartScale = Vector3.one;
        /// <summary>
        /// 0 means no GUI callback, 1 calls OnDominoStep when the move ends, any other positive
        /// value calls OnDominoGet.
        /// </summary>
        private int mGotoTableOrHand;

        void Awake()
        {
        }

        //==============================
        public static void SetupDomino(GameObject _go, int _value1, int _value2)
        {
            // Reading MeshFilter.mesh gives this object its own mesh instance, so other tiles that
            // share the model keep their faces.
            Mesh goMesh = _go.GetComponent<MeshFilter>().mesh;
            Vector2[] uvs = goMesh.uv;
            Vector2[] tmpUvs = mDownUVs[_value2];
            uvs[mDownIndexes[0]] = tmpUvs[0];
            uvs[mDownIndexes[1]] = tmpUvs[1];
            uvs[mDownIndexes[2]] = tmpUvs[2];
            uvs[mDownIndexes[3]] = tmpUvs[3];
            tmpUvs = mDownUVs[_value1];
            uvs[mUpIndexes[0]] = tmpUvs[0];
            uvs[mUpIndexes[1]] = tmpUvs[1];
            uvs[mUpIndexes[2]] = tmpUvs[2];
            uvs[mUpIndexes[3]] = tmpUvs[3];
            // The uv getter returns a copy of the array, so the edited array has to be assigned
            // back before the mesh shows the change.
            goMesh.uv = uvs;
        }


        //==========================================
        public DominoPrefab Setup(int _value1, int _value2)
        {
            mValue1 = _value1;
            mValue2 = _value2;
            SetupDomino(gameObject, _value1, _value2);
            return this;
        }

        //==========================================
        public void Translate(Vector3 _pos, Quaternion _rot)
        {
            // Snaps the tile at once but leaves mStartTime alone, so a move that is still running
            // keeps overwriting the transform on later frames.
            transform.localPosition = _pos;
            transform.localRotation = _rot;
            transform.localScale = Vector3.one;
        }

        //==========================================
        public void Goto(Vector3 _pos, Quaternion _rot, DominoCommand _WaitCommand = null, int _GotoTableOrHand = 0, float _start = 0, float _speed = 1.4f, float _height = 0.6f)
        {
            mGotoTableOrHand = _GotoTableOrHand;
            // The move starts _start seconds from now; Update waits until GameManager.sSeconds
            // reaches this time.
            mStartTime = GameManager.sSeconds + _start;
            mSpeed = _speed;
            mHeight = _height;
            mStartPos = transform.localPosition;
            mStartRot = transform.localRotation;
            mEndPos = _pos;
            mEndRot = _rot;
            mWaitCommand = _WaitCommand;
            // A tile not at scale 1 is scaled back to 1 during the move; at scale 1 the x of -1
            // turns scaling off.
            if (Mathf.Abs(transform.localScale.x - 1) > float.Epsilon)
            {
                mStartScale = transform.localScale;
            }
            else
            {
                mStartScale.x = -1;
            }
        }

        /// <summary>
        /// Same as the Vector3 overload, but the target is on the table plane: x comes from
        /// _pos[0], z from _pos[1] and y is 0, so _pos needs at least two entries.
        /// </summary>
        public void Goto(float[] _pos, Quaternion _rot, DominoCommand _WaitCommand = null, int _GotoTableOrHand = 0, float _start = 0, float _speed = 1.5f, float _height = 0.6f)
        {
            mGotoTableOrHand = _GotoTableOrHand;
            mStartTime = GameManager.sSeconds + _start;
            mSpeed = _speed;
            mHeight = _height;
            mStartPos = transform.localPosition;
            mStartRot = transform.localRotation;
            mEndPos.Set(_pos[0], 0, _pos[1]);
            mEndRot = _rot;
            mWaitCommand = _WaitCommand;
            if (Mathf.Abs(transform.localScale.x - 1) > float.Epsilon)
            {
                mStartScale = transform.localScale;
            }
            else
            {
                mStartScale.x = -1;
            }
        }

        /// <summary>
        /// Turns the tile in place: end position equals start position, and the 0.6 height still
        /// lifts it in an arc while it rotates, with no GUI callback and no command.
        /// </summary>
        public void FaceUp(Quaternion _rot, float _start = 0)
        {
            mGotoTableOrHand = 0;
            mStartTime = GameManager.sSeconds + _start;
            mSpeed = 1.2f;
            mHeight = 0.6f;
            mStartPos = transform.localPosition;
            mStartRot = transform.localRotation;
            mEndPos = mStartPos;
            mEndRot = _rot;
            mWaitCommand = null;
        }

        //==========================================
        void Update()
        {
            if (mStartTime < 0 || mStartTime > GameManager.sSeconds)
            {
                return;
            }
            // t runs from 0 to 1 over 1/mSpeed seconds; at the default 1.4 a move takes about 0.71
            // s.
            float t = (GameManager.sSeconds - mStartTime) * mSpeed;
            if (t > 1)
            {
                // Finishing happens on the first frame after t passes 1; the pose is snapped to
                // the exact target so there is no leftover from the last lerp step.
                if (mGotoTableOrHand > 0)
                {
                    if (mGotoTableOrHand == 1)
                    {
                        GuiManager.Instance.OnDominoStep();
                    }
                    else
                    {
                        GuiManager.Instance.OnDominoGet();
                    }
                }
                mStartTime = -1;
                transform.localPosition = mEndPos;
                transform.localRotation = mEndRot;
                if (mStartScale.x > 0)
                {
                    transform.localScale = Vector3.one;
                }

                if (mWaitCommand != null)
                {
                    // The field is cleared before CommandFinish runs, so a new Goto started from
                    // inside that call keeps its own command.
                    DominoCommand tmpWaitCommand = mWaitCommand;
                    mWaitCommand = null;
                    GameDominoClient.Instance.CommandFinish(tmpWaitCommand);
                }
                return;
            }

            Vector3 tmpPos = Vector3.Lerp(mStartPos, mEndPos, t);
            transform.localPosition = tmpPos;
            if (mStartScale.x > 0)
            {
                transform.localScale = Vector3.Lerp(mStartScale, Vector3.one, t);
            }

            // The arc is added in world space on top of the local lerp: with height 0.6, t - t*t
            // peaks at t = 0.5, so the tile rises 0.6 * 0.25 = 0.15 above the straight path.
            tmpPos = transform.position;
            if (mHeight > 0)
            {
                tmpPos.y += mHeight * (t - t * t);
            }
            transform.position = tmpPos;
            transform.localRotation = Quaternion.Slerp(mStartRot, mEndRot, t);
        }

        //==========================================================
        public void CanUsed()
        {
            mCanUsed = true;
            Vector3 tmpPos = transform.localPosition;
            tmpPos.z = sCanUsedPosition;
            transform.localPosition = tmpPos;
            // Unity only sends OnMouseDown to objects with an enabled collider, so this is what
            // makes the tile clickable.
            GetComponent<BoxCollider>().enabled = true;
        }
        public void CanNotUsed()
        {
            mCanUsed = false;
            GetComponent<BoxCollider>().enabled = false;
            Vector3 tmpPos = transform.localPosition;
            tmpPos.z = 0;
            transform.localPosition = tmpPos;
        }

        //======================================================
        public void Clear()
        {
            // Stops any move where it stands; the pending command is dropped and never reported
            // finished.
            mStartTime = -1;
            mWaitCommand = null;
        }
        
        //==========================
        public void OnMouseDown()
        {
            GameDominoClient.Instance.OnDominoSelect(this);
        }
    }
}

/*
 * Makes a table end clickable: a mouse press on its collider passes the end's id to the game's
 * domino step, and TableEndConnector holds a position, direction and flag.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public class TableEndConnector
    {
        public Vector3 mPos;
        public Vector3 mDir;
        public bool mIsLastCleft = false;
    }

    [RequireComponent(typeof(BoxCollider))]
    public class TableEndHelper : MonoBehaviour
    {
        [HideInInspector]
        public int mEndId;

        void Update()
        {

        }

        public void OnMouseDown()
        {
            GameDominoClient.Instance.OnDominoStep(mEndId);
        }
    }
}

/*
 * A NetworkWriter that also carries an array index, so writers can be pooled by the generic lists;
 * its Clear does nothing when a writer is reused.
 */
using UnityEngine.Networking;

namespace DOMINO
{
    public class NetworkWriterIdentified : NetworkWriter, IIdentified
    {
        private int mId;

        public NetworkWriterIdentified()
        {
        }

        public int IdInArray
        {
            get { return mId; }
            set { mId = value; }
        }

        public void Clear()
        {
        }

    }
}

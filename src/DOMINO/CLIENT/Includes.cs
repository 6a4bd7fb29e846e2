/*
 * Shared scene helpers for client code.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public static class IncludesClient
    {
        /// <summary>
        /// Sets the layer on a transform and, recursing depth-first, on every child at every depth.
        /// </summary>
        public static void SetLayer(int newLayer, Transform trans)
        {
            trans.gameObject.layer = newLayer;

            foreach (Transform child in trans)
            {
                child.gameObject.layer = newLayer;
                if (child.childCount > 0)
                {
                    SetLayer(newLayer, child.transform);
                }
            }
        }
    }
}

/*
 * A game helper tagged with its solitaire type.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public class GuiSolitaireHelper : GuiGameHelper
    {
        public EnumSolitaireType mType;
    }
}

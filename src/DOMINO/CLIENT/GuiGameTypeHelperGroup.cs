/*
 * Passes the tournament state to every helper in mHelpers. mHelpers must be assigned, since
 * iterating over null throws.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public class GuiGameTypeHelperGroup : MonoBehaviour
    {
        public GuiGameHelper[] mHelpers;

        public void OnTournamentChanged(bool _isActive)
        {
            foreach (GuiGameHelper helper in mHelpers)
                helper.OnTournamentChanged(_isActive);
        }
    }
}

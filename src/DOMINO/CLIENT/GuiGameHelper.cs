/*
 * Game button that switches between the normal and tournament looks, using sprites from
 * GuiPageGames.Instance.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    [RequireComponent(typeof(Button))]
    public class GuiGameHelper : MonoBehaviour
    {
        public GameObject mTournament;

        /// <summary>
        /// Does nothing when no tournament marker is set. SpriteState is a struct, so it is copied,
        /// changed and assigned back for the pressed sprite to take effect.
        /// </summary>
        public void OnTournamentChanged(bool _isActive)
        {
            if (mTournament == null)
                return;

            Button button = GetComponent<Button>();
            button.image.sprite = _isActive ? GuiPageGames.Instance.mButtonTournament : GuiPageGames.Instance.mButtonNormal;
            SpriteState spriteState = button.spriteState;
            spriteState.pressedSprite = _isActive ? GuiPageGames.Instance.mButtonPressedTournament : GuiPageGames.Instance.mButtonPressed;
            button.spriteState = spriteState;

            mTournament.SetActive(_isActive);
        }
    }
}

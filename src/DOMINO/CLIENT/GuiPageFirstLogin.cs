/*
 * Offers a guest account or an account change on first login. Back or Esc does not return to
 * another page; it shows loading and exits the lobby.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
	public class GuiPageFirstLogin : GuiPage
	{
		public void OnGuest()
		{
			GameManagerClientLobby.Instance.OnGuestAccount();
		}

		public void OnAuth()
		{
			GameManagerClientLobby.Instance.ChangeAccount();
		}

		public sealed override EnumGuiId GetTitleText() { return EnumGuiId.PAGE_FIRST_LOGIN; }

		public sealed override void SelectPrevPage()
		{
			Unselect(true);
			GuiManager.Instance.ProcessInput(false, EnumGuiId.LOADING);
			GameManagerClientLobby.Instance.OnExit();
		}
	}
}

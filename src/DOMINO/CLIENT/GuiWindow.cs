using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
	// The frame of the selected page: its title and, when the page has one, the info button.
	public class GuiWindow : MonoBehaviour
	{
		public Text mTitle;
		public GameObject mInfoButton;

		/// <summary>
		/// Set by Show; OnInfo needs Show to have been called first.
		/// </summary>
		private GuiPage mPage;

		//---------------------------------------------------------------
		/// <summary>
		/// frame the selected page
		/// </summary>
		public void Show(GuiPage _page)
		{
			mPage = _page;
			mTitle.text = LocalizeManager.GetGuiText(_page.GetTitleText());
			mInfoButton.SetActive(_page.HasInfo());
			gameObject.SetActive(true);
		}

		//---------------------------------------------------------------
		/// <summary>
		/// hide the frame
		/// </summary>
		public void Hide()
		{
			gameObject.SetActive(false);
		}

		//---------------------------------------------------------------
		/// <summary>
		/// info button click: show the page's info text
		/// </summary>
		public void OnInfo()
		{
			string text = LocalizeManager.LoadInfoAssets(mPage.InfoAssetName());
			// A page with no info text shows nothing.
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			// The page decides whether the info dialog gets a background.
			GuiPageOk.Instance.Select(mPage, text, null, EnumGuiId.OK, EnumGuiId.INFO, mPage.IsInfoBg());
		}
	}
}

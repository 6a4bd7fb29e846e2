using UnityEngine;

namespace DOMINO.CLIENT
{
	public abstract class GuiPage : MonoBehaviour
	{
		public EnumLobbyPage mType;
		protected bool mIsInit = false;
		[HideInInspector]
		public bool mIsSelected = false;

		protected GuiPage mPrevPage = null;

		//---------------------------------------------------------------
		/// <summary>
		/// get windows title text
		/// </summary>
		public abstract EnumGuiId GetTitleText();

		//---------------------------------------------------------------
		/// <summary>
		/// initialize at beging of game
		/// </summary>
		public virtual void Init()
		{
			mIsInit = true;
			// Start hidden so only pages explicitly selected later are visible, and let GuiManager
			// record this page as unselected.
			Unselect(true);
		}

		//---------------------------------------------------------------
		/// <summary>
		/// set unselected
		/// </summary>
		public virtual void Unselect(bool _isRealUnselect)
		{
			mIsSelected = false;
			if (_isRealUnselect)
			{
				gameObject.SetActive(false);
			}
			GuiManager.Instance.OnPageUnSelected(this, true);
		}

		//---------------------------------------------------------------
		/// <summary>
		/// set this page selected
		/// </summary>
		public virtual void Select(GuiPage _prevPage)
		{
			if (_prevPage != null)
			{
				// Remember the page we came from before hiding it, so Escape can return to it.
				mPrevPage = _prevPage;
				mPrevPage.Unselect(true);
			}
			mIsSelected = true;
			gameObject.SetActive(true);
			GuiManager.Instance.OnPageSelected(this, true);
		}

		//---------------------------------------------------------------
		/// <summary>
		/// select prev page
		/// </summary>
		public virtual void SelectPrevPage()
		{
			// Hide this page first; if the lobby is exiting, nothing else is shown, and with no
			// remembered page the common page is the fallback.
			Unselect(true);
			if (GameManagerClientLobby.Instance.mIsExit)
			{
				return;
			}
			if (mPrevPage == null)
			{
				GuiManager.Instance.SelectPageCommon();
			}
			else
			{
				// Passing null keeps the earlier page's own back link and avoids hiding this page
				// a second time.
				mPrevPage.Select(null);
			}
		}

		// ---------------------------------------------------------------
		/// <summary>
		/// catch user keys press
		/// </summary>
		public virtual void Update()
		{
			// Unity calls Update only on active objects, so only the visible page reacts to
			// Escape.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnEscPressed();
			}
		}

		//---------------------------------------------------------------
		/// <summary>
		/// Esc pressed
		/// </summary>
		public virtual void OnEscPressed()
		{
			SelectPrevPage();
		}

		//-----------------------------------------------------------------
		/// <summary>
		/// button click
		/// </summary>
		public virtual void OnButtonClick(GameObject go)
		{
		}

		//-----------------------------------------------------------------
		/// <summary>
		/// return true if this page has info
		/// </summary>
		public virtual bool HasInfo()
		{
			return false;
		}

		//-----------------------------------------------------------------
		/// <summary>
		/// return info asset name
		/// </summary>
		public virtual string InfoAssetName()
		{
			return null;
		}

		//-----------------------------------------------------------------
		/// <summary>
		/// return true if this page is info bg
		/// </summary>
		public virtual bool IsInfoBg()
		{
			return false;
		}
	}
}

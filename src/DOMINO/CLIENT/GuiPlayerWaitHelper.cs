/*
 * Toggles a waiting indicator: Show resets it to mNotFinded, and Find switches it to mFinded.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
	public class GuiPlayerWaitHelper : MonoBehaviour
	{
		public GameObject	mFinded;
		public GameObject	mNotFinded;
		
		//==========================================================================================
		
		public void Show(bool _isShow)
		{
			// Hiding also hides mNotFinded, and mFinded is cleared in both cases.
			gameObject.SetActive(_isShow);
			mNotFinded.SetActive(_isShow);
			mFinded.SetActive(false);
		}

		//==========================================================================================

		public void Find()
		{
			mNotFinded.SetActive(false);
			mFinded.SetActive(true);
		}
		
		//==========================================================================================
	}
}

/*
 * Shows a short text or a fish picture over a player or the table, then hides it once
 * GameManager.sSeconds passes a deadline. Both Show overloads and ShowFish turn on exactly one of
 * the text and the image, and Open then stores the deadline and activates the object. Update runs
 * only while the object is active, so the check stops once Close deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
	// A message over a player or the table; it hides itself after the given seconds.
	public class GuiPlayerMessage : MonoBehaviour
	{
		public Text					mText;
		public Image				mFishImage;

		/// <summary>
		/// A deadline in GameManager.sSeconds; for example, opened at 10 with 3 seconds, it becomes
		/// 13.
		/// </summary>
		float						mHideTime;

		//==========================================================================================

		public void Show(EnumGuiId _textId, float _seconds)
		{
			Show(LocalizeManager.GetGuiText(_textId), _seconds);
		}

		//==========================================================================================

		public void Show(string _text, float _seconds = 3f)
		{
			mText.text = _text;
			mText.gameObject.SetActive(true);
			// The image is turned off so a text that follows a fish does not show both.
			mFishImage.gameObject.SetActive(false);
			Open(_seconds);
		}

		//==========================================================================================

		public void ShowFish()
		{
			mFishImage.sprite = GuiManager.Instance.mFishSprite;
			mFishImage.gameObject.SetActive(true);
			mText.gameObject.SetActive(false);
			Open(3f);
		}

		//==========================================================================================

		public void Close()
		{
			gameObject.SetActive(false);
		}

		//==========================================================================================

		void Open(float _seconds)
		{
			mHideTime = GameManager.sSeconds + _seconds;
			gameObject.SetActive(true);
		}

		//==========================================================================================

		void Update()
		{
			// The comparison is strict, so with a deadline of 13 the message closes on the first
			// frame after 13, not at 13 exactly.
			if (mHideTime < GameManager.sSeconds)
			{
				Close();
			}
		}

		//==========================================================================================
	}
}

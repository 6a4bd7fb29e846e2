/*
 * Lets the player type and send a free-text report, then returns to the page that opened it. Ok
 * only validates and sends. AllOk clears the field and goes back, while Cancel and Escape go back
 * and leave the typed text in place for the next visit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiPageSendReport : GuiPage
    {
        public static GuiPageSendReport Instance;

        public InputField mMessage;

        //-----------------------------------------------------------------------------------
        public GuiPageSendReport()
        {
        }

        //-----------------------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            return EnumGuiId.PAGE_REPORT;
        }

        //-----------------------------------------------------------------------------------
        public sealed override void Init()
		{
            // Stored so other code can open this page, as the profile page does with itself as the
            // previous page.
            Instance = this;

			base.Init();
		}

        //-----------------------------------------------------------------------------------
        public void Ok()
        {
            // Whitespace-only input counts as empty: an info panel asks for text and nothing is
            // sent.
            string text = mMessage.text.Trim();
            if (string.IsNullOrEmpty(text))
            {
                GuiManager.Instance.ShowInfoPanel(EnumGuiId.ENTER_TEXT);
                return;
            }

            // The page stays open after sending; clearing the field and leaving the page happen in
            // AllOk.
            UserInfoClient.Instance.SendReport(text);
        }

        //-----------------------------------------------------------------------------------
        public void Cancel()
        {
            SelectPrevPage();
        }


        //-----------------------------------------------------------------------------------
        public sealed override void OnEscPressed()
        {
            Cancel();
        }

        //-----------------------------------------------------------------------------------
        public void AllOk()
        {
            mMessage.text = string.Empty;
            SelectPrevPage();
        }
    }

}

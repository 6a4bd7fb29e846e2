/*
 * Shows a one-button message dialog. The three Select overloads differ only in where the message
 * comes from: a words id, a GUI id or a literal string. Each overload stores the title, the
 * background flag, the OK label and an optional callback. Escape and the back action both run that
 * callback, clear the message and return to the previous page.
 */
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    public class GuiPageOk : GuiPage
    {
        public static GuiPageOk Instance;

        // Members.
        public Text             mMessage;
        public Text             mOkText;
        public Image            mBg;

        //Members.
        public delegate void OkHandler();


        //Members.
        protected OkHandler   mOnOk;
        protected OkHandler   mOnCancel;


        //Variables;
        private EnumGuiId     mTitle;


        //---------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            // Returns the title from the latest Select. It is CONFIRMATION unless the caller
            // passed another.
            return mTitle;
        }


        //---------------------------------------------------------------------
        public override void Init()
        {
            Instance = this;

            base.Init();
        }


        //---------------------------------------------------------------------
        public void Select(GuiPage _prevPage, EnumWordsId _message, OkHandler _onOk = null, 
            EnumGuiId _okText = EnumGuiId.OK, EnumGuiId _title = EnumGuiId.CONFIRMATION, bool _isBg = false)
        {
            // Every call overwrites the callback, so a dialog opened without _onOk drops any
            // earlier callback.
            mTitle = _title;
            mBg.enabled = _isBg;
            // Words ids go through GetText. The other overloads use GetGuiText or the string as
            // given.
            mMessage.text = LocalizeManager.GetText(_message);
            mOnOk = _onOk;
            mOkText.text = LocalizeManager.GetGuiText(_okText);

            base.Select(_prevPage);
            // An EXIT button clears the previous page after the base selection, leaving no page to
            // return to.
            if (_okText == EnumGuiId.EXIT)
            {
                mPrevPage = null;
            }
        }


        //---------------------------------------------------------------------
        public void Select(GuiPage _prevPage, EnumGuiId _message, OkHandler _onOk = null, 
            EnumGuiId _okText = EnumGuiId.OK, EnumGuiId _title = EnumGuiId.CONFIRMATION, bool _isBg = false)
        {
            mTitle = _title;
            mBg.enabled = _isBg;
            mMessage.text = LocalizeManager.GetGuiText(_message);
            mOnOk = _onOk;
            mOkText.text = LocalizeManager.GetGuiText(_okText);

            base.Select(_prevPage);
            if (_okText == EnumGuiId.EXIT)
            {
                mPrevPage = null;
            }
        }


        //---------------------------------------------------------------------
        public void Select(GuiPage _prevPage, string _message, OkHandler _onOk = null,
            EnumGuiId _okText = EnumGuiId.OK, EnumGuiId _title = EnumGuiId.CONFIRMATION, bool _isBg = false)
        {
            mTitle = _title;
            mBg.enabled = _isBg;
            mMessage.text = _message;
            mOnOk = _onOk;
            mOkText.text = LocalizeManager.GetGuiText(_okText);

            base.Select(_prevPage);
            if (_okText == EnumGuiId.EXIT)
            {
                mPrevPage = null;
            }
        }


        //---------------------------------------------------------------------
        public sealed override void OnEscPressed()
        {
            SelectPrevPage();
        }


        //---------------------------------------------------------------------
        public sealed override void SelectPrevPage()
        {
            // The callback runs before the message is cleared and before the base returns to the
            // previous page. With no callback, the dialog just closes.
            if (mOnOk != null)
            {
                mOnOk();
            }
            mMessage.text = string.Empty;
            base.SelectPrevPage();
        }
    }
}

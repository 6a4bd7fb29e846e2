/*
 * Shows a two-button confirmation dialog. The OK button, the Cancel button and Escape each have
 * their own optional handler, set by Select. When a handler is missing, that action simply returns
 * to the previous page. When one is present, the dialog is unselected first and then the handler
 * runs, without going back.
 */
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    //-------------------------------------------------------------------------
    public class GuiPageOkCancel : GuiPage
    {
        //Variables.
        public static GuiPageOkCancel Instance;

        // Members.
        public Text                 mMessage;
        public Text                 mOkText;
        public Text                 mCancelText;
        public Image                mBg;

        //Members.
        public delegate void OkCancelHandler();


        //Members.
        private OkCancelHandler     mOnOk;
        private OkCancelHandler     mOnCancel;
        /// <summary>
        /// The Escape handler is kept apart from mOnCancel, so the Cancel button and Escape can
        /// lead to different actions.
        /// </summary>
        private OkCancelHandler     mOnCancelNotButton;


        //---------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            return EnumGuiId.CONFIRMATION;
        }

        //---------------------------------------------------------------------
        public override void Init()
        {
            Instance = this;

            base.Init();
        }


        //---------------------------------------------------------------------
        public void Select(GuiPage _prevPage, EnumGuiId _message, OkCancelHandler _onOk, OkCancelHandler _onCancel = null,
            EnumGuiId _okText = EnumGuiId.OK, EnumGuiId _cancelText = EnumGuiId.CANCEL, OkCancelHandler _onCancelNotButton = null, bool _isBg = false)
        {
            // Both overloads reset all three handlers, so any handler the caller leaves out
            // becomes null instead of keeping an earlier one. The overloads differ only in the
            // message source: GUI text here, words text in the other.
            mBg.enabled = _isBg;
            mMessage.text = LocalizeManager.GetGuiText(_message);
            mOnOk = _onOk;
            mOnCancel = _onCancel;
            mOnCancelNotButton = _onCancelNotButton;
            mOkText.text = LocalizeManager.GetGuiText(_okText);
            mCancelText.text = LocalizeManager.GetGuiText(_cancelText);

            base.Select(_prevPage);
        }


        //---------------------------------------------------------------------
        public void Select(GuiPage _prevPage, EnumWordsId _message, OkCancelHandler _onOk, OkCancelHandler _onCancel = null, 
            EnumGuiId _okText = EnumGuiId.OK, EnumGuiId _cancelText = EnumGuiId.CANCEL, OkCancelHandler _onCancelNotButton = null, bool _isBg = false)
        {
            mBg.enabled = _isBg;
            mMessage.text = LocalizeManager.GetText(_message);
            mOnOk = _onOk;
            mOnCancel = _onCancel;
            mOnCancelNotButton = _onCancelNotButton;
            mOkText.text = LocalizeManager.GetGuiText(_okText);
            mCancelText.text = LocalizeManager.GetGuiText(_cancelText);

            base.Select(_prevPage);
        }


        //---------------------------------------------------------------------
        public void Ok()
        {
            if (mOnOk == null)
            {
                SelectPrevPage();
            }
            else
            {
                // The dialog is unselected before the handler runs, and no return to the previous
                // page follows. For example, GuiPageGameRandom's stop prompt runs SendGameWaitStop
                // this way.
                Unselect(true);
                mOnOk();
            }
        }


        //---------------------------------------------------------------------
        public void Cancel()
        {
            if (mOnCancel == null)
            {
                SelectPrevPage();
            }
            else
            {
                Unselect(true);
                mOnCancel();
            }
        }


        //---------------------------------------------------------------------
        public sealed override void OnEscPressed()
        {
            // Escape uses the not-button handler, not mOnCancel. With none given, Escape goes back
            // even if Cancel has a handler.
            if (mOnCancelNotButton == null)
            {
                SelectPrevPage();
            }
            else
            {
                Unselect(true);
                mOnCancelNotButton();
            }
        }

    }
}

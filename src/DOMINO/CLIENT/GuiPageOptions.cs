/*
 * Shows the options page and keeps its GuiTabOptions tab in step with it. The tab is selected
 * before the base selection and unselected before the base unselection.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public class GuiPageOptions : GuiPage
    {
        [Tooltip("Закладка общих настроек игры.")]
        public GuiTabOptions    mTabOptions;

        //---------------------------------------------------------------------
        public sealed override EnumGuiId GetTitleText()
        {
            return EnumGuiId.PAGE_OPTIONS;
        }


        //---------------------------------------------------------------------
        public override void Select(GuiPage _prevPage)
        {
            mTabOptions.Select();

            base.Select(_prevPage);
        }


        //---------------------------------------------------------------------
        public sealed override void Unselect(bool _isRealUnselect)
        {

            mTabOptions.Unselect();

            base.Unselect(_isRealUnselect);
        }
    }
}

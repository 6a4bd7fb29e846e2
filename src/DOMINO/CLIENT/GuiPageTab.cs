/*
 * Gives each statistic tab a shared show/hide base and ties a Toggle to the tab it opens. A tab's
 * GameObject is active exactly when its selected flag is set. Init just hides the tab, and
 * subclasses extend these three calls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    //===================================================================================
    public class GuiPageTab : MonoBehaviour
    {
        protected bool mIsSelected;

        //-----------------------------------------------------------------------------------
        public GuiPageTab()
        {
        }

        //-----------------------------------------------------------------------------------
        public virtual void Init()
        {
            // A freshly initialized tab starts hidden and unselected.
            Unselect();
        }

        //-----------------------------------------------------------------------------------
        public virtual void Select()
        {
            mIsSelected = true;
            gameObject.SetActive(true);
        }

        //-----------------------------------------------------------------------------------
        public virtual void Unselect()
        {
            mIsSelected = false;
            gameObject.SetActive(false);
        }
    }

    //===================================================================================
    [RequireComponent(typeof(Toggle))]
    public class GuiPageTabHelper : MonoBehaviour
    {
        /// <summary>
        /// The tab that GuiPageStatistic opens when this helper's toggle turns on.
        /// </summary>
        public GuiPageTab mTab;

        //-----------------------------------------------------------------------------------
        public GuiPageTabHelper()
        {
        }

        //-----------------------------------------------------------------------------------
        public bool IsOff()
        {
            // Reads the Toggle on the same GameObject, which RequireComponent ensures exists.
            return !GetComponent<Toggle>().isOn;
        }
    }
}

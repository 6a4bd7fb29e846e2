/*
 * Shows an error message: ShowMessage writes the text into mErrorLabel, then activates the panel's
 * own game object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{

    public class GuiErrorPanel : MonoBehaviour
    {
        public Text mErrorLabel;
        public void ShowMessage(string _txt)
        {
            mErrorLabel.text = _txt;
            gameObject.SetActive(true);
        }

    }
}

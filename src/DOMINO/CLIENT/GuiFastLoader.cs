/*
 * Loading overlay. Show puts the localized text for _textId, LOADING by default, into mMessage and
 * activates the object. Both Show and Hide keep mClickText hidden.
 */
using UnityEngine;
using UnityEngine.UI;
namespace DOMINO.CLIENT
{
    public class GuiFastLoader : MonoBehaviour
    {
        public Text mMessage;
        public Text mClickText;

        public void Show(EnumGuiId _textId = EnumGuiId.LOADING)
        {
            mMessage.text = LocalizeManager.GetGuiText(_textId);


            mClickText.gameObject.SetActive(false);
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            mClickText.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

    }
}

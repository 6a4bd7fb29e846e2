/*
 * Holds the UI references for one friend entry on a button: the invite button and its text, the
 * name, the avatar image, and an id root with its text. As an IGuiAvatarObject, IsAvatarLoaded
 * always reports true and GetAvatarUrl returns null.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
    [RequireComponent(typeof(Button))]
    public class FriendPrefabSocials : MonoBehaviour, IGuiAvatarObject
    {
        [Tooltip("Кнопка приглашения")]
        public GameObject mAddButton;
        [Tooltip("Текст приглашения")]
        public Text mAddButtonText;

        [Tooltip("Имя.")]
        public Text mNameText;

        [Tooltip("Аватарка")]
        public Image mAvatar;

        [Tooltip("Id root.")]
        public GameObject mIdRoot;
        [Tooltip("Id text.")]
        public Text mIdText;

        public void SetAvatar(Sprite _avatarSprite)
        {
           
        }

        public bool IsAvatarLoaded() { return true; }
        public string GetAvatarUrl() { return null; }
    }
}

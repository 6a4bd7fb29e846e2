/*
 * Declares an avatar contract for GUI objects (URL, sprite setter, loaded check) and a callback
 * that receives a token string.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public interface IGuiAvatarObject
    {
        string GetAvatarUrl();

        void SetAvatar(Sprite _avatarSprite);

        bool IsAvatarLoaded();
    }

    public delegate void OnAuthenticateCallBack(string _token);
}

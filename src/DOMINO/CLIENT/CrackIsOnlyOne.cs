using System;
using System.Text;

namespace DOMINO.CLIENT
{
    // Decodes the VIP parameters that the lobby sends (message 987): Base64 of "hash,userId,expiry,deviceId".
    // Only decodes; UserInfoClient.CheckOfflineVip checks every field.
    public static class CrackIsOnlyOne
    {
        /// <summary>
        /// Malformed Base64 yields an empty string instead of an exception; a null argument still
        /// throws ArgumentNullException.
        /// </summary>
        public static string Decode(string _text)
        {
            try
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(_text));
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }
    }
}

/*
 * Static text tables for the client. LoadTextAssets reads two resources for a language, stores one
 * entry per line with '|' turned into line breaks, and records the language. GetText and
 * GetGuiText index those tables by enum value, and their overloads pass the arguments to
 * string.Format. LoadInfoAssets and LoadUserAgreement read a whole resource for the stored
 * language. Lookups need LoadTextAssets to have run first.
 */
using UnityEngine;

namespace DOMINO.CLIENT
{
    public static class LocalizeManager
    {
        public static SystemLanguage sLanguage;
        private static string[] sWords;
        private static string[] sGuiWords;

        public static string GetGuiText(EnumGuiId id)
        {
            return sGuiWords[(int)id];
        }
        public static string GetGuiText(EnumGuiId id, params object[] _vars)
        {
            return string.Format(sGuiWords[(int)id], _vars);
        }

        public static void LoadTextAssets(SystemLanguage _lang)
        {
            sLanguage = _lang;

            // The resource name uses the enum name, so SystemLanguage.English loads
            // "Text/words_English".
            TextAsset text = Resources.Load<TextAsset>("Text/words_" + _lang);
            // If a resource is missing, the previously loaded table stays in place.
            if (text != null)
            {
                // Line order must follow the id enum, since entry i is returned for id value i.
                sWords = text.text.Split('\n');
                for (int i = 0; i < sWords.Length; i++)
                    sWords[i] = sWords[i].Replace('|', '\n');
                Resources.UnloadAsset(text);
            }

            text = Resources.Load<TextAsset>("Text/gui_" + _lang);
            if (text != null)
            {
                sGuiWords = text.text.Split('\n');
                for (int i = 0; i < sGuiWords.Length; i++)
                    sGuiWords[i] = sGuiWords[i].Replace('|', '\n');
                Resources.UnloadAsset(text);
            }
        }

        public static string LoadInfoAssets(string _name)
        {
            // No separator is inserted, so callers include a trailing underscore: "rules_eur_"
            // with English gives "Text/rules_eur_English".
            TextAsset text = Resources.Load<TextAsset>("Text/" + _name + sLanguage);
            if (text == null) return null;

            string textString = text.text;
            Resources.UnloadAsset(text);
            return textString;
        }

        public static string LoadUserAgreement()
        {
            TextAsset text = Resources.Load<TextAsset>("Text/user_agreement_" + sLanguage);
            if (text == null) return null;

            string textString = text.text;

            Resources.UnloadAsset(text);
            // An empty agreement is reported as null, unlike LoadInfoAssets, which returns the
            // empty string.
            if (string.IsNullOrEmpty(textString))
                return null;
            return textString;
        }

        public static string GetText(EnumWordsId id)
        {
            return sWords[(int)id];
        }
        public static string GetText(EnumWordsId id, params object[] _vars)
        {
            return string.Format(sWords[(int)id], _vars);
        }
    }
}

/*
 * Reserved Entry keys that LanguageInfo reads into its own fields instead of its translation
 * dictionary. Five numbered keys hold translator names and eight hold language metadata, so
 * translation keys must avoid these strings or they are read back as metadata.
 */
using System;
using AbFlexTrans;

namespace AbFlexTrans
{
    class LanguageInfoKeyConstants
    {
        /// <summary>
        /// Indexed through LanguageInfo.translatorKeys; their order fixes the slot each name is
        /// written to.
        /// </summary>
        public const string KEY_TRANSLATOR1 = "AbFlexTrans.SpecialInfo.Translator1";
        public const string KEY_TRANSLATOR2 = "AbFlexTrans.SpecialInfo.Translator2";
        public const string KEY_TRANSLATOR3 = "AbFlexTrans.SpecialInfo.Translator3";
        public const string KEY_TRANSLATOR4 = "AbFlexTrans.SpecialInfo.Translator4";
        public const string KEY_TRANSLATOR5 = "AbFlexTrans.SpecialInfo.Translator5";

        public const string KEY_LANGUAGE_ID = "AbFlexTrans.SpecialInfo.Language.ID";
        public const string KEY_LANGUAGE_NAME = "AbFlexTrans.SpecialInfo.Language.Name";
        public const string KEY_LANGUAGE_CULTURE_NAME = "AbFlexTrans.SpecialInfo.Language.Culture.Name";
        public const string KEY_LANGUAGE_SUBCULTURE_NAME = "AbFlexTrans.SpecialInfo.Language.Subculture.Name";
        public const string KEY_LANGUAGE_VERSION = "AbFlexTrans.SpecialInfo.Language.Version";
        public const string KEY_LANGUAGE_DATE = "AbFlexTrans.SpecialInfo.Language.Date";
        public const string KEY_LANGUAGE_PROGRAM = "AbFlexTrans.SpecialInfo.Language.Program";
        public const string KEY_LANGUAGE_PROGRAM_VERSION = "AbFlexTrans.SpecialInfo.Language.Program.Version";
    }
}

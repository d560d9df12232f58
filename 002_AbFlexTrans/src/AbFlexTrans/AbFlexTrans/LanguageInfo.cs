/*
 * Holds one translation: its metadata, a dictionary from key to text, and a reference to a backup
 * language. It serializes itself through IXmlSerializable as a flat list of Entry elements, each
 * with a Key attribute and text content. Metadata is stored under the reserved keys of
 * LanguageInfoKeyConstants, up to five translator names use slot keys, and every other key becomes
 * a translation entry. File location and backup language are not written, so they have to be set
 * after loading.
 */
using AbFlexTrans;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace AbFlexTrans
{
    public class LanguageInfo : IXmlSerializable
    {
        /// <summary>
        /// Translator slot keys by position; WriteXml writes at most this many names.
        /// </summary>
        private static readonly string[] translatorKeys =
        {
            LanguageInfoKeyConstants.KEY_TRANSLATOR1,
            LanguageInfoKeyConstants.KEY_TRANSLATOR2,
            LanguageInfoKeyConstants.KEY_TRANSLATOR3,
            LanguageInfoKeyConstants.KEY_TRANSLATOR4,
            LanguageInfoKeyConstants.KEY_TRANSLATOR5
        };

        private string languageId;

        private string languageName;

        private string languageCultureName;

        private string languageSubcultureName;

        /// <summary>
        /// Read back in the order their keys appear in the file, not by slot number: a file with
        /// only Translator3 yields a one-element array.
        /// </summary>
        private string[] translators;

        /// <summary>
        /// Zero when the file has no version entry or the entry does not parse as an integer.
        /// </summary>
        private int version;

        /// <summary>
        /// Stays DateTime.MinValue when the entry is missing or cannot be parsed.
        /// </summary>
        private DateTime dateOfTranslation;

        private string program;

        private string translatedForProgramVersion;

        private string fileName;

        private string filePath;

        /// <summary>
        /// Created by both constructors and recreated by ReadXml if null; uses the default
        /// case-sensitive string comparer.
        /// </summary>
        private Dictionary<string, string> entries;

        /// <summary>
        /// Not serialized; AbFlexTrans sets it when it merges languages.
        /// </summary>
        private LanguageInfo backupLanguage;

        public LanguageInfo(LanguageInfo backupLang) : this()
        {
            backupLanguage = backupLang;
        }

        public LanguageInfo()
        {
            entries = new Dictionary<string, string>();
        }

        [ReadOnly(true)]
        public string LanguageId
        {
            get => languageId;
            set => languageId = value;
        }

        [TypeConverter(typeof(AlbeLix.Language.LanguageSelectionConverter))]
        public string LanguageName
        {
            get => languageName;
            set => languageName = value;
        }

        [Browsable(false)]
        public string LanguageCultureName
        {
            get => languageCultureName;
            set => languageCultureName = value;
        }

        [Browsable(false)]
        public string LanguageSubcultureName
        {
            get => languageSubcultureName;
            set => languageSubcultureName = value;
        }

        public string[] Translators
        {
            get => translators;
            set => translators = value;
        }

        public int Version
        {
            get => version;
            set => version = value;
        }

        public DateTime DateOfTranslation
        {
            get => dateOfTranslation;
            set => dateOfTranslation = value;
        }

        public string Program
        {
            get => program;
            set => program = value;
        }

        public string TranslatedForProgramVersion
        {
            get => translatedForProgramVersion;
            set => translatedForProgramVersion = value;
        }

        [Browsable(false)]
        public Dictionary<string, string> Entries
        {
            get => entries;
            set => entries = value;
        }

        [Browsable(false)]
        public LanguageInfo BackupLanguage
        {
            get => backupLanguage;
            set => backupLanguage = value;
        }

        [Browsable(false)]
        public string FileName
        {
            get => fileName;
            set => fileName = value;
        }

        [Browsable(false)]
        public string FilePath
        {
            get => filePath;
            set => filePath = value;
        }

        /// <summary>
        /// Writes metadata, then translators, then entries; null values become empty text, so a
        /// null field is read back as an empty string.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            WriteEntry(writer, LanguageInfoKeyConstants.KEY_LANGUAGE_ID, languageId);
            WriteEntry(writer, LanguageInfoKeyConstants.KEY_LANGUAGE_NAME, languageName);
            WriteEntry(writer, LanguageInfoKeyConstants.KEY_LANGUAGE_CULTURE_NAME, languageCultureName);
            WriteEntry(writer, LanguageInfoKeyConstants.KEY_LANGUAGE_SUBCULTURE_NAME, languageSubcultureName);
            WriteEntry(writer, LanguageInfoKeyConstants.KEY_LANGUAGE_VERSION,
                version.ToString(CultureInfo.InvariantCulture));
            WriteEntry(writer, LanguageInfoKeyConstants.KEY_LANGUAGE_DATE,
                dateOfTranslation.ToString("o", CultureInfo.InvariantCulture));
            WriteEntry(writer, LanguageInfoKeyConstants.KEY_LANGUAGE_PROGRAM, program);
            WriteEntry(writer, LanguageInfoKeyConstants.KEY_LANGUAGE_PROGRAM_VERSION, translatedForProgramVersion);

            if (translators != null)
            {
                // A sixth or later translator name is dropped.
                for (int i = 0; i < translators.Length && i < translatorKeys.Length; i++)
                {
                    WriteEntry(writer, translatorKeys[i], translators[i]);
                }
            }

            if (entries != null)
            {
                foreach (var entry in entries)
                {
                    WriteEntry(writer, entry.Key, entry.Value);
                }
            }
        }

        public XmlSchema GetSchema() => null;

        /// <summary>
        /// Expects the reader on the wrapper element that XmlSerializer supplies, and consumes that
        /// element with all its children.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (entries == null)
            {
                entries = new Dictionary<string, string>();
            }

            reader.MoveToContent();
            // A self-closing wrapper has no end tag to read, so the method returns after the start
            // tag and translators stays null on a new object.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
            {
                return;
            }

            var translatorList = new List<string>();

            // Nodes other than Entry are skipped whole; the EOF test ends the loop on a truncated
            // document.
            while (reader.MoveToContent() != XmlNodeType.EndElement && !reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == "Entry")
                {
                    // The attribute is read first because ReadElementContentAsString moves past
                    // the element.
                    string key = reader.GetAttribute("Key");
                    string value = reader.ReadElementContentAsString();
                    ReadEntry(key, value, translatorList);
                }
                else
                {
                    reader.Skip();
                }
            }

            reader.ReadEndElement();
            // Replaces any earlier array, with an empty one when the file has no translator keys.
            translators = translatorList.ToArray();
        }

        private static void WriteEntry(XmlWriter writer, string key, string value)
        {
            writer.WriteStartElement("Entry");
            writer.WriteAttributeString("Key", key);
            writer.WriteString(value ?? string.Empty);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reserved keys fill fields and translator keys append in file order; any other key
        /// overwrites the same key in entries, so a repeated key keeps its last value. A missing
        /// Key attribute gives null, which matches no case and is dropped.
        /// </summary>
        private void ReadEntry(string key, string value, List<string> translatorList)
        {
            switch (key)
            {
                case LanguageInfoKeyConstants.KEY_LANGUAGE_ID:
                    languageId = value;
                    break;
                case LanguageInfoKeyConstants.KEY_LANGUAGE_NAME:
                    languageName = value;
                    break;
                case LanguageInfoKeyConstants.KEY_LANGUAGE_CULTURE_NAME:
                    languageCultureName = value;
                    break;
                case LanguageInfoKeyConstants.KEY_LANGUAGE_SUBCULTURE_NAME:
                    languageSubcultureName = value;
                    break;
                case LanguageInfoKeyConstants.KEY_LANGUAGE_VERSION:
                    // On failure TryParse sets version to 0, discarding any earlier value.
                    int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out version);
                    break;
                case LanguageInfoKeyConstants.KEY_LANGUAGE_DATE:
                    DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out dateOfTranslation);
                    break;
                case LanguageInfoKeyConstants.KEY_LANGUAGE_PROGRAM:
                    program = value;
                    break;
                case LanguageInfoKeyConstants.KEY_LANGUAGE_PROGRAM_VERSION:
                    translatedForProgramVersion = value;
                    break;
                case LanguageInfoKeyConstants.KEY_TRANSLATOR1:
                case LanguageInfoKeyConstants.KEY_TRANSLATOR2:
                case LanguageInfoKeyConstants.KEY_TRANSLATOR3:
                case LanguageInfoKeyConstants.KEY_TRANSLATOR4:
                case LanguageInfoKeyConstants.KEY_TRANSLATOR5:
                    translatorList.Add(value);
                    break;
                default:
                    if (key != null)
                    {
                        entries[key] = value;
                    }
                    break;
            }
        }
    }
}

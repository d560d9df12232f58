using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using log4net.Config;
using System.Reflection;

namespace ZenviRio.Managers.Impl
{
    /// <summary>
    /// Keeps all entries in one file,
    /// &lt;ApplicationData&gt;\&lt;COMPANY_NAME&gt;\&lt;appName&gt;\&lt;appName&gt;.xml, under the
    /// root element Entries. Every read reloads the file and every write rewrites it in full.
    /// </summary>
    internal class XmlManager : IManager
    {
#region Fields
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds the list from the last successful Load. If the file is missing or unreadable, the
        /// previous list stays in use.
        /// </summary>
        private List<SettingEntry> entries = new List<SettingEntry>();
        private string applicationName;
        private string appDataFolder;
#endregion
#region Methods
        public bool Init(string appName, SettingsKeeper instance)
        {
            applicationName = appName;
            appDataFolder = GetAppDataFolder();
            return InitFolderIfNecessary();
        }

        /// <summary>
        /// Removes the XML settings file from the user's Application Data folder.
        /// </summary>
        /// <param name="appName">Name of the application that the settings file is based on.</param>
        public bool RemoveSettingsFile(string appName)
        {
            applicationName = appName;
            appDataFolder = GetAppDataFolder();
            string path = GetSettingsFileLocation(true);
            // Tests the folder, not the file. File.Delete does not throw for a missing file, so
            // this returns true whenever the folder exists, and the folder itself is kept.
            if (Directory.Exists(path))
            {
                File.Delete(GetFileName());
                return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a new XML settings file for the specified appName.
        /// </summary>
        /// <param name="appName">Name of the application that the settings file is based on.</param>
        /// <param name="overwriteExistingFile">If true, an existing file is deleted and overwritte by the new XML file.</param>
        public bool CreateNewSettingsFile(string appName, bool overwriteExistingFile)
        {
            // if filename exists -> error, otherwise create file
            bool retVal = false;
            applicationName = appName;
            appDataFolder = GetAppDataFolder();
            string filename = GetFileName();
            if (File.Exists(filename) && !overwriteExistingFile)
            {
                return false;
            }
            else if (File.Exists(filename) && overwriteExistingFile)
            {
                // Deleted before the empty file is written below.
                File.Delete(filename);
            }
            
            if (InitFolderIfNecessary())
            {
                // Writes an empty Entries list, so the new file can be loaded at once. The result
                // depends on the folder step only.
                entries = new List<SettingEntry>();
                Save();
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Returns a specific setting value stored in the XML settings file.
        /// </summary>
        /// <param name="key">Key of the setting to retrieve the value for.</param>
        /// <param name="category">Category of the setting to retrieve the value for.</param>
        /// <returns>Returns SettingEntry that exactly matches key and category otherwise null is returned.</returns>
        public SettingEntry GetEntry(string key, string category)
        {
            Load();
            // Exact, case-sensitive match on both fields. A null category matches only entries
            // whose Category is null; here, unlike the registry store, null and empty differ.
            return entries.Find(e => e.Key == key && e.Category == category);
        }

        /// <summary>
        /// Returns a matching list of SettingEntries from the Settings file.
        /// </summary>
        /// <param name="pattern">Key of SettingEntry.</param>
        /// <param name="category">Category of SettingEntry. Pass null if no filter should be applied.</param>
        /// <returns>Returns a list of SettingEntries that partly match the specified category name. When no matching entry is found an empty list is returned.</returns>
        public List<SettingEntry> GetEntriesThatStartWith(string pattern, string category)
        {
            Load();
            // Every stored entry needs a non-null Key, or StartsWith on it throws.
            return entries.FindAll(e => e.Key.StartsWith(pattern) && (category == null || e.Category == category));
        }

        /// <summary>
        /// Returns a list of all settings entries stored in the XML settings file.
        /// </summary>
        /// <param name="category">Category of SettingEntry. Pass null if no filter should be applied.</param>
        /// <returns>List of all settings entries stored in the XML settings file. When an error occurs an empty list is returned.</returns>
        public List<SettingEntry> GetAllEntries(string category)
        {
            Load();
            return entries.FindAll(e => category == null || e.Category == category);
        }

        /// <summary>
        /// Stores single settings entry.
        /// </summary>
        /// <param name="se">SettingEntry. If it already exists a listed entry is updated otherwise it is created new.</param>
        public bool SetEntry(SettingEntry se)
        {
            Load();
            // Identity is Key plus Category, so the same key under another category is a separate
            // entry.
            SettingEntry entry = entries.Find(e => e.Key == se.Key && e.Category == se.Category);
            if(entry == null)
            {
                entries.Add(se);
            }
            else
            {
                // Matched by reference because SettingEntry.Equals compares keys only and would
                // hit the first entry with that key in any category.
                entries[entries.FindIndex(e => ReferenceEquals(e, entry))] = se;
            }
            return Save();
        }

        /// <summary>
        /// Removes a specific settings entry stored in the XML settings file.
        /// </summary>
        /// <param name="se">SettingEntry that contains valid Key and Category values.</param>
        public bool RemoveEntry(SettingEntry se)
        {
            bool retVal = false;
            Load();
            SettingEntry entry = entries.Find(e => e.Key == se.Key && e.Category == se.Category);
            if (entry != null)
            {
                // By reference for the same reason: Equals would remove every entry with this Key
                // across all categories.
                retVal = entries.RemoveAll(e => ReferenceEquals(e, entry)) > 0;
                Save();
            }
            return retVal;
        }

        /// <summary>
        /// Returns the local path where the XML settings file is stored.
        /// </summary>
        /// <param name="pathOnly">When true, only the path is returned otherwise the filename is contained aswell.</param>
        /// <returns>Returns the path where the XML settings file is stored on error empty string is returned.</returns>
        public string GetSettingsFileLocation(bool pathOnly)
        {
            if(!pathOnly)
            {
                return GetFileName();
            }
            else
            {
                return GetFolderName();
            }
        }
#endregion
#region Methods_Private
        /// <summary>
        /// Returns false, leaving entries unchanged, when the folder cannot be created or the file
        /// is missing or unreadable.
        /// </summary>
        private bool Load()
        {
            bool retVal = false;
            if(InitFolderIfNecessary())
            {
                string file = GetFileName();
                if(File.Exists(file))
                {
                    try
                    {
                        // The root name must match the one Save writes, or the file cannot be read
                        // back.
                        XmlSerializer s = new XmlSerializer(typeof(List<SettingEntry>), new XmlRootAttribute("Entries"));
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // DTDs are refused and no external resources are resolved while reading
                        // the file.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        using (XmlReader reader = XmlReader.Create(file, settings))
                        {
                            List<SettingEntry> loaded = s.Deserialize(reader) as List<SettingEntry>;
                            if(loaded != null)
                            {
                                entries = loaded;
                                retVal = true;
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        logger.Error(ex.Message + ": " + ex.StackTrace);
                    }
                }
            }
            return retVal;
        }

        private bool Save()
        {
            bool retVal = false;
            try
            {
                XmlSerializer s = new XmlSerializer(typeof(List<SettingEntry>), new XmlRootAttribute("Entries"));
                // StreamWriter replaces the whole existing file and writes UTF-8.
                TextWriter tw = new StreamWriter(GetFileName());
                s.Serialize(tw, entries);
                tw.Close();
                retVal = true;
            }
            catch(Exception ex)
            {
                logger.Error(ex.Message + ": " + ex.StackTrace);
            }
            return retVal;
        }

        private static string GetAppDataFolder()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        private string GetFileName()
        {
            return Path.Combine(GetFolderName(), applicationName + ".xml");
        }

        private string GetFolderName()
        {
            // E.g. <ApplicationData>\<COMPANY_NAME>\MyApp for appName "MyApp".
            return Path.Combine(appDataFolder, SettingsKeeper.COMPANY_NAME, applicationName);
        }

        /// <summary>
        /// Directory.CreateDirectory also creates missing parent folders. This returns false only
        /// when an exception occurs.
        /// </summary>
        private bool InitFolderIfNecessary()
        {
            bool retVal = false;
            try
            {
                string folder = GetFolderName();
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                retVal = true;
            }
            catch(Exception ex)
            {
                logger.Error(ex.Message + ": " + ex.StackTrace);
            }
            return retVal;
        }
#endregion
    }
}

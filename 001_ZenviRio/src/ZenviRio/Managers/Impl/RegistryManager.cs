using System;
using System.Collections.Generic;
using log4net;
using log4net.Config;
using Microsoft.Win32;
using System.Reflection;

namespace ZenviRio.Managers.Impl
{
    /// <summary>
    /// Stores each entry as up to three string values under
    /// HKCU\SOFTWARE\&lt;COMPANY_NAME&gt;\&lt;appName&gt;\. Each value name is the key plus one of
    /// the suffix constants. For key "Width" the names are "Width.ext.category", "Width.ext.value"
    /// and "Width.ext.dateValue". There is only one category value per key, so writing a key under
    /// a second category replaces the first.
    /// </summary>
    internal class RegistryManager : IManager
    {
#region Constants
        /// <summary>
        /// These suffixes set setting values apart from any other values under the key. Renaming
        /// one leaves values already written unreadable.
        /// </summary>
        private const string DATE_VALUE_EXTENSION = ".ext.dateValue";
        private const string TEXT_VALUE_EXTENSION = ".ext.value";
        private const string CATEGORY_EXTENSION = ".ext.category";
#endregion
#region Fields
        private static readonly ILog logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        private string applicationName;
        /// <summary>
        /// Subkey path relative to HKEY_CURRENT_USER. It is set by Init, RemoveSettingsFile and
        /// CreateNewSettingsFile, and every entry method relies on it.
        /// </summary>
        private string keyname;
#endregion
#region Methods
        public bool Init(string appName, SettingsKeeper instance)
        {
            applicationName = appName;
            keyname = @"SOFTWARE\" + SettingsKeeper.COMPANY_NAME + "\\" + appName + "\\";
            bool retVal = false;
            try
            {
                // CreateSubKey opens the key if it already exists, so Init keeps the values
                // already stored.
                RegistryKey key = Registry.CurrentUser.CreateSubKey(keyname);
                if (key != null)
                {
                    key.Close();
                    retVal = true;
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex.Message + ": " + ex.StackTrace);
            }
            return retVal;
        }

        /// <summary>
        /// Removes the registry entry of the specified application from the Windows Registry.
        /// </summary>
        /// <param name="appName">Name of the application that the registry entry is based on.</param>
        public bool RemoveSettingsFile(string appName)
        {
            bool retVal = false;
            applicationName = appName;
            keyname = @"SOFTWARE\" + SettingsKeeper.COMPANY_NAME + "\\" + appName + "\\";
            try
            {
                // With throwOnMissingSubKey false, a missing key is not an error, so removing an
                // absent application still returns true.
                Registry.CurrentUser.DeleteSubKeyTree(keyname, false);
                retVal = true;
            }
            catch(Exception ex)
            {
                logger.Error(ex.Message + ": " + ex.StackTrace);
            }
            return retVal;
        }
        
        /// <summary>
        /// Creates a new registry entry for the specified appName in the Windows Registry.
        /// </summary>
        /// <param name="appName">Name of the application that the registry entry is based on.</param>
        /// <param name="overwriteExistingFile">If true, an existing registry entry is deleted and overwritte by the new registry entry.</param>
        public bool CreateNewSettingsFile(string appName, bool overwriteExistingFile)
        {
            // if keyname exists -> error, otherwise create entry
            bool retVal = false;
            applicationName = appName;
            keyname = @"SOFTWARE\" + SettingsKeeper.COMPANY_NAME + "\\" + appName + "\\";
            // Opened read-only, only to test whether the key exists.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(keyname);
            if (key != null)
            {
                key.Close();
            }
            if (key != null && !overwriteExistingFile)
            {
                return false;
            }
            else if (key != null && overwriteExistingFile)
            {
                // Drops every stored value, so the recreated key starts empty.
                Registry.CurrentUser.DeleteSubKeyTree(keyname, false);
            }
            
            // There is no try/catch in this method, so registry exceptions reach the caller.
            RegistryKey newKey = Registry.CurrentUser.CreateSubKey(keyname);
            if (newKey != null)
            {
                newKey.Close();
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the registry path where the values are stored.
        /// </summary>
        /// <param name="pathOnly">When true, only the path is returned otherwise the filename is contained aswell.</param>
        /// <returns>Returns the registry path where the values are stored.</returns>
        public string GetSettingsFileLocation(bool pathOnly)
        {
            string retVal = string.Empty;
            // This is the prefix the Registry Editor's address bar uses, so the result can be
            // pasted there.
            const string validKeyNameBegin = @"Computer\HKEY_CURRENT_USER\";
            if(pathOnly)
            {
                retVal =  validKeyNameBegin + keyname;
            }
            else
            {
                retVal = validKeyNameBegin + keyname;
            }
            return retVal;
        }

        /// <summary>
        /// Removes a specific settings entry stored in the Windows Registry.
        /// </summary>
        /// <param name="se">SettingEntry that contains valid Key and Category values.</param>
        public bool RemoveEntry(SettingEntry se)
        {
            bool retVal = false;
            try
            {
                if (se != null)
                {
                    // Opened writable, as DeleteValue requires.
                    RegistryKey k = Registry.CurrentUser.OpenSubKey(keyname, true);
                    if (k != null)
                    {
                        // Matches by key only and ignores se.Category. Parts that are absent are
                        // skipped, so this returns true even when nothing was stored.
                        k.DeleteValue(se.Key + CATEGORY_EXTENSION, false);
                        k.DeleteValue(se.Key + TEXT_VALUE_EXTENSION, false);
                        k.DeleteValue(se.Key + DATE_VALUE_EXTENSION, false);
                        k.Close();
                        retVal = true;
                    }
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex.Message + ": " + ex.StackTrace);
            }
            return retVal;
        }

        /// <summary>
        /// Stores single settings entry.
        /// </summary>
        /// <param name="se">SettingEntry. If it already exists a listed entry is updated otherwise it is created new.</param>
        public bool SetEntry(SettingEntry se)
        {
            bool retVal = false;
            // Creates the application key again if it was removed, and opens it writable.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(keyname);
            if (key != null)
            {
                try
                {
                    // The category value is written every time, with null stored as an empty
                    // string. GetEntry and both list methods find an entry only through this
                    // value.
                    key.SetValue(se.Key + CATEGORY_EXTENSION, se.Category ?? string.Empty);
                    // Only one of the two parts is written. When Value is set, DateValue is not
                    // stored.
                    if (se.Value != null)
                    {
                        key.SetValue(se.Key + TEXT_VALUE_EXTENSION, se.Value);
                    }
                    else if (se.DateValue != null)
                    {
                        // The ':' in this pattern is the current culture's time separator.
                        // ParseExact in GetEntry also uses the current culture through its null
                        // provider. Both sides must keep the same pattern.
                        key.SetValue(se.Key + DATE_VALUE_EXTENSION, se.DateValue.Value.ToString("dd.MM.yyyy HH:mm:ss"));
                    }
                    retVal = true;
                    key.Close();
                }
                catch(Exception ex)
                {
                    logger.Error(ex.Message + ": " + ex.StackTrace);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns a specific setting value stored in the Windows Registry.
        /// </summary>
        /// <param name="key">Key of the setting to retrieve the value for.</param>
        /// <param name="category">Category of the setting to retrieve the value for.</param>
        /// <returns>Returns SettingEntry that exactly matches key and category otherwise null is returned.</returns>
        public SettingEntry GetEntry(string key, string category)
        {
            SettingEntry retVal = null;
            RegistryKey k = Registry.CurrentUser.OpenSubKey(keyname, false);
            if (k != null)
            {
                // An entry is found only through its category value; text or date parts alone are
                // never returned.
                var names = k.GetValueNames();
                foreach (var name in names)
                {
                    if (IsSettingEntry(name))
                    {
                        var val = k.GetValue(name);
                        if (name == key + CATEGORY_EXTENSION)
                        {
                            var cat = val != null ? val.ToString() : string.Empty;
                            var valName = key + TEXT_VALUE_EXTENSION;
                            var dateValueName = key + DATE_VALUE_EXTENSION;
                            var value = k.GetValue(valName);
                            DateTime? dateValue = null;
                            try
                            {
                                if(k.GetValue(dateValueName) != null)
                                {
                                    // Unparseable date text is logged and leaves DateValue null;
                                    // the entry is still returned.
                                    dateValue = DateTime.ParseExact(k.GetValue(dateValueName).ToString(), "dd.MM.yyyy HH:mm:ss", null);
                                }
                            }
                            catch(Exception ex)
                            {
                                logger.Error(ex.Message + ": " + ex.StackTrace);
                            }
                            // A null category matches an entry stored with an empty one, because
                            // SetEntry writes null as empty. A key stored under a different
                            // category yields null.
                            retVal = cat == (category ?? string.Empty) ? new SettingEntry(key, cat, (string)value, dateValue) : null;
                            break;
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns a matching list of SettingEntries from the Registry.
        /// </summary>
        /// <param name="pattern">Key of SettingEntry.</param>
        /// <param name="category">Category of SettingEntry. Pass null if no filter should be applied.</param>
        /// <returns>Returns a list of SettingEntries that partly match the specified category name. When no matching entry is found an empty list is returned.</returns>
        public List<SettingEntry> GetEntriesThatStartWith(string pattern, string category)
        {
            List<SettingEntry> list = new List<SettingEntry>();
            RegistryKey k = Registry.CurrentUser.OpenSubKey(keyname, false);
            if (k != null)
            {
                var names = k.GetValueNames();
                foreach (var name in names)
                {
                    if (IsSettingEntry(name))
                    {
                        // string.StartsWith is case-sensitive and culture-aware. An empty pattern
                        // matches every entry.
                        if (name.StartsWith(pattern) && name.EndsWith(CATEGORY_EXTENSION))
                        {
                            var value = k.GetValue(name);
                            var cat = value != null ? value.ToString() : string.Empty;
                            // A null category disables the filter. An empty string matches only
                            // entries stored without a category.
                            if (cat == category || category == null)
                            {
                                string key = ExtractKey(name);
                                // Reads the full entry again through GetEntry, which opens the key
                                // once for each match.
                                SettingEntry e = GetEntry(key, cat);
                                if (e != null)
                                {
                                    list.Add(e);
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns a list of all settings entries stored in the Registry.
        /// </summary>
        /// <param name="category">Category of SettingEntry. Pass null if no filter should be applied.</param>
        /// <returns>List of all settings entries stored in the Registry. When an error occurs an empty list is returned.</returns>
        public List<SettingEntry> GetAllEntries(string category)
        {
            List<SettingEntry> list = new List<SettingEntry>();
            RegistryKey k = Registry.CurrentUser.OpenSubKey(keyname, false);
            if (k != null)
            {
                var names = k.GetValueNames();
                foreach(var name in names)
                {
                    if (IsSettingEntry(name))
                    {
                        var value = k.GetValue(name);
                        // Counting only category values lists each entry once, even when it has
                        // both a text and a date part.
                        if (name.EndsWith(CATEGORY_EXTENSION))
                        {
                            var cat = value != null ? value.ToString() : string.Empty;
                            if (cat == category || category == null)
                            {
                                string key = ExtractKey(name);
                                SettingEntry e = GetEntry(key, cat);
                                if (e != null)
                                {
                                    list.Add(e);
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }
#endregion
#region Methods_Private
        /// <summary>
        /// Checks if the specified string is part of a SettingEntry definition in the Registry.
        /// </summary>
        /// <param name="s">Name of a registry entry</param>
        /// <returns>True if the specified string belongs to a SettingEntry otherwise false is returned.</returns>
        private static bool IsSettingEntry(string s)
        {
            // Value names without one of the suffixes are not setting parts and are ignored
            // everywhere.
            return (s.EndsWith(CATEGORY_EXTENSION) || s.EndsWith(TEXT_VALUE_EXTENSION) || s.EndsWith(DATE_VALUE_EXTENSION));
        }

        /// <summary>
        /// Returns the part of the specified string without the file extension
        /// or if not part of the string al complete string is returned.
        /// </summary>
        /// <param name="s">String to extract the file name from.</param>
        /// <returns>Returns the part of the specified string without the file extension
        /// or if not part of the string al complete string is returned.</returns>
        private static string ExtractKey(string s)
        {
            string retVal = s;
            if (s.EndsWith(CATEGORY_EXTENSION))
            {
                // Strips the suffix, e.g. "Width.ext.category" gives "Width".
                retVal = s.Remove(s.IndexOf(CATEGORY_EXTENSION));
            }
            else if (s.EndsWith(TEXT_VALUE_EXTENSION))
            {
                retVal = s.Remove(s.IndexOf(TEXT_VALUE_EXTENSION));
            }
            else if (s.EndsWith(DATE_VALUE_EXTENSION))
            {
                retVal = s.Remove(s.IndexOf(DATE_VALUE_EXTENSION));
            }
            return retVal;
        }
#endregion
    }
}

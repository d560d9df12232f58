using System;
using System.Collections.Generic;
using log4net;
using log4net.Config;
using ZenviRio.Managers;
using ZenviRio.Managers.Impl;

namespace ZenviRio
{
    /// <summary>
    /// Public entry point. It forwards every entry call to the IManager chosen at construction. The
    /// static file methods build a separate manager, so they do not change this instance's state.
    /// </summary>
    public class SettingsKeeper
    {
        #region Constants
        /// <summary>
        /// Company name of this application
        /// </summary>
        public const string COMPANY_NAME = "Obrotia";
        #endregion
        #region Fields
        private IManager manager;
        private string appName;
        #endregion
        #region Properties
        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        /// <value>The name of the application.</value>
        public string AppName
        {
            get { return appName; }
        }

        /// <summary>
        /// Gets the settings shared with the sibling programs, by key.
        /// Setting the value of one stores it at once.
        /// </summary>
        /// <value>The sibling settings of this keeper's store.</value>
        public SiblingSettings SiblingSettings
        {
            // A new object is created on every access, bound to this keeper.
            get { return new SiblingSettings(this); }
        }
        #endregion
        #region Constructors
        public SettingsKeeper(ManagerType type, string appName)
        {
            manager = ManagerFactory.CreateManager(type, appName);
            manager.Init(appName, this);
            this.appName = appName;
        }

        /// <summary>
        /// Returns the local path where the settings are stored.
        /// </summary>
        /// <param name="pathOnly">When true, only the path is returned otherwise the filename is contained aswell.</param>
        /// <returns>Returns the path where the settings are stored on error empty string is returned.</returns>
        public string GetSettingLocation(bool pathOnly)
        {
            return manager.GetSettingsFileLocation(pathOnly);
        }

        /// <summary>
        /// Stores single string settings entry.
        /// </summary>
        /// <param name="key">Key of the setting to store.</param>
        /// <param name="value">Value of the setting to store.</param>
        /// <returns>Returns true when the specified value could be stored.</returns>
        public bool SetEntry(string key, string value)
        {
            // Stores the entry with a null category. In the XML store it is then found only with a
            // null category, e.g. through GetEntry(key), and not with an empty string.
            SettingEntry se = new SettingEntry(key, value);
            return SetEntry(se);
        }

        /// <summary>
        /// Stores single integer settings entry.
        /// </summary>
        /// <param name="key">Key of the setting to store.</param>
        /// <param name="value">Value of the setting to store.</param>
        /// <returns>Returns true when the specified value could be stored.</returns>
        public bool SetEntry(string key, int value)
        {
            SettingEntry se = new SettingEntry(key, value.ToString());
            return SetEntry(se);
        }

        /// <summary>
        /// Stores single double settings entry.
        /// </summary>
        /// <param name="key">Key of the setting to store.</param>
        /// <param name="value">Value of the setting to store.</param>
        /// <returns>Returns true when the specified value could be stored.</returns>
        public bool SetEntry(string key, double value)
        {
            // value.ToString() uses the current culture, so 1.5 may be stored as "1,5". The text
            // is stored as given, and parsing it back is up to the caller.
            SettingEntry se = new SettingEntry(key, value.ToString());
            return SetEntry(se);
        }

        /// <summary>
        /// Stores single datettime settings entry.
        /// </summary>
        /// <param name="key">Key of the setting to store.</param>
        /// <param name="value">Value of the setting to store.</param>
        /// <returns>Returns true when the specified value could be stored.</returns>
        public bool SetEntry(string key, DateTime value)
        {
            // Stored as text only, so DateValue stays null. SetEntry(key, category, DateTime)
            // fills both fields.
            SettingEntry se = new SettingEntry(key, value.ToString("dd.MM.yyyy HH:mm:ss"));
            return SetEntry(se);
        }

        /// <summary>
        /// Stores single integer settings entry for the given category.
        /// </summary>
        /// <param name="key">Key of the setting to store.</param>
        /// <param name="category">Category of the setting to store.</param>
        /// <param name="value">Value of the setting to store.</param>
        /// <returns>Returns true when the specified value could be stored.</returns>
        public bool SetEntry(string key, string category, int value)
        {
            SettingEntry se = new SettingEntry(key, category, value.ToString(), null);
            return SetEntry(se);
        }

        /// <summary>
        /// Stores single double settings entry for the given category.
        /// </summary>
        /// <param name="key">Key of the setting to store.</param>
        /// <param name="category">Category of the setting to store.</param>
        /// <param name="value">Value of the setting to store.</param>
        /// <returns>Returns true when the specified value could be stored.</returns>
        public bool SetEntry(string key, string category, double value)
        {
            SettingEntry se = new SettingEntry(key, category, value.ToString(), null);
            return SetEntry(se);
        }

        /// <summary>
        /// Removes all entries from the settings file.
        /// </summary>
        /// <returns>Returns true when all entries could be removed.</returns>
        public bool ClearAllEntries()
        {
            // Removes entries one at a time and stops at the first failure, so false can mean some
            // entries were already removed.
            List<SettingEntry> ls = GetAllEntries();
            foreach (SettingEntry e in ls)
            {
                if (!manager.RemoveEntry(e))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Removes the specified settings file.
        /// </summary>
        /// <param name="type">Desired storage manager.</param>
        /// <param name="appName">Name of the application that the settings file is based on.</param>
        public static bool RemoveSettingsFile(ManagerType type, string appName)
        {
            // Works without an instance. A keeper already built for the same application keeps its
            // own manager.
            return ManagerFactory.CreateManager(type, appName).RemoveSettingsFile(appName);
        }

        /// <summary>
        /// Creates a new settings file for the specified application.
        /// </summary>
        /// <param name="type">Desired storage manager.</param>
        /// <param name="appName">Name of the application that the new settings file is based on.</param>
        /// <param name="overwriteExistingFile">If true, an existing XML file is deleted and overwritte by the new XML file.</param>
        /// <returns>Returns true when the settings file could be created.</returns>
        public static bool CreateNewSettingsFile(ManagerType type, string appName, bool overwriteExistingFile)
        {
            // When overwrite is false and the store already exists, this returns false and changes
            // nothing.
            return ManagerFactory.CreateManager(type, appName).CreateNewSettingsFile(appName, overwriteExistingFile);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Returns a specific setting value stored in the settings file.
        /// </summary>
        /// <param name="key">Key of the setting to retrieve the value for.</param>
        /// <returns>Returns SettingEntry that exactly matches key otherwise null is returned.</returns>
        public SettingEntry GetEntry(string key)
        {
            // In the XML store a null category matches only entries saved without one. In the
            // registry store null and empty are the same.
            return GetEntry(key, null);
        }

        /// <summary>
        /// Returns the value of a setting shared with the sibling programs.
        /// </summary>
        /// <param name="key">Key of the setting, stored without a category.</param>
        /// <returns>Returns the value stored under key otherwise null is returned.</returns>
        public string GetSiblingSetting(string key)
        {
            SettingEntry se = GetEntry(key);
            // Returns null both for a missing entry and for one that holds only a DateValue.
            return se != null ? se.Value : null;
        }

        /// <summary>
        /// Returns a matching list of SettingEntries. The keys of the SettingEntries could be partly specicified.
        /// This method is case sensitive.
        /// </summary>
        /// <param name="pattern">Key of SettingEntry.</param>
        /// <returns>Returns a list of SettingEntries that partly match the specified category name. When no matching entry is found an empty list is returned.</returns>
        public List<SettingEntry> GetEntriesThatStartWith(string pattern)
        {
            // An empty pattern matches every entry.
            return GetEntriesThatStartWith(pattern, null);
        }

        /// <summary>
        /// Returns a list of all settings entries stored in the settings file.
        /// </summary>
        /// <returns>List of all settings entries stored in the settings file. When an error occurs an empty list is returned.</returns>
        public List<SettingEntry> GetAllEntries()
        {
            return GetAllEntries(null);
        }

        /// <summary>
        /// Returns a specific setting value stored in the settings file.
        /// </summary>
        /// <param name="key">Key of the setting to retrieve the value for.</param>
        /// <param name="category">Category of the setting to retrieve the value for.</param>
        /// <returns>Returns SettingEntry that exactly matches key and category otherwise null is returned.</returns>
        public SettingEntry GetEntry(string key, string category)
        {
            return manager.GetEntry(key, category);
        }

        /// <summary>
        /// Returns a matching list of SettingEntries from the Settings file.
        /// </summary>
        /// <param name="pattern">Key of SettingEntry.</param>
        /// <param name="category">Category of SettingEntry. Pass null if no filter should be applied.</param>
        /// <returns>Returns a list of SettingEntries that partly match the specified category name. When no matching entry is found an empty list is returned.</returns>
        public List<SettingEntry> GetEntriesThatStartWith(string pattern, string category)
        {
            return manager.GetEntriesThatStartWith(pattern, category);
        }

        /// <summary>
        /// Returns a list of all settings entries stored in the settings file.
        /// </summary>
        /// <param name="category">Category of SettingEntry. Pass null if no filter should be applied.</param>
        /// <returns>List of all settings entries stored in the settings file. When an error occurs an empty list is returned.</returns>
        public List<SettingEntry> GetAllEntries(string category)
        {
            return manager.GetAllEntries(category);
        }

        /// <summary>
        /// Stores single datetime settings entry for the given category.
        /// </summary>
        /// <param name="key">Key of the setting to store.</param>
        /// <param name="category">Category of the setting to store.</param>
        /// <param name="value">Value of the setting to store.</param>
        /// <returns>Returns true when the specified value could be stored.</returns>
        public bool SetEntry(string key, string category, DateTime value)
        {
            // Fills both Value and DateValue. The registry store then writes only the text part,
            // while the XML file keeps both.
            SettingEntry se = new SettingEntry(key, category, value.ToString("dd.MM.yyyy HH:mm:ss"), value);
            return SetEntry(se);
        }

        /// <summary>
        /// Stores single string settings entry for the given category.
        /// </summary>
        /// <param name="key">Key of the setting to store.</param>
        /// <param name="category">Category of the setting to store.</param>
        /// <param name="value">Value of the setting to store.</param>
        /// <returns>Returns true when the specified value could be stored.</returns>
        public bool SetEntry(string key, string category, string value)
        {
            SettingEntry se = new SettingEntry(key, category, value, null);
            return SetEntry(se);
        }

		/// <summary>
		/// Stores single settings entry.
		/// </summary>
		/// <param name="se">SettingEntry. If it already exists a listed entry is updated otherwise it is created new.</param>
		/// <returns>Returns true when the specified value could be stored.</returns>
		public bool SetEntry(SettingEntry se)
		{
			return manager.SetEntry(se);
		}

		/// <summary>
		/// Removes a specific settings entry stored in the settings file.
		/// </summary>
		/// <param name="key">Key of the setting to be removed.</param>
		/// <returns>Returns true when the specified entry could be removed.</returns>
		public bool RemoveEntry(string key)
		{
			// The empty Value plays no part in removal, and Category is null. The XML store
			// therefore removes only the entry without a category, while the registry store
			// deletes the key whatever its category.
			SettingEntry se = new SettingEntry(key, string.Empty);
			return RemoveEntry(se);
		}

		/// <summary>
        /// Removes a specific settings entry stored in the settings file.
        /// </summary>
        /// <param name="se">SettingEntry that contains valid Key and Category values.</param>
        /// <returns>Returns true when the specified entry could be removed.</returns>
        public bool RemoveEntry(SettingEntry se)
        {
            return manager.RemoveEntry(se);
        }
#endregion
    }
}

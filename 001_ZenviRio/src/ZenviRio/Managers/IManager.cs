using System.Collections.Generic;

namespace ZenviRio.Managers
{
    /// <summary>
    /// Storage back end behind SettingsKeeper. An entry is identified by the pair of Key and
    /// Category, but each back end compares a null Category in its own way.
    /// </summary>
    internal interface IManager
    {
        #region Methods
        /// <summary>
        /// Binds the manager to appName and prepares its storage location. Entry operations use
        /// that location, so call this or one of the settings-file methods before them.
        /// </summary>
        bool Init(string appName, SettingsKeeper instance);

        /// <summary>
        /// Removes the settings storage of the specified application.
        /// </summary>
        /// <param name="appName">Name of the application that the settings file is based on.</param>
        bool RemoveSettingsFile(string appName);

        /// <summary>
        /// Creates a new settings storage for the specified appName.
        /// </summary>
        /// <param name="appName">Name of the application that the settings file is based on.</param>
        /// <param name="overwriteExistingFile">If true, an existing storage is deleted and overwritte by the new one.</param>
        bool CreateNewSettingsFile(string appName, bool overwriteExistingFile);

        /// <summary>
        /// Returns a specific setting value stored in the settings storage.
        /// </summary>
        /// <param name="key">Key of the setting to retrieve the value for.</param>
        /// <param name="category">Category of the setting to retrieve the value for.</param>
        /// <returns>Returns SettingEntry that exactly matches key and category otherwise null is returned.</returns>
        SettingEntry GetEntry(string key, string category);

        /// <summary>
        /// Returns a matching list of SettingEntries from the Settings file.
        /// </summary>
        /// <param name="pattern">Key of SettingEntry.</param>
        /// <param name="category">Category of SettingEntry. Pass null if no filter should be applied.</param>
        /// <returns>Returns a list of SettingEntries that partly match the specified category name. When no matching entry is found an empty list is returned.</returns>
        List<SettingEntry> GetEntriesThatStartWith(string pattern, string category);

        /// <summary>
        /// Returns a list of all settings entries stored in the settings storage.
        /// </summary>
        /// <param name="category">Category of SettingEntry. Pass null if no filter should be applied.</param>
        /// <returns>List of all settings entries stored in the settings storage. When an error occurs an empty list is returned.</returns>
        List<SettingEntry> GetAllEntries(string category);

        /// <summary>
        /// Stores single settings entry.
        /// </summary>
        /// <param name="se">SettingEntry. If it already exists a listed entry is updated otherwise it is created new.</param>
        bool SetEntry(SettingEntry se);

        /// <summary>
        /// Removes a specific settings entry stored in the settings storage.
        /// </summary>
        /// <param name="se">SettingEntry that contains valid Key and Category values.</param>
        bool RemoveEntry(SettingEntry se);

        /// <summary>
        /// Returns the location where the settings are stored.
        /// </summary>
        /// <param name="pathOnly">When true, only the path is returned otherwise the filename is contained aswell.</param>
        /// <returns>Returns the location where the settings are stored on error empty string is returned.</returns>
        string GetSettingsFileLocation(bool pathOnly);
        #endregion
    }

    /// <summary>
    /// Selects the storage back end that ManagerFactory.CreateManager builds. The numeric values
    /// are explicit, so keep them stable when adding members.
    /// </summary>
    public enum ManagerType
    {
        MANAGER_TYPE_XML = 0,
        MANAGER_TYPE_REGISTRY = 1,
        MANAGER_TYPE_MSACCESS = 2,
        MANAGER_TYPE_INI = 3
	}
}

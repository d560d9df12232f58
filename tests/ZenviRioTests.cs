/*
 * Tests the settings keeper on its XML-file and registry backends, each theory running once per
 * manager type. Every test uses its own application name and removes its store in finally through
 * RemoveStore, which the language tests also call. Values are read through newly constructed
 * keepers, so they must come from the store, not from the writing keeper. Parallel test runs are
 * turned off for the whole assembly, because tests share the thread culture, the working
 * directory, the registry and the settings stores.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;
using ZenviRio;
using ZenviRio.Managers;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenviRio.Tests
{
    public class ZenviRioTests
    {
        /// <summary>
        /// Removes the store of the specified application, and the company's folder or key when nothing else is in it.
        /// </summary>
        internal static void RemoveStore(ManagerType type, string appName)
        {
            // GetSettingLocation(true) gives the application's folder, not its XML file (see 612).
            // Only the XML branch uses it.
            string folder = new SettingsKeeper(type, appName).GetSettingLocation(true);
            if (type == ManagerType.MANAGER_TYPE_XML)
            {
                Directory.Delete(folder, true);
                // The application folder sits inside the company folder (see 614). The company
                // folder is deleted only when empty, so other applications' stores are kept.
                string company = Path.GetDirectoryName(folder);
                if (!Directory.EnumerateFileSystemEntries(company).Any())
                {
                    Directory.Delete(company);
                }
            }
            else
            {
                // The using block closes the company key before DeleteSubKey runs. The key is
                // removed only when it exists and holds no subkeys and no values.
                SettingsKeeper.RemoveSettingsFile(type, appName);
                using (RegistryKey company = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + SettingsKeeper.COMPANY_NAME))
                {
                    if (company == null || company.SubKeyCount > 0 || company.ValueCount > 0)
                    {
                        return;
                    }
                }
                Registry.CurrentUser.DeleteSubKey(@"SOFTWARE\" + SettingsKeeper.COMPANY_NAME);
            }
        }

        [Theory]
        [InlineData(ManagerType.MANAGER_TYPE_XML)]
        [InlineData(ManagerType.MANAGER_TYPE_REGISTRY)]
        public void SiblingSettingIsReadByANewKeeper(ManagerType type)
        {
            const string app = "ProgramTests.Sibling";
            try
            {
                // The indexer's setter calls SetEntry at once, so the value is stored without a
                // category and read back here by a different keeper.
                new SettingsKeeper(type, app).SiblingSettings["abcore.test.key"].Value = "shared";

                SettingsKeeper keeper = new SettingsKeeper(type, app);
                Assert.Equal("shared", keeper.GetSiblingSetting("abcore.test.key"));
                Assert.Equal("shared", keeper.SiblingSettings["abcore.test.key"].Value);
                // A key that was never written gives null, not an empty string.
                Assert.Null(keeper.GetSiblingSetting("abcore.test.never"));
            }
            finally
            {
                RemoveStore(type, app);
            }
        }

        [Theory]
        [InlineData(ManagerType.MANAGER_TYPE_XML)]
        [InlineData(ManagerType.MANAGER_TYPE_REGISTRY)]
        public void EntriesSavedByOneKeeperAreReadByANewOne(ManagerType type)
        {
            const string app = "ProgramTests.Entries";
            // Numbers are compared with ToString() in the current culture, but dates are always
            // compared with the fixed day.month.year text below.
            DateTime date = new DateTime(2026, 3, 4, 5, 6, 7);
            try
            {
                SettingsKeeper writer = new SettingsKeeper(type, app);
                Assert.True(writer.SetEntry("text", "value"));
                Assert.True(writer.SetEntry("number", 42));
                Assert.True(writer.SetEntry("fraction", 1.5));
                Assert.True(writer.SetEntry("date", date));
                Assert.True(writer.SetEntry("cat.text", "cat1", "value1"));
                Assert.True(writer.SetEntry("cat.number", "cat1", 7));
                Assert.True(writer.SetEntry("cat.fraction", "cat2", 2.5));
                Assert.True(writer.SetEntry("cat.date", "cat2", date));
                // Writing an existing key replaces its value, so the total at 570 stays at eight:
                // four plain entries and four with categories.
                Assert.True(writer.SetEntry("text", "changed"));

                SettingsKeeper reader = new SettingsKeeper(type, app);
                Assert.Equal("changed", reader.GetEntry("text").Value);
                Assert.Equal("42", reader.GetEntry("number").Value);
                Assert.Equal(1.5.ToString(), reader.GetEntry("fraction").Value);
                Assert.Equal("04.03.2026 05:06:07", reader.GetEntry("date").Value);
                Assert.Equal("value1", reader.GetEntry("cat.text", "cat1").Value);
                Assert.Equal("7", reader.GetEntry("cat.number", "cat1").Value);
                Assert.Equal(2.5.ToString(), reader.GetEntry("cat.fraction", "cat2").Value);
                Assert.Equal("04.03.2026 05:06:07", reader.GetEntry("cat.date", "cat2").Value);

                Assert.Equal(8, reader.GetAllEntries().Count);
                Assert.Equal("cat1", reader.GetAllEntries().Single(e => e.Key == "cat.text").Category);
                Assert.Equal(new[] { "cat.number", "cat.text" }, reader.GetAllEntries("cat1").Select(e => e.Key).OrderBy(k => k));
                Assert.All(reader.GetAllEntries("cat2"), e => Assert.Equal("cat2", e.Category));
                // Without a category, the prefix matches the cat. keys in both categories. With
                // "cat2", it matches only that category's two keys.
                Assert.Equal(4, reader.GetEntriesThatStartWith("cat.").Count);
                Assert.Equal(new[] { "cat.date", "cat.fraction" }, reader.GetEntriesThatStartWith("cat.", "cat2").Select(e => e.Key).OrderBy(k => k));

                Assert.True(reader.RemoveEntry("number"));
                // The removal must be stored, so a new keeper finds the key gone and seven entries
                // left.
                Assert.Null(new SettingsKeeper(type, app).GetEntry("number"));
                Assert.Equal(7, new SettingsKeeper(type, app).GetAllEntries().Count);

                Assert.True(reader.ClearAllEntries());
                Assert.Empty(new SettingsKeeper(type, app).GetAllEntries());
            }
            finally
            {
                RemoveStore(type, app);
            }
        }

        [Theory]
        [InlineData(ManagerType.MANAGER_TYPE_XML)]
        [InlineData(ManagerType.MANAGER_TYPE_REGISTRY)]
        public void StoresAreCreatedAndRemoved(ManagerType type)
        {
            const string app = "ProgramTests.Store";
            try
            {
                SettingsKeeper keeper = new SettingsKeeper(type, app);
                keeper.SetEntry("k", "v");
                // With false, an existing store is left alone and the call returns false, as the
                // read below shows. With true, the store is recreated empty.
                Assert.False(SettingsKeeper.CreateNewSettingsFile(type, app, false));
                Assert.Equal("v", keeper.GetEntry("k").Value);

                Assert.True(SettingsKeeper.CreateNewSettingsFile(type, app, true));
                Assert.Empty(new SettingsKeeper(type, app).GetAllEntries());

                Assert.True(SettingsKeeper.RemoveSettingsFile(type, app));
                // After removal, creating without overwrite succeeds again.
                Assert.True(SettingsKeeper.CreateNewSettingsFile(type, app, false));

                if (type == ManagerType.MANAGER_TYPE_XML)
                {
                    string folder = keeper.GetSettingLocation(true);
                    Assert.Equal(Path.Combine(folder, app + ".xml"), keeper.GetSettingLocation(false));
                    Assert.True(File.Exists(keeper.GetSettingLocation(false)));
                    Assert.EndsWith(Path.Combine(SettingsKeeper.COMPANY_NAME, app), folder);
                }
                else
                {
                    // The registry location is a registry path under HKEY_CURRENT_USER, ending
                    // with the application's key and a backslash.
                    Assert.Equal(@"Computer\HKEY_CURRENT_USER\SOFTWARE\Obrotia\" + app + @"\", keeper.GetSettingLocation(false));
                }
            }
            finally
            {
                RemoveStore(type, app);
            }
        }

        [Theory]
        [InlineData(ManagerType.MANAGER_TYPE_XML)]
        [InlineData(ManagerType.MANAGER_TYPE_REGISTRY)]
        public void MissingEntriesAreReported(ManagerType type)
        {
            const string app = "ProgramTests.Missing";
            try
            {
                SettingsKeeper keeper = new SettingsKeeper(type, app);
                // An entry saved with a category is found only with that category. Asking without
                // one, or with another category, gives null.
                keeper.SetEntry("k", "cat", "v");
                Assert.Null(keeper.GetEntry("unknown"));
                Assert.Null(keeper.GetEntry("k"));
                Assert.Null(keeper.GetEntry("k", "other"));
                if (type == ManagerType.MANAGER_TYPE_XML)
                {
                    // A missing key makes RemoveEntry return false; this is checked only for the
                    // XML store.
                    Assert.False(keeper.RemoveEntry("unknown"));
                }
            }
            finally
            {
                RemoveStore(type, app);
            }
        }
    }
}

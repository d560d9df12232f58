/*
 * Tests the language loader against real files. The constructor writes German and English language
 * files into a fresh temporary extra folder, and Dispose restores the thread culture and deletes
 * that folder; xUnit creates a new instance for each test, so every test starts from the same two
 * files. Create sets the thread culture before it constructs the loader. Tests that also change
 * the working directory, the program folder or a settings store undo those changes in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

using AbFlexTrans;
using AlbeLix.Language;
using Xunit;
using ZenviRio;
using ZenviRio.Managers;
using FlexTrans = AbFlexTrans.AbFlexTrans;

namespace AbFlexTrans.Tests {
	public class AbFlexTransTests : IDisposable {

		private const string GERMAN = "German - Germany [de-DE]";
		private const string ENGLISH = "English - United Kingdom [en-GB]";

		/// <summary>
		/// A Guid in the name keeps the folders of different test instances apart.
		/// </summary>
		private readonly string extra = Path.Combine (Path.GetTempPath (), "ProgramTests.AbFlexTrans." + Guid.NewGuid ());
		/// <summary>
		/// The culture is captured before any test changes it, so Dispose can put it back after
		/// Create has replaced it.
		/// </summary>
		private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;

		public AbFlexTransTests () {
			Directory.CreateDirectory (extra);
			Write (extra, GERMAN, "de-DE", "DE");
			Write (extra, ENGLISH, "en-GB", "GB");
		}

		public void Dispose () {
			Thread.CurrentThread.CurrentCulture = culture;
			Directory.Delete (extra, true);
		}

		/// <summary>
		/// Each file is named after its culture, for example "de-DE.xml". The "Test.Version" plus
		/// version key shows which files went into a merged language: a version 1 German file adds
		/// "Test.Version1" beside the constructor file's "Test.Version0".
		/// </summary>
		private static void Write (string folder, string name, string culture, string subculture, int version = 0) {
			var li = new LanguageInfo {
				LanguageName = name, LanguageCultureName = culture, LanguageSubcultureName = subculture, Version = version
			};
			li.Entries["Test.Hello"] = name;
			li.Entries["Test.Version" + version] = name;
			Assert.True (FlexTrans.WriteToFile (li, Path.Combine (folder, culture + ".xml")));
		}

		/// <summary>
		/// The culture is set first because the loader's current language follows it; under fr-FR,
		/// the test at 143 expects French.
		/// </summary>
		private FlexTrans Create (string threadCulture) {
			Thread.CurrentThread.CurrentCulture = new CultureInfo (threadCulture);
			return new FlexTrans (extra);
		}

		[Fact]
		public void LanguagesAreLoadedFromTheProgramTheExtraAndTheSiblingFolders () {
			string program = AppDomain.CurrentDomain.BaseDirectory;
			string local = Path.Combine (program, "Languages");
			// The sibling folder sits beside the program folder, and its files are written under
			// "Data/Languages" inside it.
			string sibling = Path.Combine (program, "..", "ProgramTests.Sibling");
			string current = Directory.GetCurrentDirectory ();
			try {
				Directory.CreateDirectory (local);
				Directory.CreateDirectory (Path.Combine (sibling, "Data", "Languages"));
				Write (local, "Italian - Italy [it-IT]", "it-IT", "IT");
				Write (local, GERMAN, "de-DE", "DE", 1);
				Write (Path.Combine (sibling, "Data", "Languages"), "French - France [fr-FR]", "fr-FR", "FR");
				Write (Path.Combine (sibling, "Data", "Languages"), ENGLISH, "en-GB", "GB", 2);
				// The expected list at 141 has no entry for this text file, so it must be skipped.
				File.WriteAllText (Path.Combine (extra, "notes.txt"), "not a language file");
				Directory.SetCurrentDirectory (program);

				FlexTrans ft = Create ("fr-FR");

				// Six names are expected: two nameless standard entries, French from the sibling
				// folder, Italian from the program folder, and German and English once each,
				// although each has two files. Ordinal sorting puts "(standard)" before the
				// letters.
				Assert.Equal (new [] { "(standard)", "(standard)", ENGLISH, "French - France [fr-FR]", GERMAN, "Italian - Italy [it-IT]" },
					ft.AllLanguages.Select (l => l.LanguageName ?? "(standard)").OrderBy (n => n, StringComparer.Ordinal));
				Assert.Equal ("French - France [fr-FR]", ft.CurrentLanguageInfo.LanguageName);

				// a second file of a listed language is merged: the higher version is listed, with both files' entries
				foreach (var li in new [] { ft.GetLanguage ("de-DE", "DE", true), ft.GetLanguage ("en-GB", "GB", true) }) {
					// German keeps version 1 from the program folder and English keeps version 2
					// from the sibling folder, so the higher version wins whichever folder it
					// comes from.
					Assert.Equal (li.LanguageCultureName == "de-DE" ? 1 : 2, li.Version);
					Assert.Equal (new [] { "Test.Hello", "Test.Version0", "Test.Version" + li.Version }, li.Entries.Keys.OrderBy (k => k));
					Assert.NotSame (li, li.BackupLanguage);
				}
			} finally {
				Directory.SetCurrentDirectory (current);
				Directory.Delete (local, true);
				Directory.Delete (sibling, true);
			}
		}

		[Fact]
		public void AWorkingDirectoryWithLanguagesIsNotTheProgramsFolder () {
			string current = Directory.GetCurrentDirectory ();
			try {
				Directory.CreateDirectory (Path.Combine (extra, "Languages"));
				Directory.SetCurrentDirectory (extra);
				// An empty "Languages" folder in the working directory must not stop German from
				// being found in the extra folder.
				Assert.Equal (GERMAN, Create ("de-DE").GetLanguage ("de-DE", "DE", true).LanguageName);
			} finally {
				Directory.SetCurrentDirectory (current);
			}
		}

		[Fact]
		public void LanguagesAreFoundByCultureAndSubculture () {
			FlexTrans ft = Create ("fr-FR");
			// There is no French file, so the current language is the nameless standard entry.
			Assert.Null (ft.CurrentLanguageInfo.LanguageName);

			Assert.Equal (GERMAN, ft.GetLanguage ("de-DE", "DE", true).LanguageName);
			// With true, the subculture must match too: "AT" finds nothing and gives the nameless
			// entry. With false, German is matched by culture alone. An unknown culture still
			// returns an object, not null.
			Assert.Null (ft.GetLanguage ("de-DE", "AT", true).LanguageName);
			Assert.Equal (GERMAN, ft.GetLanguage ("de-DE", "AT", false).LanguageName);
			Assert.Null (ft.GetLanguage ("xx-YY", "YY", false).LanguageName);

			// The guess reads the thread culture at call time, not the culture the loader was
			// built under.
			Thread.CurrentThread.CurrentCulture = new CultureInfo ("en-GB");
			Assert.Equal (ENGLISH, ft.GetBestLanguageAutoGuess ().LanguageName);
		}

		[Fact]
		public void TheChosenLanguageIsKeptInTheSettings () {
			const string app = "ProgramTests.Language";
			FlexTrans ft = Create ("de-DE");
			try {
				// Each step uses a new keeper, so the chosen language must come from the stored
				// settings. An empty store gives the nameless entry.
				Assert.Null (ft.GetLanguage (new SettingsKeeper (ManagerType.MANAGER_TYPE_XML, app)).LanguageName);

				ft.SaveLanguage (new SettingsKeeper (ManagerType.MANAGER_TYPE_XML, app), ft.GetLanguage ("en-GB", "GB", true));
				Assert.Equal (ENGLISH, ft.GetLanguage (new SettingsKeeper (ManagerType.MANAGER_TYPE_XML, app)).LanguageName);

				// This overload takes the culture and subculture instead of a language object.
				ft.SaveLanguage (new SettingsKeeper (ManagerType.MANAGER_TYPE_XML, app), "de-DE", "DE");
				Assert.Equal (GERMAN, ft.GetLanguage (new SettingsKeeper (ManagerType.MANAGER_TYPE_XML, app)).LanguageName);
			} finally {
				ZenviRio.Tests.ZenviRioTests.RemoveStore (ManagerType.MANAGER_TYPE_XML, app);
			}
		}

		[Fact]
		public void LanguageFilesKeepWhatIsWritten () {
			var li = new LanguageInfo {
				LanguageId = "it", LanguageName = "Italian [it]", LanguageCultureName = "it", LanguageSubcultureName = "IT",
				Version = 3, DateOfTranslation = new DateTime (2026, 1, 2, 3, 4, 5), Program = "AbCore",
				TranslatedForProgramVersion = "1.2", Translators = new [] { "Anna", "Bruno" }
			};
			li.Entries["Test.Save"] = "Salva";
			string file = Path.Combine (extra, "it.xml");

			Assert.True (FlexTrans.WriteToFile (li, file));
			LanguageInfo read = FlexTrans.LoadFromFile (file);

			Assert.Equal (new object [] { "it", "Italian [it]", "it", "IT", 3, li.DateOfTranslation, "AbCore", "1.2" },
				new object [] { read.LanguageId, read.LanguageName, read.LanguageCultureName, read.LanguageSubcultureName,
					read.Version, read.DateOfTranslation, read.Program, read.TranslatedForProgramVersion });
			Assert.Equal (li.Translators, read.Translators);
			Assert.Equal (li.Entries, read.Entries);
			// FilePath holds the full folder path, and FileName holds only the file name.
			Assert.Equal (Path.GetFullPath (extra), read.FilePath);
			Assert.Equal ("it.xml", read.FileName);

			// A missing target folder makes WriteToFile return false; the test would fail if it
			// threw.
			Assert.False (FlexTrans.WriteToFile (li, Path.Combine (extra, "missing", "it.xml")));
		}

		[Fact]
		public void LanguageNameOffersAlbeLixLanguages () {
			// The converter is looked up through TypeDescriptor, as a property grid would do it,
			// so it must come from the property's metadata.
			TypeConverter converter = TypeDescriptor.GetProperties (typeof (LanguageInfo))["LanguageName"].Converter;

			Assert.IsType<LanguageSelectionConverter> (converter);
			Assert.True (converter.GetStandardValuesExclusive ());
			Assert.Equal (new LanguageSelection ().PossibleLanguages, converter.GetStandardValues ().Cast<string> ());
		}
	}
}

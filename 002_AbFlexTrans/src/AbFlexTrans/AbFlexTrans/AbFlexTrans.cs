/*
 * Builds the list of available translations when constructed and picks one from the current thread
 * culture. Language files are read as XML from a Languages folder beside the assembly, then from
 * an optional extra directory, then from each sibling program folder's Data/Languages. A file
 * whose culture pair is already loaded is merged with the loaded one by version, and the higher
 * version keeps the other as its backup. Lookups by culture pair go through GetLanguage, which
 * falls back to a new empty LanguageInfo. The chosen culture pair can be saved to settings and
 * read back.
 */
using System;
using System.IO;
using System.Collections.Generic;

using log4net;

using AbFlexTrans.Consts;
using ZenviRio;

namespace AbFlexTrans {
	public class AbFlexTrans {

		#region "member variables"

		/// <summary>
		/// Folder name whose language files may overwrite entries of an existing higher-version
		/// language, whatever Program they name.
		/// </summary>
		private const string ABCORE = "AbCore";

		private static readonly ILog log = LogManager.GetLogger (
			System.Reflection.MethodBase.GetCurrentMethod ().DeclaringType);

		/// <summary>
		/// Null until init finishes, so GetLanguage skips its current-language shortcut during the
		/// scan.
		/// </summary>
		private LanguageInfo currentLanguageInfo = null;
		/// <summary>
		/// Starts with two empty LanguageInfo objects and grows with each file that loads.
		/// </summary>
		private List<LanguageInfo> allLanguages = null;

		#endregion

		#region "constructors"

		/// <summary>
		/// Runs init and logs the chosen language; exceptions thrown while scanning the folders
		/// reach the caller.
		/// </summary>
		public AbFlexTrans (string additionalDirectory) {
			if (init (additionalDirectory)) {
				log.Info (string.Format ("Language within translation helper is set to:" +
					"{3}   Language: {0} ({1}/{2})",
					currentLanguageInfo.LanguageName,
					currentLanguageInfo.LanguageCultureName,
					currentLanguageInfo.LanguageSubcultureName,
					Environment.NewLine));
			} else {
				log.Error ("FlexTrans could not be initialized, " +
					"no language information available!!!");
				Environment.Exit (0);
			}
		}

		#endregion

		#region "properties"

		public LanguageInfo CurrentLanguageInfo {
			get => currentLanguageInfo;
			// value must not be null, because its names are read for the log message before it is
			// stored.
			set {
				log.Info (String.Format ("Changing language to {0} ({1}/{2})",
					value.LanguageName, value.LanguageCultureName,
					value.LanguageSubcultureName));
				currentLanguageInfo = value;
			}
		}

		public List<LanguageInfo> AllLanguages => allLanguages;

		#endregion

		/// <summary>
		/// Returns true or throws; each file goes through ExtractFileInfo, so an unreadable file is
		/// logged and skipped rather than stopping the scan.
		/// </summary>
		private bool init (string additionalDirectory) {
			allLanguages = new List<LanguageInfo> {
				new LanguageInfo (),
				GetStandardLanguage ()
			};

			// defaultLI has no entries, so the first AddItemsToLanguageInfo call on each file
			// copies nothing and only sets its backup to this instance.
			var defaultLI = GetStandardLanguage ();
			var executablePath = System.Reflection.Assembly.GetExecutingAssembly ().GetName ().CodeBase;

			// CodeBase is a file URI; Uri.LocalPath turns it into a local path that the directory
			// APIs accept.
			if (executablePath.StartsWith (@"file:///")) {
				executablePath = new Uri (executablePath).LocalPath;
			}

			var executableDirInfo = new DirectoryInfo (
				Path.GetDirectoryName (Path.GetFullPath (executablePath)));

			if (HasLocalLanguage ()) {
				var localLanguageDir = new DirectoryInfo (
					Path.Combine (executableDirInfo.FullName, "Languages"));

				// Files here are appended without checking for a language already in the list.
				foreach (var fi in localLanguageDir.GetFiles ()) {
					var linf = ExtractFileInfo (fi);
					if (linf != null) {
						AddItemsToLanguageInfo (linf, defaultLI, false);
						allLanguages.Add (linf);
					}
				}
			}

			if (Directory.Exists (additionalDirectory)) {
				var localLanguageDir = new DirectoryInfo (additionalDirectory);

				foreach (var fi in localLanguageDir.GetFiles ()) {
					var linf = ExtractFileInfo (fi);
					if (linf != null) {
						AddItemsToLanguageInfo (linf, defaultLI, false);

						// exactMatchOnly is true, so a different subculture does not count; a miss
						// returns a new empty LanguageInfo whose culture name is null, and the
						// next comparison then treats the file as new.
						var li = GetLanguage (linf.LanguageCultureName,
							linf.LanguageSubcultureName, true);

						if (li.LanguageCultureName != linf.LanguageCultureName) {
							allLanguages.Add (linf);
						} else {
							// Ties go to the newly read file. Example: existing version 3 and new
							// version 2 keep the existing object, copy the new file's entries over
							// it (overwrite true) and make the new file its backup; with 2 and 3
							// the new file wins and only gains the keys it lacks.
							var highestVersionLI = li.Version > linf.Version ? li : linf;
							AddItemsToLanguageInfo (highestVersionLI, highestVersionLI == li ? linf : li, highestVersionLI == li);
							// Replaces the found object with the winner, which moves to the end of
							// the list.
							allLanguages.Remove (li);
							allLanguages.Add (highestVersionLI);
						}
					}
				}
			}

			if (allLanguages.Count < 2) {
				throw new ApplicationException ("FlexTrans could not be initialized, " +
					"no language information available!!!");
			}

			// Parent of the assembly folder; each of its subfolders is treated as a program folder
			// that may hold Data/Languages.
			var installationDirectory = new DirectoryInfo (
				Path.GetDirectoryName (executableDirInfo.FullName));

			if (Directory.Exists (installationDirectory.FullName)) {
				foreach (var folder in installationDirectory.GetDirectories ()) {
					var folderName = folder.Name;

					if (Directory.Exists (
						Path.Combine (folder.FullName, "Data", "Languages"))) {

						var localLanguageDir = new DirectoryInfo (
							Path.Combine (folder.FullName, "Data", "Languages"));

						foreach (var fi in localLanguageDir.GetFiles ()) {
							var linf = ExtractFileInfo (fi);

							if (linf != null) {
								AddItemsToLanguageInfo (linf, defaultLI, false);
								bool okayToOverwrite = false;

								// Files in a folder that matches their own Program, or in the
								// AbCore folder, may overwrite a higher-version existing
								// language's entries; other files only fill its gaps.
								if (linf.Program == folderName
									|| folderName == ABCORE) {

									okayToOverwrite = true;
								}

								var li = GetLanguage (linf.LanguageCultureName,
									linf.LanguageSubcultureName, true);

								if (li.LanguageCultureName != linf.LanguageCultureName) {
									allLanguages.Add (linf);
								} else {
									var highestVersionLI = li.Version > linf.Version ?
										li : linf;

									AddItemsToLanguageInfo (highestVersionLI, highestVersionLI == li ? linf : li,
										okayToOverwrite && highestVersionLI == li);
									allLanguages.Remove (li);
									allLanguages.Add (highestVersionLI);
								}
							}
						}
					}
				}
			} else {
				log.Error ("Installation directory could not be found, " +
					"translations from other programs will not be available!");
			}

			// Runs last, so every source is loaded before the choice by culture is made.
			currentLanguageInfo = GetBestLanguageAutoGuess ();

			return true;
		}

		#region "static functions"

		/// <summary>
		/// Copies li's entries into linf (all of them when overwrite is true, otherwise only keys
		/// linf lacks) and makes li linf's backup; li itself is not changed.
		/// </summary>
		private static void AddItemsToLanguageInfo (LanguageInfo linf,
			LanguageInfo li, bool overwrite) {

			// Iterates a copy of the source pairs, so writes into the target cannot disturb the
			// enumeration.
			foreach (var entry in new List<KeyValuePair<string, string>> (li.Entries)) {
				if (overwrite || linf.Entries.ContainsKey (entry.Key) == false) {
					linf.Entries[entry.Key] = entry.Value;
				}
			}

			linf.BackupLanguage = li;
		}

		/// <summary>
		/// Returns null when the file is missing or fails to load; the error is logged instead of
		/// thrown.
		/// </summary>
		private static LanguageInfo ExtractFileInfo (FileInfo info) {
			log.Info ("Reading language information from: " + info.FullName);
			LanguageInfo linf = null;

			try {
				if (File.Exists (info.FullName)) {
					linf = LoadFromFile (info.FullName);
				} else {
					log.Info ("No language information found at: " + info.FullName);
				}
			} catch (Exception e) {
				log.Error ("Error while reading language information: " + info.FullName, e);
			}

			return linf;
		}

		/// <summary>
		/// Each call gives a new empty object, so it never equals a list member by reference.
		/// </summary>
		public LanguageInfo GetStandardLanguage () => new LanguageInfo ();

		/// <summary>
		/// Checks for the same Languages folder next to the assembly that init scans.
		/// </summary>
		public bool HasLocalLanguage () => Directory.Exists (Path.Combine (Path.GetDirectoryName (
			new Uri (System.Reflection.Assembly.GetExecutingAssembly ().GetName ().CodeBase).LocalPath), "Languages"));

		// AutoGuessing by local CultureInfo.CurrentCulture.Name
		public LanguageInfo GetBestLanguageAutoGuess () {
			var localCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
			var cultureName = localCulture.Name;
			var subcultureName = localCulture.TextInfo.CultureName;
			var li = GetStandardLanguage ();

			// Under the invariant culture the name is empty and the empty standard language is
			// returned; otherwise a culture-only match is accepted when no exact pair is loaded.
			if (string.IsNullOrEmpty (cultureName) == false
				&& string.IsNullOrEmpty (subcultureName) == false) {

				li = GetLanguage (cultureName, subcultureName, false);
			}

			return li;
		}

		/// <summary>
		/// Passes the two stored setting values to the lookup that allows a culture-only match and
		/// then falls back to the empty standard language.
		/// </summary>
		public LanguageInfo GetLanguage (SettingsKeeper sk) {
			string culture = sk.GetSiblingSetting (Constants.SETTINGS_ABFLEXTRANS_CULTUREKEY);
			string subculture = sk.GetSiblingSetting (Constants.SETTINGS_ABFLEXTRANS_SUBCULTUREKEY);

			return GetLanguage (culture, subculture, false);
		}

		/// <summary>
		/// Stores the language's culture pair under the keys that GetLanguage(SettingsKeeper)
		/// reads.
		/// </summary>
		public void SaveLanguage (SettingsKeeper sk, LanguageInfo language) {
			sk.SiblingSettings[Constants.SETTINGS_ABFLEXTRANS_CULTUREKEY].Value = language.LanguageCultureName;
			sk.SiblingSettings[Constants.SETTINGS_ABFLEXTRANS_SUBCULTUREKEY].Value = language.LanguageSubcultureName;
		}

		public void SaveLanguage (SettingsKeeper sk, string culture, string subCulture) {
			sk.SiblingSettings[Constants.SETTINGS_ABFLEXTRANS_CULTUREKEY].Value = culture;
			sk.SiblingSettings[Constants.SETTINGS_ABFLEXTRANS_SUBCULTUREKEY].Value = subCulture;
		}

		/// <summary>
		/// Checks the current language first, then the first exact culture/subculture pair in list
		/// order, then (unless exactMatchOnly) the first entry with the same culture, and otherwise
		/// returns a new empty language. Example: asking for (A, X) with only (A, Y) loaded returns
		/// that entry when exactMatchOnly is false.
		/// </summary>
		public LanguageInfo GetLanguage (string culture, string subculture, bool exactMatchOnly) {
			if (CurrentLanguageInfo != null && CurrentLanguageInfo.LanguageSubcultureName == subculture &&
				CurrentLanguageInfo.LanguageCultureName == culture) {
				return CurrentLanguageInfo;
			}
			foreach (var item in allLanguages) {
				if (item.LanguageSubcultureName == subculture && item.LanguageCultureName == culture) {
					return item;
				}
			}

			if (!exactMatchOnly) {
				foreach (var item in allLanguages) {
					if (item.LanguageCultureName == culture) {
						return item;
					}
				}
			}

			return GetStandardLanguage ();
		}

		#endregion

		#region "I/O work"

		/// <summary>
		/// Reads one file through LanguageInfo.ReadXml with DTDs prohibited and no resolver, then
		/// records its directory and name so WriteToFile(li) can write it back; exceptions reach
		/// the caller.
		/// </summary>
		public static LanguageInfo LoadFromFile (string filename) {
			StreamReader streamReader = new StreamReader (filename);
			string path = Path.GetDirectoryName (Path.GetFullPath (filename));
			string fileName = Path.GetFileName (filename);
			var readerSettings = new System.Xml.XmlReaderSettings {
				DtdProcessing = System.Xml.DtdProcessing.Prohibit,
				XmlResolver = null
			};
			LanguageInfo languageInfo = (LanguageInfo)new System.Xml.Serialization.XmlSerializer (typeof (LanguageInfo)).Deserialize (
				System.Xml.XmlReader.Create (streamReader, readerSettings));
			languageInfo.FilePath = path;
			languageInfo.FileName = fileName;
			streamReader.Close ();
			return languageInfo;
		}

		public static bool WriteToFile (LanguageInfo li) {
			// A missing path part becomes empty; if both are missing the path is empty,
			// StreamWriter throws, and the result is false.
			return WriteToFile (li, Path.Combine (li.FilePath ?? string.Empty, li.FileName ?? string.Empty));
		}

		/// <summary>
		/// Replaces any existing file and returns true only after serialization completes; any
		/// exception is logged and gives false.
		/// </summary>
		public static bool WriteToFile (LanguageInfo li, string filename) {
			bool result = false;
			try {
				using (StreamWriter streamWriter = new StreamWriter (filename)) {
					new System.Xml.Serialization.XmlSerializer (typeof (LanguageInfo)).Serialize (streamWriter, li);
					streamWriter.Close ();
					result = true;
				}
			} catch (System.Exception ex) {
				log.Error ("Error while writing language files.", ex);
			}
			return result;
		}

		#endregion

	}
}

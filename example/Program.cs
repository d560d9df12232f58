/*
 * Lists the languages found in a language folder, optionally stores a chosen culture and
 * subculture through a SettingsKeeper and reads it back through the same keeper, then counts the
 * language choices offered by the LanguageName type converter.
 */
using System;
using System.ComponentModel;

using AbFlexTrans;
using ZenviRio;
using ZenviRio.Managers;

namespace Example {
	// Joins the three parts as the program does: a SettingsKeeper keeps the language that AbFlexTrans picks.
	class Program {
		static int Main (string[] args) {
			if (args.Length != 3 && args.Length != 5) {
				Console.WriteLine ("Usage: Example.exe xml|registry <app name> <language folder> [<culture> <subculture>]");
				return 1;
			}
			// Any first argument other than "registry", including a typo, selects the XML store.
			var type = args[0] == "registry" ? ManagerType.MANAGER_TYPE_REGISTRY : ManagerType.MANAGER_TYPE_XML;
			var settings = new SettingsKeeper (type, args[1]);
			var translation = new AbFlexTrans.AbFlexTrans (args[2]);

			foreach (var li in translation.AllLanguages) {
				Console.WriteLine ("Language: {0} ({1}/{2}), {3} entries", li.LanguageName ?? "(standard)",
					li.LanguageCultureName, li.LanguageSubcultureName, li.Entries.Count);
			}
			Console.WriteLine ("Current: " + (translation.CurrentLanguageInfo.LanguageName ?? "(standard)"));

			// Only the five-argument form saves. Reading back through the same keeper shows what
			// was stored.
			if (args.Length == 5) {
				translation.SaveLanguage (settings, args[3], args[4]);
				Console.WriteLine ("Saved {0}/{1}, read back: {2}", args[3], args[4],
					translation.GetLanguage (settings).LanguageName ?? "(standard)");
			}

			var converter = TypeDescriptor.GetProperties (typeof (LanguageInfo))["LanguageName"].Converter;
			Console.WriteLine ("Language choices: " + converter.GetStandardValues ().Count);
			return 0;
		}
	}
}

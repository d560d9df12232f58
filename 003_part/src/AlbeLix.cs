/*
 * Collects small helpers for an application: XML file and stream serialization, a language picker
 * built on a fixed table of display strings ending in a bracketed culture tag, Base64 text
 * encoding, internet reachability and browser launching, form-encoded HTTP submission, and a
 * license level enum. LanguageSelection keeps three fields (culture, subculture, display language)
 * in step by parsing the bracketed tag and searching its table in order. The two converters expose
 * that table to property editors as a fixed dropdown. InternetTools.IsOnline hands work to a
 * background thread through two static flags and polls them, so only one check should run at a
 * time.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using AlbeLix.Consts;
namespace AlbeLix.Serialization
{
	/// <summary>
	/// Static XML round-tripping through files; the type passed to Deserialize must match the one
	/// written by Serialize.
	/// </summary>
	public class SerializationHelper
	{
		/// <summary>
		/// Uses the runtime type of o, so a derived instance is written with its own members; the
		/// method either returns true or lets the exception from file or serializer escape.
		/// </summary>
		public static bool Serialize(object o, string file)
		{
			// FileMode.Create overwrites an existing file, so a serializer failure can leave a
			// truncated file behind.
			using (FileStream fileStream = new FileStream(file, FileMode.Create, FileAccess.Write))
			{
				new XmlSerializer(o.GetType()).Serialize(fileStream, o);
			}
			return true;
		}

		public static object Deserialize(Type type, string file)
		{
			using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
			{
				// DTD processing is prohibited and no resolver is set, so input carrying a DOCTYPE
				// throws an XmlException instead of loading external entities.
				XmlReaderSettings settings = new XmlReaderSettings
				{
					DtdProcessing = DtdProcessing.Prohibit,
					XmlResolver = null
				};
				using (XmlReader xmlReader = XmlReader.Create(fileStream, settings))
				{
					return new XmlSerializer(type).Deserialize(xmlReader);
				}
			}
		}
	}
}
namespace AlbeLix.Language
{
	/// <summary>
	/// Holds the chosen language as a culture, a subculture and one entry of possibleLanguages;
	/// setters re-derive the other fields, while the three-argument constructor stores values
	/// without checking them.
	/// </summary>
	public class LanguageSelection
	{
		public const string LANGUAGE_DEFAULT = "English - United States [en-US]";

		public const string CULTURE_DEFAULT = "en";

		public const string SUBCULTURE_DEFAULT = "US";

		private string[] possibleLanguages;

		private string culture;

		private string language;

		private string subculture;

		/// <summary>
		/// Returns the internal array itself, so a caller that writes into it changes every later
		/// lookup on this instance.
		/// </summary>
		public string[] PossibleLanguages
		{
			get
			{
				return this.possibleLanguages;
			}
		}

		public string Culture
		{
			get
			{
				return this.culture;
			}
			// An empty value resets to en/US; otherwise the existing subculture is kept, so
			// setting "fr" while subculture is "US" finds no "fr-US" entry and leaves language
			// null.
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					this.culture = LanguageSelection.CULTURE_DEFAULT;
					this.subculture = LanguageSelection.SUBCULTURE_DEFAULT;
				}
				else
				{
					this.culture = value;
					// An empty subculture makes GetLanguageFor pick the first table entry with
					// this culture.
					if (this.subculture == null)
					{
						this.subculture = "";
					}
				}
				this.language = this.GetLanguageFor(this.culture, this.subculture);
			}
		}

		public string Language
		{
			get
			{
				return this.language;
			}
			// Only exact, case-sensitive matches against the table are accepted; anything else
			// falls back through the Culture setter to "en" with the current subculture kept.
			set
			{
				bool isPossibleLanguage = false;
				if (!string.IsNullOrEmpty(value))
				{
					for (int i = 0; i < this.possibleLanguages.Length; i++)
					{
						if (this.possibleLanguages[i] == value)
						{
							isPossibleLanguage = true;
							break;
						}
					}
				}
				if (isPossibleLanguage)
				{
					this.language = value;
					this.culture = this.ExtractCulture(value);
					this.subculture = this.ExtractSubCulture(value);
				}
				else
				{
					// Going through the property rather than the field recomputes language, e.g.
					// subculture "GB" gives "English - United Kingdom [en-GB]".
					this.Culture = LanguageSelection.CULTURE_DEFAULT;
				}
			}
		}

		public string Subculture
		{
			get
			{
				return this.subculture;
			}
			// Unlike Culture, this keeps culture and only recomputes language, which becomes null
			// when no entry has the pair.
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					this.subculture = LanguageSelection.SUBCULTURE_DEFAULT;
				}
				else
				{
					this.subculture = value;
				}
				this.language = this.GetLanguageFor(this.culture, this.subculture);
			}
		}

		public LanguageSelection()
		{
			// Order matters: lookups return the first match, so for tag zh-TW "Chinese - Taiwan
			// [zh-TW]" wins over the later "Traditional Chinese [zh-TW]".
			this.possibleLanguages = new string[]
			{
				"Afrikaans - [af]",
				"Albanian - [sq]",
				"Arabic - United Arab Emirates [ar-AE]",
				"Arabic - Bahrain [ar-BH]",
				"Arabic - Algeria [ar-DZ]",
				"Arabic - Egypt [ar-EG]",
				"Arabic - Iraq [ar-IQ]",
				"Arabic - Jordan [ar-JO]",
				"Arabic - Kuwait [ar-KW]",
				"Arabic - Lebanon [ar-LB]",
				"Arabic - Libya [ar-LY]",
				"Arabic - Morocco [ar-MA]",
				"Arabic - Oman [ar-OM]",
				"Arabic - Qatar [ar-QA]",
				"Arabic - Saudi Arabia [ar-SA]",
				"Arabic - Syria [ar-SY]",
				"Arabic - Tunisia [ar-TN]",
				"Arabic - Yemen [ar-YE]",
				"Arabic [ar]",
				"Armenian [hy]",
				"Azeri - Cyrillic [az-Cyrl-AZ]",
				"Azeri - Latin [az-Latn-AZ]",
				"Azeri - Cyrillic [az-AZ]",
				"Azeri - Latin [az]",
				"Basque [eu]",
				"Belarusian [be]",
				"Bengali - India [bn-IN]",
				"Bulgarian [bg]",
				"Catalan [ca]",
				"Chinese - Hong Kong SAR [zh-HK]",
				"Chinese - Macau SAR [zh-MO]",
				"Chinese - China [zh-CN]",
				"Chinese - Singapore [zh-SG]",
				"Chinese - Taiwan [zh-TW]",
				"Chinese - Simplified [zh-CHS]",
				"Chinese - Traditional [zh-CHT]",
				"Chinese - Simplified Legacy [zh-Hans]",
				"Chinese - Traditional Legacy [zh-Hant]",
				"Chinese [zh]",
				"Croatian [hr]",
				"Croatian - Bosnia and Herzegovina [hr-BA]",
				"Czech [cs]",
				"Danish [da]",
				"Dutch - Belgium [nl-BE]",
				"Dutch - Netherlands [nl]",
				"Dutch - Netherlands [nl-NL]",
				"English - Australia [en-AU]",
				"English - Belize [en-BZ]",
				"English - Canada [en-CA]",
				"English - Caribbean [en-CB]",
				"English - Ireland [en-IE]",
				"English - Jamaica [en-JM]",
				"English - New Zealand [en-NZ]",
				"English - Philippines [en-PH]",
				"English - South Africa [en-ZA]",
				"English - Trinidad and Tobago [en-TT]",
				"English - United Kingdom [en-GB]",
				"English - United States [en-US]",
				"English - Zimbabwe [en-ZW]",
				"English [en]",
				"Estonian [et]",
				"Farsi [fa]",
				"Faroese [fo]",
				"Finnish [fi]",
				"French - Belgium [fr-BE]",
				"French - Canada [fr-CA]",
				"French - France [fr-FR]",
				"French - Luxembourg [fr-LU]",
				"French - Switzerland [fr-CH]",
				"French [fr]",
				"Gaelic - Ireland [gd-IE]",
				"Gaelic - Scotland [gd]",
				"Gaelic - Ireland [gd-GB]",
				"German - Austria [de-AT]",
				"German - Germany [de-DE]",
				"German - Liechtenstein [de-LI]",
				"German - Luxembourg [de-LU]",
				"German - Switzerland [de-CH]",
				"German [de]",
				"Georgian [ka]",
				"Greek [el]",
				"Hebrew [he]",
				"Hindi [hi]",
				"Hungarian [hu]",
				"Icelandic [is]",
				"Indonesian [id]",
				"Italian - Italy [it-IT]",
				"Italian - Switzerland [it-CH]",
				"Italian [it]",
				"Japanese [ja]",
				"Kazakh [kk]",
				"Konkani [kok]",
				"Korean [ko]",
				"Kyrgyz [ky]",
				"Latvian [lv]",
				"Lithuanian [lt]",
				"Macedonian [mk-MK]",
				"Macedonian [mk]",
				"Malay - Brunei [ms-BN]",
				"Malay - Malaysia [ms-MY]",
				"Malay [ms]",
				"Marathi [mr]",
				"Mongolian [mn]",
				"Norwegian - Bokml [nb-NO]",
				"Norwegian - Nynorsk [nn-NO]",
				"Portuguese - Brazil [pt-BR]",
				"Portuguese - Portugal [pt-PT]",
				"Portuguese [pt]",
				"Punjabi [pa]",
				"Quechua - Bolivia [quz-BO]",
				"Quechua - Ecuador [quz-EC]",
				"Quechua - Peru [quz-PE]",
				"Quechua [quz]",
				"Romanian - Moldova [ro-MO]",
				"Romanian - Romania [ro]",
				"Romanian - Romania [ro-RO]",
				"Russian - Moldova [ru-MO]",
				"Russian - Russia [ru]",
				"Russian - Russia [ru-RU]",
				"Sanskrit [sa]",
				"Serbian - Cyrillic [sr-Cyrl-RS]",
				"Serbian - Latin [sr-Latn-RS]",
				"Serbian - Cyrillic [sr-RS]",
				"Serbian - Latin [sr-CS]",
				"Slovak [sk]",
				"Slovenian [sl]",
				"Spanish - Argentina [es-AR]",
				"Spanish - Bolivia [es-BO]",
				"Spanish - Chile [es-CL]",
				"Spanish - Colombia [es-CO]",
				"Spanish - Costa Rica [es-CR]",
				"Spanish - Dominican Republic [es-DO]",
				"Spanish - Ecuador [es-EC]",
				"Spanish - El Salvador [es-SV]",
				"Spanish Modern Sort - Spain [es-ES]",
				"Spanish Traditional (BO) Sort - Spain [es-ES_tradnl]",
				"Spanish - Guatemala [es-GT]",
				"Spanish - Honduras [es-HN]",
				"Spanish - Mexico [es-MX]",
				"Spanish - Nicaragua [es-NI]",
				"Spanish - Panama [es-PA]",
				"Spanish - Paraguay [es-PY]",
				"Spanish - Peru [es-PE]",
				"Spanish Legacy (will not use) [es-ES-NS]",
				"Spanish - Puerto Rico [es-PR]",
				"Spanish - Spain [es]",
				"Spanish - Uruguay [es-UY]",
				"Spanish - Venezuela [es-VE]",
				"Swahili [sw]",
				"Swedish - Finland [sv-FI]",
				"Swedish - Sweden [sv]",
				"Swedish - Sweden [sv-SE]",
				"Syriac [syr]",
				"Tamil [ta]",
				"Tatar [tt]",
				"Telugu [te]",
				"Thai [th]",
				"Traditional Chinese [zh-TW]",
				"Turkish [tr]",
				"Ukrainian [uk]",
				"Urdu [ur]",
				"Uzbek - Cyrillic [uz-Cyrl-UZ]",
				"Uzbek - Latin [uz-Latn-UZ]",
				"Uzbek - Cyrillic [uz-UZ]",
				"Uzbek - Latin [uz]",
				"Vietnamese [vi]"
			};
			// Goes through the setter so culture and subculture are parsed from the default entry:
			// "en" and "US".
			this.Language = LanguageSelection.LANGUAGE_DEFAULT;
		}

		public LanguageSelection(string culture, string language, string subculture)
		{
			// Builds a full default instance just to borrow its table.
			this.possibleLanguages = new LanguageSelection().PossibleLanguages;
			this.culture = culture;
			this.language = language;
			this.subculture = subculture;
		}

		/// <summary>
		/// Stores language with null culture and subculture; nothing is parsed until a setter runs.
		/// </summary>
		public LanguageSelection(string language) : this(null, language, null)
		{
		}

		public LanguageSelection(string culture, string subculture) : this(culture, null, subculture)
		{
		}

		public void SetLanguageFromCurrentUserSetting()
		{
			// An empty culture name, as the invariant culture has, counts as unset and triggers
			// the fallback to the thread's formatting culture.
			CultureInfo cultureInfo = Thread.CurrentThread.CurrentUICulture;
			if (cultureInfo == null || string.IsNullOrEmpty(cultureInfo.Name))
			{
				cultureInfo = Thread.CurrentThread.CurrentCulture;
			}
			if (cultureInfo != null && !string.IsNullOrEmpty(cultureInfo.Name))
			{
				// The name is wrapped in brackets so the Extract helpers can parse it like a table
				// entry, e.g. "de-DE" gives "de" and "DE" and so "German - Germany [de-DE]".
				this.language = this.GetLanguageFor(this.ExtractCulture("[" + cultureInfo.Name + "]"), this.ExtractSubCulture("[" + cultureInfo.Name + "]"));
				if (!string.IsNullOrEmpty(this.language))
				{
					// Culture and subculture are re-read from the matched entry, so a bare "de"
					// becomes the first "de" entry, "German - Austria [de-AT]", with subculture
					// "AT".
					this.culture = this.ExtractCulture(this.language);
					this.subculture = this.ExtractSubCulture(this.language);
					return;
				}
			}
			this.culture = LanguageSelection.CULTURE_DEFAULT;
			this.subculture = LanguageSelection.SUBCULTURE_DEFAULT;
			this.language = LanguageSelection.LANGUAGE_DEFAULT;
		}

		/// <summary>
		/// Returns the part of the bracketed tag before the first dash as written, or the whole tag
		/// lowercased when there is no dash; "[az-Cyrl-AZ]" gives "az" and "[Konkani [kok]" style
		/// input reads between the first '[' and first ']'.
		/// </summary>
		private string ExtractCulture(string language)
		{
			if (!string.IsNullOrEmpty(language))
			{
				int open = language.IndexOf("[");
				int close = language.IndexOf("]");
				if (close >= 0 && open >= 0 && open < language.Length && close < language.Length)
				{
					string tag = language.Substring(open + 1, close - open - 1);
					int dash = tag.IndexOf("-");
					if (dash >= 0)
					{
						return tag.Substring(0, dash);
					}
					return tag.ToLower();
				}
			}
			return null;
		}

		/// <summary>
		/// Returns everything after the first dash, so "[az-Cyrl-AZ]" gives "Cyrl-AZ" and
		/// "[zh-Hans]" gives "Hans"; a tag without a dash gives null.
		/// </summary>
		private string ExtractSubCulture(string language)
		{
			if (!string.IsNullOrEmpty(language))
			{
				int open = language.IndexOf("[");
				int close = language.IndexOf("]");
				if (close >= 0 && open >= 0 && open < language.Length && close < language.Length)
				{
					string tag = language.Substring(open + 1, close - open - 1);
					int dash = tag.IndexOf("-");
					if (dash >= 0 && tag.Length > dash)
					{
						return tag.Substring(dash + 1);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Linear search of the table comparing parsed tags case-sensitively; returns null for an
		/// empty culture or when nothing matches.
		/// </summary>
		private string GetLanguageFor(string culture, string subculture)
		{
			if (string.IsNullOrEmpty(culture))
			{
				return null;
			}
			// With no subculture only the culture is compared, so "fr" returns "French - Belgium
			// [fr-BE]", the first French entry.
			if (string.IsNullOrEmpty(subculture))
			{
				for (int i = 0; i < this.possibleLanguages.Length; i++)
				{
					string possibleLanguage = this.possibleLanguages[i];
					string possibleCulture = this.ExtractCulture(possibleLanguage);
					if (culture == possibleCulture)
					{
						return possibleLanguage;
					}
				}
				return null;
			}
			for (int j = 0; j < this.possibleLanguages.Length; j++)
			{
				string possibleLanguage = this.possibleLanguages[j];
				string possibleCulture = this.ExtractCulture(possibleLanguage);
				string possibleSubculture = this.ExtractSubCulture(possibleLanguage);
				if (culture == possibleCulture && subculture == possibleSubculture)
				{
					return possibleLanguage;
				}
			}
			return null;
		}

		public override string ToString()
		{
			return this.language;
		}
	}
}
namespace AlbeLix.Language
{
	/// <summary>
	/// Accepts any source and target type and returns the value unchanged, so the edited value
	/// stays a display string.
	/// </summary>
	public class LanguageSelectionConverter2 : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return true;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return value;
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return true;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			return value;
		}

		/// <summary>
		/// A new LanguageSelection is created on each call to obtain the table.
		/// </summary>
		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			string[] standardValues = new LanguageSelection().PossibleLanguages;
			return new TypeConverter.StandardValuesCollection(standardValues);
		}

		/// <summary>
		/// True restricts the property editor to the listed strings instead of allowing free text.
		/// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
namespace AlbeLix.Encryption
{
	public class BasicEncryption
	{
		/// <summary>
		/// Encodes the UTF-8 bytes as Base64; a null argument throws from GetBytes.
		/// </summary>
		public static string EncryptStringBase64(string s)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(s);
			return Convert.ToBase64String(bytes);
		}

		/// <summary>
		/// Reverses EncryptStringBase64; text that is not valid Base64 throws FormatException.
		/// </summary>
		public static string DecryptStringBase64(string s)
		{
			byte[] bytes = Convert.FromBase64String(s);
			return Encoding.UTF8.GetString(bytes);
		}
	}
}
namespace AlbeLix.Consts
{
	internal class GenericConsts
	{
		/// <summary>
		/// The two addresses ThreadBasedOnlineCheck probes.
		/// </summary>
		public const string ONLINE_CHECK1 = "http://www.obrotia.example";

		public const string ONLINE_CHECK2 = "http://net.obrotia.example";
	}
}
namespace AlbeLix.Language
{
	/// <summary>
	/// Same dropdown as LanguageSelectionConverter2 but leaves conversion to StringConverter.
	/// </summary>
	public class LanguageSelectionConverter : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			string[] standardValues = new LanguageSelection().PossibleLanguages;
			return new TypeConverter.StandardValuesCollection(standardValues);
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
	}
}
namespace AlbeLix.Internet
{
	public class InternetTools
	{
		/// <summary>
		/// Any failure, including a timeout or a non-success status that GetResponse raises as
		/// WebException, returns false.
		/// </summary>
		public static bool IsReachable(string webaddress)
		{
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(webaddress);
				// 2500 ms per probe; two sequential probes fit inside the 5000 ms wait in
				// IsOnline.
				httpWebRequest.Timeout = 2500;
				using (httpWebRequest.GetResponse())
				{
					return true;
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the whole response body, or null when any step throws.
		/// </summary>
		public static string DownloadURL(string webaddress)
		{
			string result = null;
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(webaddress);
				httpWebRequest.UserAgent = "Obrotia";
				using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
				{
					using (StreamReader streamReader = new StreamReader(httpWebResponse.GetResponseStream()))
					{
						result = streamReader.ReadToEnd();
					}
				}
			}
			catch
			{
			}
			return result;
		}

		/// <summary>
		/// Resets the shared flags, starts the probe thread and polls every 50 ms for up to 5000
		/// ms; if the probe has not finished by then, whatever online holds at that moment is
		/// returned.
		/// </summary>
		public static bool IsOnline()
		{
			InternetTools.finished = false;
			InternetTools.online = false;
			try
			{
				new Thread(new ThreadStart(InternetTools.ThreadBasedOnlineCheck))
				{
					// A background thread does not keep the process alive if the probe is still
					// running when the application exits.
					IsBackground = true
				}.Start();
			}
			catch
			{
			}
			try
			{
				DateTime start = DateTime.Now;
				while (!InternetTools.finished)
				{
					if ((DateTime.Now - start).TotalMilliseconds >= 5000.0)
					{
						break;
					}
					Thread.Sleep(50);
				}
			}
			catch
			{
			}
			return InternetTools.online;
		}

		/// <summary>
		/// Probes both addresses one after the other even if the first answers, then sets finished
		/// last so the poller sees online already decided.
		/// </summary>
		private static void ThreadBasedOnlineCheck()
		{
			bool firstReachable = InternetTools.IsReachable(GenericConsts.ONLINE_CHECK1);
			bool secondReachable = InternetTools.IsReachable(GenericConsts.ONLINE_CHECK2);
			if (firstReachable || secondReachable)
			{
				InternetTools.online = true;
			}
			InternetTools.finished = true;
		}

		public static bool IsEmailValid(string email)
		{
			string pattern = "^([a-zA-Z0-9_\\-\\.+]+)@([a-zA-Z0-9\\-\\.]+)\\.([a-zA-Z]{2,6})$";
			return new Regex(pattern).Match(email).Success;
		}

		/// <summary>
		/// Reads the default value of the http open command under HKEY_CLASSES_ROOT; a missing key,
		/// empty value or registry error falls back to "IExplore.exe".
		/// </summary>
		private static string GetDefaultBrowserPath()
		{
			string command = null;
			try
			{
				using (RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey("http\\shell\\open\\command", false))
				{
					if (registryKey != null)
					{
						command = registryKey.GetValue(null) as string;
					}
				}
			}
			catch
			{
			}
			if (string.IsNullOrEmpty(command))
			{
				return "IExplore.exe";
			}
			return InternetTools.StringToPath(command);
		}

		/// <summary>
		/// Strips arguments from a command line: a quoted start returns the text inside the first
		/// pair of quotes, e.g. "\"C:\\B\\b.exe\" -- \"%1\"" gives C:\B\b.exe; unquoted text is cut
		/// just after the first ".exe", matched case-insensitively.
		/// </summary>
		private static string StringToPath(string str)
		{
			if (string.IsNullOrEmpty(str))
			{
				return str;
			}
			string trimmed = str.Trim();
			if (trimmed.StartsWith("\""))
			{
				int closingQuote = trimmed.IndexOf("\"", 1);
				// closingQuote > 1 means the quotes enclose at least one character; otherwise the
				// quotes are trimmed off.
				if (closingQuote > 1)
				{
					return trimmed.Substring(1, closingQuote - 1);
				}
				return trimmed.Trim(new char[] { '"' });
			}
			int exeIndex = trimmed.ToLower().IndexOf(".exe");
			if (exeIndex >= 0)
			{
				return trimmed.Substring(0, exeIndex + 4);
			}
			return trimmed;
		}

		public static void OpenURL(string website)
		{
			try
			{
				// The suffix test is case-sensitive, so ".PDF" goes to the browser branch instead
				// of the shell.
				if (website.EndsWith(".pdf"))
				{
					Process.Start(website);
				}
				else
				{
					// The address is passed as one quoted argument with inner quotes
					// percent-encoded as %22 so it cannot split into several arguments.
					ProcessStartInfo startInfo = new ProcessStartInfo
					{
						FileName = InternetTools.GetDefaultBrowserPath(),
						Arguments = "\"" + website.Replace("\"", "%22") + "\""
					};
					Process.Start(startInfo);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Shared by every caller of IsOnline; concurrent calls reset and read the same flags.
		/// </summary>
		private static bool online;

		private static bool finished;
	}
}
namespace AlbeLix.Internet
{
	/// <summary>
	/// Sends a set of name/value pairs to a URL as a form-encoded POST body or as a GET query
	/// string and returns the response text.
	/// </summary>
	public class PostSubmitter
	{
		public string Url
		{
			get
			{
				return this.m_url;
			}
			set
			{
				this.m_url = value;
			}
		}

		public NameValueCollection PostItems
		{
			get
			{
				return this.m_values;
			}
			set
			{
				this.m_values = value;
			}
		}

		public PostSubmitter.PostTypeEnum Type
		{
			get
			{
				return this.m_type;
			}
			set
			{
				this.m_type = value;
			}
		}

		/// <summary>
		/// POST is the default method.
		/// </summary>
		public PostSubmitter()
		{
			this.m_type = PostSubmitter.PostTypeEnum.Post;
		}

		public PostSubmitter(string url) : this()
		{
			this.m_url = url;
		}

		public PostSubmitter(string url, NameValueCollection values) : this(url)
		{
			this.m_values = values;
		}

		public string Post()
		{
			return this.Post(this.m_url);
		}

		/// <summary>
		/// Builds the body from PostItems in key order; values are escaped but keys are appended as
		/// they are, e.g. {a:"x y", b:null} gives "a=x%20y&amp;b=".
		/// </summary>
		public string Post(string url)
		{
			StringBuilder stringBuilder = null;
			if (this.m_values != null)
			{
				foreach (string key in this.m_values.AllKeys)
				{
					this.EncodeAndAddItem(ref stringBuilder, key, this.m_values[key] ?? "");
				}
			}
			return this.PostData(url, (stringBuilder != null) ? stringBuilder.ToString() : "");
		}

		/// <summary>
		/// Replaces the stored values, so later calls to Post() send these too.
		/// </summary>
		public string Post(string url, NameValueCollection values)
		{
			this.m_values = values;
			return this.Post(url);
		}

		/// <summary>
		/// Exceptions from request creation, network or HTTP status are not caught and reach the
		/// caller.
		/// </summary>
		private string PostData(string url, string postData)
		{
			if (this.m_type == PostSubmitter.PostTypeEnum.Post)
			{
				WebRequest webRequest = WebRequest.Create(new Uri(url));
				// A null proxy makes the request connect directly.
				webRequest.Proxy = null;
				webRequest.ContentType = "application/x-www-form-urlencoded";
				webRequest.Method = "POST";
				byte[] bytes = Encoding.UTF8.GetBytes(postData);
				// The length is the UTF-8 byte count, which differs from the string length once
				// escaping is absent, e.g. an empty body sends length 0.
				webRequest.ContentLength = bytes.Length;
				// The request stream must be closed before GetResponse, which sends the request.
				Stream requestStream = webRequest.GetRequestStream();
				requestStream.Write(bytes, 0, bytes.Length);
				requestStream.Close();
				using (StreamReader streamReader = new StreamReader(webRequest.GetResponse().GetResponseStream()))
				{
					return streamReader.ReadToEnd();
				}
			}
			if (this.m_type == PostSubmitter.PostTypeEnum.Get)
			{
				// The query is appended even when empty, producing a URL ending in "?".
				WebRequest webRequest = WebRequest.Create(url + "?" + postData);
				webRequest.Proxy = null;
				using (StreamReader streamReader = new StreamReader(webRequest.GetResponse().GetResponseStream()))
				{
					return streamReader.ReadToEnd();
				}
			}
			// Reached only when m_type holds a value cast outside the two enum members.
			return "Invalid Request Type";
		}

		/// <summary>
		/// Takes the builder by ref so the first item can create it and the caller sees the new
		/// instance; later items are preceded by '&amp;'.
		/// </summary>
		private void EncodeAndAddItem(ref StringBuilder baseRequest, string key, string dataItem)
		{
			if (baseRequest == null)
			{
				baseRequest = new StringBuilder();
			}
			if (baseRequest.Length != 0)
			{
				baseRequest.Append("&");
			}
			baseRequest.Append(key);
			baseRequest.Append("=");
			baseRequest.Append(Uri.EscapeDataString(dataItem));
		}

		private string m_url;

		private NameValueCollection m_values;

		private PostSubmitter.PostTypeEnum m_type;

		public enum PostTypeEnum
		{
			Get,
			Post
		}
	}
}
namespace AlbeLix.Serialization
{
	/// <summary>
	/// Adds a stream overload with the same reader settings as the file version.
	/// </summary>
	public class StreamBasedSerializationHelper : SerializationHelper
	{
		public static object Deserialize(Type type, Stream stream)
		{
			XmlReaderSettings settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null
			};
			// XmlReaderSettings leaves CloseInput false, so the caller's stream is still open
			// after this returns.
			using (XmlReader xmlReader = XmlReader.Create(stream, settings))
			{
				return new XmlSerializer(type).Deserialize(xmlReader);
			}
		}
	}
}
namespace AlbeLix.Enums
{
	/// <summary>
	/// Values rise with each member, so numeric comparisons order FREE below TEST, LITE, FULL,
	/// PLATINUM and INTERNAL.
	/// </summary>
	public enum LicenseTypeEnum
	{
		FREE = 100,
		TEST = 200,
		LITE = 300,
		FULL = 400,
		PLATINUM = 500,
		INTERNAL = 1000
	}
}

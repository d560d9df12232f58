/*
 * Tests the helper library's serialization, language selection and converters, base64 text
 * encoding, e-mail checks and internet helpers. The HTTP tests run against Server, an HttpListener
 * on a free loopback port. It echoes each request's method, query and body, so a test can compare
 * the reply with what the helper sent. The browser test registers a shell script as the http open
 * command, calls OpenURL and reads back the arguments the script wrote. It restores the registry
 * and deletes its folder afterwards.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AlbeLix.Encryption;
using AlbeLix.Internet;
using AlbeLix.Language;
using AlbeLix.Serialization;
using Microsoft.Win32;
using Xunit;

namespace AlbeLix.Tests
{
	public class AlbeLixTests
	{
		/// <summary>
		/// The non-ASCII name checks that text survives the round trip through a file.
		/// </summary>
		public class Sample
		{
			public string Name;
			public int Count;
		}

		// Answers each request on 127.0.0.1 with its method, query and body, until disposed.
		private sealed class Server : IDisposable
		{
			private readonly HttpListener listener = new HttpListener();
			public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";

			public Server()
			{
				listener.Prefixes.Add(Url);
				listener.Start();
				// A background thread does not keep the process alive after the tests end.
				new Thread(Answer) { IsBackground = true }.Start();
			}

			private void Answer()
			{
				try
				{
					while (true)
					{
						// GetContext blocks until a request arrives. After Dispose closes the
						// listener it throws, and the catch below ends the loop.
						HttpListenerContext context = listener.GetContext();
						string body = new StreamReader(context.Request.InputStream).ReadToEnd();
						// For example, a GET to "?page=1" with no body is answered with "GET
						// ?page=1 ", which ends in a space.
						byte[] answer = Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.Url.Query + " " + body);
						context.Response.OutputStream.Write(answer, 0, answer.Length);
						context.Response.Close();
					}
				}
				catch (Exception)
				{
					// the listener was closed
				}
			}

			public void Dispose()
			{
				listener.Close();
			}
		}

		/// <summary>
		/// Binding to port 0 lets the system pick an unused port, which is read and then released
		/// for the caller.
		/// </summary>
		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		[Fact]
		public void ObjectsAreSerializedToFilesAndStreams()
		{
			string file = Path.GetTempFileName();
			try
			{
				Assert.True(SerializationHelper.Serialize(new Sample { Name = "Größe", Count = 3 }, file));
				Sample read = (Sample)SerializationHelper.Deserialize(typeof(Sample), file);
				Assert.Equal("Größe", read.Name);
				Assert.Equal(3, read.Count);

				using (FileStream stream = File.OpenRead(file))
				{
					Assert.Equal("Größe", ((Sample)StreamBasedSerializationHelper.Deserialize(typeof(Sample), stream)).Name);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void LanguageSelectionFollowsTheChosenLanguage()
		{
			LanguageSelection selection = new LanguageSelection();
			// Setting Language splits it into Culture and Subculture. Changing Subculture rebuilds
			// the name, so "DE" becomes "AT" and the name becomes "German - Austria [de-AT]".
			Assert.Equal(LanguageSelection.LANGUAGE_DEFAULT, selection.Language);

			selection.Language = "German - Germany [de-DE]";
			Assert.Equal("de", selection.Culture);
			Assert.Equal("DE", selection.Subculture);
			selection.Subculture = "AT";
			Assert.Equal("German - Austria [de-AT]", selection.Language);

			// The culture given to the constructor does not win over a Language set later.
			selection = new LanguageSelection("fr", "CA");
			selection.Language = "German - Germany [de-DE]";
			Assert.Equal("German - Germany [de-DE]", selection.Language);
		}

		[Fact]
		public void LanguageSelectionFollowsTheUserInterfaceCulture()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				// The selection follows the user interface culture, not CurrentCulture, and the
				// original culture is restored in finally.
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-CA");
				LanguageSelection selection = new LanguageSelection();
				selection.SetLanguageFromCurrentUserSetting();
				Assert.Equal("French - Canada [fr-CA]", selection.Language);
				Assert.Equal("fr", selection.Culture);
				Assert.Equal("CA", selection.Subculture);
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = culture;
			}
		}

		[Theory]
		[InlineData(typeof(LanguageSelectionConverter))]
		[InlineData(typeof(LanguageSelectionConverter2))]
		public void ConvertersOfferTheLanguages(Type type)
		{
			TypeConverter converter = (TypeConverter)Activator.CreateInstance(type);
			Assert.True(converter.GetStandardValuesSupported());
			Assert.True(converter.GetStandardValuesExclusive());
			Assert.Equal(new LanguageSelection().PossibleLanguages, converter.GetStandardValues().Cast<string>());
		}

		[Fact]
		public void Base64RoundTrips()
		{
			// The expected text is fixed, so the encoding of these non-ASCII characters must not
			// change.
			string encoded = BasicEncryption.EncryptStringBase64("Grüße, 世界");
			Assert.Equal("R3LDvMOfZSwg5LiW55WM", encoded);
			Assert.Equal("Grüße, 世界", BasicEncryption.DecryptStringBase64(encoded));
		}

		[Fact]
		public void EmailAddressesAreChecked()
		{
			Assert.True(InternetTools.IsEmailValid("first.last+tag@mail.obrotia.net"));
			Assert.False(InternetTools.IsEmailValid("first last@obrotia"));
		}

		[Fact]
		public void PagesAreReachedAndDownloaded()
		{
			using (Server server = new Server())
			{
				Assert.True(InternetTools.IsReachable(server.Url));
				Assert.Equal("GET ?page=1 ", InternetTools.DownloadURL(server.Url + "?page=1"));
			}
			// The server is already disposed and nothing listens on this fresh port. IsReachable
			// gives false and DownloadURL gives null, without throwing.
			string nowhere = "http://127.0.0.1:" + FreePort() + "/";
			Assert.False(InternetTools.IsReachable(nowhere));
			Assert.Null(InternetTools.DownloadURL(nowhere));
		}

		[Fact]
		public void FormsArePostedAndSentAsQueries()
		{
			// These values need escaping. The space becomes %20, the ampersand %26, and the "ü"
			// its UTF-8 bytes %C3%BC.
			NameValueCollection values = new NameValueCollection { { "name", "a b&c" }, { "city", "Zürich" } };
			using (Server server = new Server())
			{
				PostSubmitter submitter = new PostSubmitter(server.Url, values);
				// A POST sends the form as the body, so the query is empty and the echo has two
				// spaces in a row. For GET, the same form moves into the query and the body is
				// empty.
				Assert.Equal("POST  name=a%20b%26c&city=Z%C3%BCrich", submitter.Post());

				submitter.Type = PostSubmitter.PostTypeEnum.Get;
				Assert.Equal("GET ?name=a%20b%26c&city=Z%C3%BCrich ", submitter.Post());
			}
		}

		[Fact]
		public void OpenURLStartsTheRegisteredBrowser()
		{
			// The fake browser writes each argument it gets, followed by '|', into arguments.txt.
			// It needs sh and chmod.
			string folder = Path.Combine(Path.GetTempPath(), "ProgramTests.Browser." + Guid.NewGuid());
			string browser = Path.Combine(folder, "browser.sh");
			string output = Path.Combine(folder, "arguments.txt");
			const string command = @"http\shell\open\command";
			// The existing key and its default value are saved so that finally can restore them.
			bool hadKey = Registry.ClassesRoot.OpenSubKey("http") != null;
			object oldValue = hadKey ? Registry.ClassesRoot.CreateSubKey(command).GetValue(null) : null;
			try
			{
				Directory.CreateDirectory(folder);
				File.WriteAllText(browser, "#!/bin/sh\nprintf '%s|' \"$@\" > '" + output + "'\n");
				Process.Start("chmod", "+x " + browser).WaitForExit();
				using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(command))
				{
					key.SetValue(null, "\"" + browser + "\" \"%1\"");
				}

				// The quotes in the URL check that they reach the browser escaped as %22, as one
				// argument.
				InternetTools.OpenURL("http://127.0.0.1/page?say=\"hi\"");

				// The browser starts asynchronously, so the test polls up to 100 times at 100 ms.
				// It then waits once more so the script can finish writing.
				for (int i = 0; i < 100 && !File.Exists(output); i++)
				{
					Thread.Sleep(100);
				}
				Thread.Sleep(100);
				Assert.Equal("http://127.0.0.1/page?say=%22hi%22|", File.ReadAllText(output));
			}
			finally
			{
				// A key tree created only by this test is removed whole. Otherwise the old default
				// value is put back, or deleted if there was none.
				if (!hadKey)
				{
					Registry.ClassesRoot.DeleteSubKeyTree("http", false);
				}
				else
				{
					using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(command))
					{
						if (oldValue == null)
						{
							key.DeleteValue("", false);
						}
						else
						{
							key.SetValue(null, oldValue);
						}
					}
				}
				Directory.Delete(folder, true);
			}
		}
	}
}

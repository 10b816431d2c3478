using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Balanca.Tests
{
	/// <summary>
	/// A stand-in phone of the test's own: the app runs on it from the README's start command, as
	/// its user would, and its device folder lasts from one run to the next.
	/// </summary>
	sealed class Phone : IDisposable
	{
		public const string Ana = "<Usuario><cdUsuario>7</cdUsuario><dcrUsuario>Ana Souza</dcrUsuario><dcrLogin>ana</dcrLogin><dcrSenha>81DC9BDB52D04DC20036DBD8313ED055</dcrSenha></Usuario>";
		public const string Configured = "<string name=\"FRIST_LAUNCH\">false</string><string name=\"serverURL\">http://localhost:9/WS_DratevikHub.asmx?wsdl</string>";
		public const string KeptSession = "<string name=\"KEEP_SESSION\">TRUE</string>";

		static readonly string bin = AppDomain.CurrentDomain.BaseDirectory;
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid());

		public string AppFolder => Path.Combine(Folder, "data", "balanca.droid");
		string PreferencesFile => Path.Combine(AppFolder, "shared_prefs", "Constantes.SERVER_URL.xml");

		/// <summary>The phone as the app left it: its preferences, and its users file when given.</summary>
		public Phone(string preferences = null, string users = null)
		{
			if (preferences != null)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(PreferencesFile));
				File.WriteAllText(PreferencesFile, "<map>" + preferences + "</map>");
			}
			if (users != null)
			{
				Directory.CreateDirectory(Path.Combine(AppFolder, "files"));
				File.WriteAllText(Path.Combine(AppFolder, "files", "users.dat"), "<ArrayOfUsuario>" + users + "</ArrayOfUsuario>");
			}
		}

		public string Preference(string name) =>
			XElement.Load(PreferencesFile).Elements().FirstOrDefault(e => (string)e.Attribute("name") == name)?.Value;

		/// <summary>What the phone showed: at start, then after each command.</summary>
		public string[] Run(params string[] commands) => Run(null, commands);

		/// <summary>The same, with something done on the phone's storage once the app shows its first page.</summary>
		public string[] Run(Action started, params string[] commands)
		{
			var start = new ProcessStartInfo("mono", $"\"{bin}/Phone.exe\" \"{bin}/BalancaDroid.dll\" \"{Folder}\"") {
				UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
			};
			using (Process phone = Process.Start(start))
			{
				string shown = "", line;
				while (!string.IsNullOrEmpty(line = phone.StandardOutput.ReadLine()))
					shown += line + "\n";
				started?.Invoke();
				phone.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
				phone.StandardInput.Close();
				shown += phone.StandardOutput.ReadToEnd();
				phone.WaitForExit();
				return shown.Split(new[] { "\n$ " }, StringSplitOptions.None);
			}
		}

		public void Dispose()
		{
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
		}
	}
}

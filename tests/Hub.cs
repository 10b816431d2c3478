using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace Balanca.Tests
{
	/// <summary>The hub stand-in, started from its start command on a free port, with a data folder of the test's own.</summary>
	sealed class Hub : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "hub-" + Guid.NewGuid());
		public readonly string Url;
		readonly Process hub;

		public Hub()
		{
			var free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Url = "http://127.0.0.1:" + port;
			hub = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Hub.exe")}\" {port} \"{Folder}\"") {
				UseShellExecute = false, RedirectStandardOutput = true
			});
			hub.StandardOutput.ReadLine();
		}

		public string Company => Path.Combine(Folder, "262");

		/// <summary>The commands that register a new phone with this hub, from the welcome page.</summary>
		public string[] Registration => new[] { "tap Configurar >>", "type 0 " + Url, "type 1 Balanca 01", "type 2 262", "tap Salvar", "wait 3" };

		/// <summary>The same, then ana's login with her session kept, which ends on the main page.</summary>
		public string[] RegistrationAndLogin => Registration.Concat(new[] { "tap OK", "type 0 ana", "type 1 1234", "tap ENTRAR", "wait 2" }).ToArray();

		public void Stop()
		{
			if (!hub.HasExited)
				hub.Kill();
		}

		public void Dispose()
		{
			Stop();
			Directory.Delete(Folder, true);
		}
	}
}

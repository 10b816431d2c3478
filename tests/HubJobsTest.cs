/*
 * Runs the app against a hub process to test registration, online login, data download and report
 * upload. Most tests open a Hub and a Phone in using blocks, so the hub process and both temporary
 * folders are gone when the test ends. Phone.Run answers one screen per step: index 0 is what the
 * app shows at start, and index i is the screen after command i.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace Balanca.Tests
{
	public class RegistrationTest
	{
		[Fact]
		public void RegistrationSavesTheDeviceAndTheCompanysUsersThenGoesToLogin()
		{
			using (var hub = new Hub())
			using (var phone = new Phone())
			{
				// Registration has six commands, so index Length is the screen after its closing
				// wait: the success alert over the login page.
				string shown = phone.Run(hub.Registration)[hub.Registration.Length];
				Assert.Contains("[alert] Balança: Dispositivo configurado com sucesso", shown);
				Assert.Contains("[button] ENTRAR", shown);
				Assert.Contains($"[image {phone.AppFolder}/files/logo.png]", shown);
				// The typed base address is saved with the service path appended.
				Assert.Equal(hub.Url + "/WS_DratevikHub.asmx?wsdl", phone.Preference("serverURL"));
				Assert.Equal("Balanca 01", phone.Preference("DEV_NAME"));
				Assert.Equal("262", phone.Preference("CD_EMPR"));
				Assert.Equal("1", phone.Preference("DEV_USER_ID"));
				// The serial the phone keeps must match the first line the hub wrote for device 1.
				Assert.Equal(File.ReadAllLines(Path.Combine(hub.Company, "dispositivos", "1", "dispositivo.txt"))[0], phone.Preference("DEV_SERIAL_IMEI"));
				// The company's users come down from the hub at registration and are saved to
				// users.dat.
				Assert.Contains("<dcrLogin>bruno</dcrLogin>", File.ReadAllText(Path.Combine(phone.AppFolder, "files", "users.dat")));
			}
		}

		[Fact]
		public void RegistrationShowsWhyItFailed()
		{
			using (var hub = new Hub())
			using (var phone = new Phone())
			{
				string[] shown = phone.Run("tap Configurar >>", "type 0 " + hub.Url, "tap Salvar", "type 1 Balanca 01", "type 2 999", "tap Salvar", "wait 2",
					"tap OK", "type 0 http://", "type 2 262", "tap Salvar", "tap OK", "type 0 http://127.0.0.1:9", "tap Salvar", "wait 1",
					"tap OK", "type 2 1.5", "tap Salvar");
				Assert.Contains("[entry 1] Nome deste aparelho:  (focused)", shown[3]);
				Assert.Contains("[alert] Erro: Erro de configuração", shown[7]);
				Assert.Contains("[alert] Erro: Endereço do servidor inválido", shown[11]);
				Assert.Contains("[alert] Erro: Erro de conexão com o servidor", shown[15]);
				Assert.Contains("[alert] Erro: Erro de configuração", shown[18]);
				// No failed attempt leaves a device folder on the hub.
				Assert.False(Directory.Exists(Path.Combine(hub.Company, "dispositivos")));
			}
		}
	}

	public class OnlineLoginTest
	{
		[Fact]
		public void OnlineLoginTakesTheUsersFromTheHubFirst()
		{
			using (var hub = new Hub())
			using (var phone = new Phone())
			{
				phone.Run(hub.Registration);
				string users = Path.Combine(hub.Company, "usuarios.xml");
				// Renames the hub's user after registration, so carla can log in only if the app
				// fetches users from the hub before checking users.dat.
				File.WriteAllText(users, File.ReadAllText(users).Replace("Bruno Lima", "Carla Dias").Replace(">bruno<", ">carla<"));
				string[] shown = phone.Run("type 0 carla", "type 1 5678", "tap ENTRAR", "wait 2");
				Assert.Contains("ONLINE", shown[0]);
				Assert.Contains("Olá, Carla Dias", shown[4]);
			}
		}

		[Fact]
		public void OnlineLoginShowsTheUsersDownloadFailure()
		{
			using (var hub = new Hub())
			using (var phone = new Phone())
			{
				phone.Run(hub.Registration);
				// With the device folder gone, the hub refuses this phone's request for users.
				Directory.Delete(Path.Combine(hub.Company, "dispositivos"), true);
				Assert.Contains("[alert] Erro: Erro ao baixar os usuários", phone.Run("type 0 ana", "type 1 1234", "tap ENTRAR", "wait 2")[4]);
			}
		}
	}

	public class TransferTest
	{
		[Fact]
		public void DownloadSavesTheLatestDataZipAndItsDate()
		{
			using (var hub = new Hub())
			using (var phone = new Phone())
			{
				phone.Run(hub.RegistrationAndLogin);
				// Index 2 is the screen after the wait.
				string shown = phone.Run("tap Baixar dados", "wait 2")[2];
				Assert.Contains("[alert] Balança: Dados baixados com sucesso", shown);
				Assert.Contains("Último download: ", shown);
				using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(phone.Folder, "sdcard", "Balança", "imported", "dados.zip")))
					Assert.Equal("produtos.csv", zip.Entries.Single().Name);

				// Once the hub process is killed, the same button reaches nothing and reports a
				// connection error.
				hub.Stop();
				Assert.Contains("[alert] Erro: Erro de conexão com o servidor", phone.Run("tap Baixar dados", "wait 1")[2]);
			}
		}

		[Fact]
		public void CancelledDownloadIgnoresTheHubsLateAnswer()
		{
			// A listener that accepts calls but never answers, used instead of a Hub so the
			// download stays pending.
			var slowHub = new TcpListener(IPAddress.Loopback, 0);
			slowHub.Start();
			DropEachCallLater(slowHub);
			string server = $"<string name=\"serverURL\">http://127.0.0.1:{((IPEndPoint)slowHub.LocalEndpoint).Port}/WS_DratevikHub.asmx?wsdl</string>";
			// Preferences are written directly, pointing the app at the listener's port with a
			// kept session, so the app opens on the main page.
			using (var phone = new Phone("<string name=\"FRIST_LAUNCH\">false</string>" + server + Phone.KeptSession))
			{
				// The 8-second wait outlasts the 6-second drop, so a late failure left unignored
				// would show as an alert in index 3.
				string[] shown = phone.Run("tap Baixar dados", "tap Cancelar", "wait 8");
				Assert.Contains("[dialog] Baixando: Baixando os últimos dados... [Cancelar]", shown[1]);
				Assert.DoesNotContain("[dialog]", shown[2]);
				Assert.DoesNotContain("[alert]", shown[3]);
			}
			// Stopping the listener makes the pending accept throw, which ends DropEachCallLater
			// through its catch.
			slowHub.Stop();
		}

		/// <summary>Takes each call and drops it six seconds later, without an answer.</summary>
		static async void DropEachCallLater(TcpListener hub)
		{
			try
			{
				while (true)
				{
					TcpClient call = await hub.AcceptTcpClientAsync();
					// The delay is not awaited, so the loop goes back to accepting while earlier
					// calls are still held open.
					_ = Task.Delay(6000).ContinueWith(t => call.Close());
				}
			}
			catch (Exception)
			{
				// The listener has stopped.
			}
		}

		[Fact]
		public void UploadSendsEachReportZipThenDeletesIt()
		{
			using (var hub = new Hub())
			using (var phone = new Phone())
			{
				phone.Run(hub.RegistrationAndLogin);
				string exported = Path.Combine(phone.Folder, "sdcard", "Balança", "exported");
				File.WriteAllText(Path.Combine(exported, "a.zip"), "relatório a");
				File.WriteAllText(Path.Combine(exported, "b.zip"), "relatório b");
				string[] shown = phone.Run("tap Enviar relatórios", "wait 2");
				Assert.Contains("2 relatórios para enviar", shown[0]);
				Assert.Contains("[alert] Enviar relatórios: Envio concluído", shown[2]);
				Assert.Empty(Directory.GetFiles(exported, "*.zip"));
				// OrderBy is needed because GetFiles gives no set order, and the names the hub
				// saves under are not checked.
				Assert.Equal(new[] { "relatório a", "relatório b" },
					Directory.GetFiles(Path.Combine(hub.Company, "dispositivos", "1"), "*.zip").Select(File.ReadAllText).OrderBy(t => t));

				File.WriteAllText(Path.Combine(exported, "c.zip"), "relatório c");
				// c.zip exists when the app starts, so the upload button is enabled; the action
				// deletes it after the first page, so the tap finds no report.
				shown = phone.Run(() => File.Delete(Path.Combine(exported, "c.zip")), "tap Enviar relatórios");
				Assert.Contains("[button] Enviar relatórios [image ic_box_upload_green]", shown[0]);
				Assert.Contains("[alert] Enviar relatórios: Nenhum relatório para enviar", shown[1]);
			}
		}
	}
}

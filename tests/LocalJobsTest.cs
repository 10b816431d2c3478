/*
 * Tests the app's local behaviour, with no hub process running. State is seeded through Phone's
 * constructor: Configured marks the first launch done and sets a server address, KeptSession keeps
 * the user logged in, and Ana is a stored user. Each Run starts a new app process over the same
 * folder, so it sees whatever earlier runs saved.
 */
using System.IO;
using Xunit;

namespace Balanca.Tests
{
	public class StartTest
	{
		[Fact]
		public void StartShowsWelcomeOnFirstLaunchThenLoginThenHomeForAKeptSession()
		{
			using (var phone = new Phone())
			{
				// With no preferences the app shows the welcome page, and starting it also creates
				// both data folders.
				Assert.Contains("Bem-vindo!", phone.Run()[0]);
				Assert.True(Directory.Exists(Path.Combine(phone.Folder, "sdcard", "Balança", "imported")));
				Assert.True(Directory.Exists(Path.Combine(phone.Folder, "sdcard", "Balança", "exported")));
			}
			using (var phone = new Phone(Phone.Configured))
				Assert.Contains("[button] ENTRAR", phone.Run()[0]);
			using (var phone = new Phone(Phone.Configured + Phone.KeptSession))
				Assert.Contains("== Início ==", phone.Run()[0]);
		}

		[Fact]
		public void WelcomeButtonJumpsToTheSettingsPage()
		{
			using (var phone = new Phone())
				Assert.Contains("== Configurações ==", phone.Run("tap Configurar >>")[1]);
		}

		[Fact]
		public void LabelsShowOfflineWhenTheHubDoesNotAnswer()
		{
			// No hub answers at the configured address, so both the main page and the login page
			// reached after Sim show OFFLINE.
			using (var phone = new Phone(Phone.Configured + Phone.KeptSession, Phone.Ana))
			{
				string[] shown = phone.Run("tap Sair", "tap Sim");
				Assert.Contains("OFFLINE", shown[0]);
				Assert.Contains("[button] ENTRAR", shown[2]);
				Assert.Contains("OFFLINE", shown[2]);
			}
		}
	}

	public class LoginTest
	{
		[Fact]
		public void LoginKeepsTheSessionOnlyWhenAsked()
		{
			using (var phone = new Phone(Phone.Configured, Phone.Ana))
			{
				// Toggling the switch turns the kept session off, so the next run starts at login
				// with the name filled in. The second login leaves the switch alone, so the third
				// run opens the main page.
				Assert.Contains("Olá, Ana Souza", phone.Run("type 0 ana", "type 1 1234", "toggle 0", "tap ENTRAR")[4]);
				Assert.Contains("[entry 0] : ana", phone.Run("type 1 1234", "tap ENTRAR")[0]);
				Assert.Contains("== Início ==", phone.Run()[0]);
			}
		}

		[Fact]
		public void LoginRefusesAnEmptyFieldAndAWrongPassword()
		{
			using (var phone = new Phone(Phone.Configured, Phone.Ana))
			{
				// An empty password only moves focus to its field (index 2). The wrong one raises
				// an alert (index 4), and OK returns focus to a cleared field (index 5).
				string[] shown = phone.Run("type 0 ANA", "tap ENTRAR", "type 1 4321", "tap ENTRAR", "tap OK");
				Assert.Contains("[entry 1] :  (focused)", shown[2]);
				Assert.DoesNotContain("[alert]", shown[2]);
				Assert.Contains("[alert] Balança: Usuário ou senha incorretos", shown[4]);
				Assert.Contains("[entry 1] :  (focused)", shown[5]);
			}
		}

		[Fact]
		public void LoginWithoutStoredUsersShowsItsAlert()
		{
			using (var phone = new Phone(Phone.Configured))
				Assert.Contains("[alert] Balança: Erro ao ler os dados dos usuários", phone.Run("type 0 ana", "type 1 1234", "tap ENTRAR")[3]);
		}
	}

	public class HomeTest
	{
		[Fact]
		public void SideMenuSwitchesPagesAndBackAsksToLeave()
		{
			using (var phone = new Phone(Phone.Configured + Phone.KeptSession))
			{
				string[] shown = phone.Run("menu", "tap Configurações", "menu", "tap Início", "back", "tap Não");
				Assert.Contains("[item] Configurações", shown[1]);
				// The settings field shows the saved address without the service path that
				// registration appends.
				Assert.Contains("[entry 0] http://servidor: http://localhost:9", shown[2]);
				Assert.Contains("[button] Baixar dados", shown[4]);
				Assert.Contains("[alert] Sair: Deseja realmente sair? [Sim] [Não]", shown[5]);
				Assert.Contains("== Início ==", shown[6]);
				Assert.DoesNotContain("[alert]", shown[6]);
			}
		}

		[Fact]
		public void LeaveClearsTheKeptSession()
		{
			using (var phone = new Phone(Phone.Configured + Phone.KeptSession))
			{
				// Sim leads to the login page at index 2, and the next run starts there as well,
				// so the kept session was removed from the preferences.
				Assert.Contains("[button] ENTRAR", phone.Run("tap Sair", "tap Sim")[2]);
				Assert.Contains("[button] ENTRAR", phone.Run()[0]);
			}
		}

		[Fact]
		public void MainPageShowsTheVersionFromTheManifest()
		{
			using (var phone = new Phone(Phone.Configured + Phone.KeptSession))
				Assert.Contains("Versão 1.0", phone.Run()[0]);
		}

		[Fact]
		public void MainPageWithoutServerAlertsThenOpensSettings()
		{
			// No serverURL is saved, so the main page alerts at once and OK opens the settings
			// page.
			using (var phone = new Phone("<string name=\"FRIST_LAUNCH\">false</string>" + Phone.KeptSession))
			{
				string[] shown = phone.Run("tap OK");
				Assert.Contains("[alert] Erro de configuração: Servidor não configurado.", shown[0]);
				Assert.Contains("== Configurações ==", shown[1]);
			}
		}

		[Fact]
		public void RenderersGiveReportButtonsTheirBackgroundAndTheMenuAThirdOfTheScreen()
		{
			using (var phone = new Phone(Phone.Configured + Phone.KeptSession))
			{
				string[] shown = phone.Run("menu");
				Assert.Contains("[button] Baixar dados [image ic_box_download] background stockReportBlue", shown[0]);
				// With no reports in the exported folder, the upload button is disabled with a
				// gray icon; test 225 shows it green when a report exists.
				Assert.Contains("[button] Enviar relatórios (disabled) [image ic_box_upload_gray] background stockReportRed", shown[0]);
				// 360 of 1080 px is the third of the screen width that the menu renderer gives.
				Assert.Contains("[side menu, 360 of 1080 px wide]", shown[1]);
			}
		}
	}
}

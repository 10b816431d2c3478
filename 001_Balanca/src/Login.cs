/*
 * A login page that checks a typed username and password against a user list read from a local
 * file. When the last connectivity report was online, it first asks a web service for users. The
 * constructor builds the layout and starts a connectivity task, which keeps the logarOnline flag
 * and the status label current. It also starts a background task that loads the saved logo path
 * and last username onto the UI thread. The button and the password entry's Completed event both
 * go to login. A match saves session preferences and calls goToHome on the ILoginManager.
 */
using Balanca.DependencyServices;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Balanca.Resx;

using Xamarin.Forms;

namespace Balanca
{
	public class Login : ContentPage
	{
		Entry eLogin, eSenha;
		Label labelNetworkStatus;
		ILoginManager app;

		Switch saveLoginData;
		private string obtemHashSenha(String pass)
		{
			// The typed password is trimmed and hashed, and the result must equal the stored
			// dcrSenha exactly.
			return DependencyService.Get<iHash>().generateMD5 (pass.Trim ());
		}
		public Login()
		{
			NavigationPage.SetHasNavigationBar (this, false);
			eLogin = new Entry {				
				HorizontalOptions = LayoutOptions.FillAndExpand,
				PlaceholderColor = Color.White,
				TextColor = Color.White,
				BackgroundColor = Color.FromRgba(255, 255, 255, 0.15),
			};
			eSenha = new Entry {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsPassword = true,
				TextColor = Color.White,
				BackgroundColor = Color.FromRgba(255, 255, 255, 0.15),
			};
			eLogin.Completed += (object sender, EventArgs args) => 
			{
				eSenha.Focus();
			};
			eSenha.Completed += login;

			labelNetworkStatus = new Label {
				VerticalOptions = LayoutOptions.EndAndExpand,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};
			Image logoImage = new Image {
				Source = "logo_dratevik",
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
			};

			// changeLabelNetworkStatus is the callback through which the task from
			// App.getTaskConnection reports connectivity.
			Task.Run (App.getTaskConnection (changeLabelNetworkStatus));

			// Preferences are read off the UI thread, and the controls are then updated through
			// BeginInvokeOnMainThread.
			Task.Run (() => {
				var prefs = DependencyService.Get<iPreferenciasLocais> ();

				var imagePath = prefs.obtemPreferencia (Constantes.URL_IMAGE, "");
				var lastLogged = prefs.obtemPreferencia (Constantes.USERNAME, "");

				// An empty or missing saved path falls back to the bundled logo.
				ImageSource source = String.IsNullOrEmpty(imagePath) ? "logo_dratevik" : ImageSource.FromFile (imagePath);

				Device.BeginInvokeOnMainThread(() => {
					logoImage.Source = source;
					eLogin.Text = lastLogged;
				});
			});

			var buttonLogin = new Button {
				Text = AppResources.login.ToUpper(),
				TextColor = Color.White,
				BackgroundColor = Constantes.azulDestaque
			};

			saveLoginData = new Switch { 
				IsToggled = true,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};

			buttonLogin.Clicked += login;

			BackgroundImage = "bg_dratevik";
			Content = new StackLayout { 
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Padding = 8,
				Spacing = 0,
				Children = {
					new Frame { Padding = new Thickness(30, 50), Content = logoImage },//logo
					new StackLayout { 
						Padding = 35,
						HorizontalOptions = LayoutOptions.FillAndExpand,
						VerticalOptions = LayoutOptions.EndAndExpand,
						Children = {
							new Label { HorizontalOptions = LayoutOptions.Start, Text = AppResources.user, TextColor = Color.White},
							eLogin,
							new Label { HorizontalOptions = LayoutOptions.Start, Text = AppResources.password, TextColor = Color.White},
							eSenha,
							new StackLayout { 
								Orientation = StackOrientation.Horizontal,
								Children = { 
									new Label { HorizontalOptions = LayoutOptions.Start, Text = AppResources.autoLogin, TextColor = Color.White},
									saveLoginData
								}
							},
							new Frame{ Padding = new Thickness(0, 10)},
							buttonLogin
						}
					},					
					new Frame { Padding = new Thickness(0, 25) },
					labelNetworkStatus
				}
			};
		}

		private void login(object sender, EventArgs e)
		{
			// Each empty field gets focus and stops the attempt, the username field before the
			// password field.
			if (String.IsNullOrEmpty (eLogin.Text)) {
				eLogin.Focus ();
				return;
			}
			if (String.IsNullOrEmpty (eSenha.Text)) {
				eSenha.Focus ();
				return;
			}

			// logarOnline starts false, so any attempt made before the first connectivity report
			// takes the local path.
			if (logarOnline) {
				carregaDadosDeMetodoLogin ();
			} else {
				logar (sender, e);
			}
		}

		public Login(ILoginManager app):this() 
		{
			// This is the only place app is set, and logar relies on it for goToHome.
			this.app = app;
		}


		bool logarOnline = false;

		private void changeLabelNetworkStatus(bool isConnected)
		{
			logarOnline = isConnected;
			labelNetworkStatus.Text = isConnected ? AppResources.online.ToUpper() : AppResources.offline.ToUpper();
			labelNetworkStatus.TextColor = isConnected ? Color.White : Color.Gray;
		}

		
		async void logar(object sender, EventArgs e)
		{
			try{
				var ctrl = DependencyService.Get<iControleArquivo>();
				var prefs = DependencyService.Get<iPreferenciasLocais> ();

				List<Usuario> usuarios = ctrl.obtemUsuariosDeArquivo();

				if(usuarios.Count == 0){
					await DisplayAlert(AppResources.appName, AppResources.noLocalUserDatabase, AppResources.ok);
					return;
				}

				foreach (var usuario in usuarios) {
					// Usernames match without regard to case, while password hashes must match
					// exactly. The first matching user wins.
					if (usuario.dcrLogin.ToUpper().Equals(eLogin.Text.ToUpper()) && usuario.dcrSenha.Equals(obtemHashSenha(eSenha.Text)))
					{

						// KEEP_SESSION is stored as "TRUE" when the switch is on and as an empty
						// string when it is off.
						if(saveLoginData.IsToggled){
							prefs.salvaPreferencia (Constantes.KEEP_SESSION, "TRUE");
						}
						else 
						{
							prefs.salvaPreferencia (Constantes.KEEP_SESSION, "");
						}

						prefs.salvaPreferencia (Constantes.USERNAME, usuario.dcrLogin);
						prefs.salvaPreferencia (Constantes.CD_USUARIO, usuario.cdUsuario+"");
						prefs.salvaPreferencia (Constantes.DSC_USUARIO, usuario.dcrUsuario);
						app.goToHome();
						return;
					}
				}

				// Reached only when no user matches. The password field is cleared and focused for
				// another try.
				await DisplayAlert(AppResources.appName, AppResources.userOrPassIncorrect, AppResources.ok);
				eSenha.Text = "";
				eSenha.Focus();

			}catch(Exception)
			{ 
				// The error alert is posted to the main thread and is not awaited.
				Device.BeginInvokeOnMainThread(()=>{
					DisplayAlert(AppResources.appName, AppResources.erroReadUserData, AppResources.ok);
				});
			}
		}

		private void carregaDadosDeMetodoLogin()
		{
			iDialog dialog = DependencyService.Get<iDialog> ();
			iPreferenciasLocais prefs = DependencyService.Get<iPreferenciasLocais> ();
			// NewInstance gives each attempt its own service object, so the handlers added below
			// belong to this attempt alone.
			iWS ws = DependencyService.Get<iWS> (DependencyFetchTarget.NewInstance);

			bool canceled = false;

			// Cancelling only sets a flag. The request still runs, but a later success no longer
			// calls logar.
			EventHandler cancelHandler = (e, args) => {
				canceled = true;
			};

			dialog.showMessage (AppResources.login, AppResources.loging, cancelHandler);
			ws.onConfigurationSucceded += (sender, args) => {
				if (canceled == false) 
				{
					// Because logar is async void, hideMessage runs once logar returns or reaches
					// its first await.
					logar(sender, args);					
					dialog.hideMessage ();
				}
			};

			// On a download failure the dialog is closed and an alert is shown. No local login is
			// attempted.
			ws.onGetUserError += (sender, args) => {
				dialog.hideMessage ();
				DisplayAlert (AppResources.error, AppResources.errorDownloadUsers, AppResources.ok);
			};
			ws.getUsers (RegistroHUB.createFromPreferenciasLocais ());
		}
	}

}

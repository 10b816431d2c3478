/*
 * Edits the server URL, device name and company code, then registers the device through an iWS
 * object. salva validates the fields and swaps the shared Constantes.SERVER_URL_VALUE before
 * asking the service to configure. Results come back only through the four iWS events, whose
 * handlers save preferences and the user list off the main thread. Afterwards they hide the
 * progress dialog and alert on the main thread. On the first launch, a successful registration
 * also marks the app as launched and moves to login.
 */
using Balanca.Resx;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Balanca
{
    public class Configuracoes : ContentPage
    {
        /// <summary>
        /// Holds SERVER_URL_VALUE from before salva replaced it, so the catch in
        /// atualizaInformacoesNoServidor can restore it.
        /// </summary>
        string oldServerValue;
        ILoginManager mainPage;

        iWS wsReference;

        Entry deviceNameInput;
        Entry serverPathInput;
        Entry codEmpresaInput;

        public Configuracoes() : this(null)
        {
            
        }

        public Configuracoes(ILoginManager mainPage)
        {
            
            iPreferenciasLocais pLocais = DependencyService.Get<iPreferenciasLocais>();
            // NewInstance gives this page its own iWS object, so the handlers attached below
            // listen only to requests made from this page.
            wsReference = DependencyService.Get<iWS>(DependencyFetchTarget.NewInstance);

            this.mainPage = mainPage;

            Title = AppResources.config;

            serverPathInput = new Entry {  Placeholder = AppResources.hintURL, Text = pLocais.obtemPreferencia(Constantes.SERVER_URL, "http://").Replace(Constantes.URL_POSFIX,"") };            
            deviceNameInput = new Entry { Placeholder = AppResources.hintDevice , Text = pLocais.obtemPreferencia(Constantes.DEVICE_NAME,"") } ;
            codEmpresaInput = new Entry { Placeholder = AppResources.hintCod, Keyboard = Keyboard.Numeric, Text = pLocais.obtemPreferencia(Constantes.COD_EMPRESA, "") };

            // Buttons
            ButtonRelatorioOperation saveButton = new ButtonRelatorioOperation(TipoBotao.Download) { Text = AppResources.save, TextColor = Constantes.AZUL , HeightRequest = 50};
            
            serverPathInput.Completed+= delegate { deviceNameInput.Focus(); };
            deviceNameInput.Completed+= delegate { codEmpresaInput.Focus(); };
            // Return on the last field saves, like the button does.
            codEmpresaInput.Completed += salva;

            wsReference.onConfigurationError += registoErroConfiguracao;
            wsReference.onGetUserError += getUserErro;
            wsReference.onRegistroCompleted += registroHubSucedido;
            wsReference.onConfigurationSucceded += registroSucesso;

            saveButton.Clicked += salva;

            Content = new StackLayout
            {
                Padding = 8,
                Children =
                {
                    new Label { Text =  AppResources.serverUrl},
                    serverPathInput,
                    new Label { Text = AppResources.deviceName },
                    deviceNameInput,
                    new Label { Text = AppResources.cdEmpresa },
                    codEmpresaInput,
                    saveButton
                }
            };
        }

        private void getUserErro(object sender, EventArgs e)
        {
            DependencyServices.iDialog dialogRef = DependencyService.Get<DependencyServices.iDialog>();
            Device.BeginInvokeOnMainThread(() =>
            {
                dialogRef.hideMessage();
                DisplayAlert(AppResources.error, AppResources.errorDownloadUsers, AppResources.ok);
            });
        }

        /// <summary>
        /// Persists the configuration. The company code, serial and ID come from the server
        /// response, not from the inputs. The writes run on a worker thread, and the first-launch
        /// check waits until they finish.
        /// </summary>
        private async void registroHubSucedido(object sender, EventArgs args)
        {
            iPreferenciasLocais preferenciasLocais = DependencyService.Get<iPreferenciasLocais>();
            DependencyServices.iDialog dialogRef = DependencyService.Get<DependencyServices.iDialog>();

            Model.ConfigArgs response = (Model.ConfigArgs)args;

            await Task.Run(() => {
                preferenciasLocais.salvaPreferencia(Constantes.SERVER_URL, Constantes.SERVER_URL_VALUE);
                preferenciasLocais.salvaPreferencia(Constantes.DEVICE_NAME, deviceNameInput.Text);
                preferenciasLocais.salvaPreferencia(Constantes.COD_EMPRESA, response.dados.cdEmpresa.ToString());
                preferenciasLocais.salvaPreferencia(Constantes.DEVICE_SERIAL, response.dados.deviceSerial);
                preferenciasLocais.salvaPreferencia(Constantes.DEVICE_ID, response.dados.deviceID);
            });

            // Only while FRIST_LAUNCH is still empty; on later saves the user stays on this page.
            if (string.IsNullOrEmpty(preferenciasLocais.obtemPreferencia(Constantes.FRIST_LAUNCH, "")))
            {
                preferenciasLocais.salvaPreferencia(Constantes.FRIST_LAUNCH, "false");
                mainPage.gotoLogin();
            }
        }

        /// <summary>
        /// Checks the fields in screen order and stops at the first empty one, which takes focus.
        /// </summary>
        private void salva(object sender, EventArgs e)
        {
            if (!validaCampo(serverPathInput))
                return;

            if (!validaCampo(deviceNameInput))
                return;

            if (!validaCampo(codEmpresaInput))
                return;

            oldServerValue = Constantes.SERVER_URL_VALUE;
            // The new URL goes into the shared value before the request; oldServerValue keeps the
            // old one for rollback.
            Constantes.SERVER_URL_VALUE = serverPathInput.Text + Constantes.URL_POSFIX;

            string nomeDispositivo = deviceNameInput.Text;
            string codEmpresa = codEmpresaInput.Text;

            atualizaInformacoesNoServidor(wsReference, nomeDispositivo, codEmpresa);
        }

        private async void registroSucesso(object sender, EventArgs args)
        {
            DependencyServices.iDialog dialogRef = DependencyService.Get<DependencyServices.iDialog>();
            
            Model.ConfigArgs response = (Model.ConfigArgs)args;

            // Writes the user list away from the main thread. The alert below waits until the
            // write returns.
            await Task.Run( () => { salvaUsuariosArquivo(response.usuarios); });
                         
            Device.BeginInvokeOnMainThread(() =>
            {
                dialogRef.hideMessage();
                DisplayAlert(AppResources.appName, AppResources.succefulConfigured, AppResources.ok);
            });
        }

        private  void registoErroConfiguracao(object sender, EventArgs e)
        {           
            DependencyServices.iDialog dialogRef = DependencyService.Get<DependencyServices.iDialog>();
            
            Device.BeginInvokeOnMainThread(() =>
            {
                dialogRef.hideMessage();

                // The service passes the exception as sender, so a WebException picks the network
                // message.
                if (sender is System.Net.WebException)
                    DisplayAlert(AppResources.error,  AppResources.web_Error, AppResources.ok);
                else
                    DisplayAlert(AppResources.error,  AppResources.config_Error, AppResources.ok);
            });
        }


        /// <summary>
        /// Shows the progress dialog and starts configuration. The dialog is hidden later by
        /// whichever iWS event handler runs, or here when this call throws.
        /// </summary>
        private void atualizaInformacoesNoServidor(iWS wsReference, string nomeDispositivo, string codEmpresa)
        {
            DependencyServices.iDialog dialogRef = DependencyService.Get<DependencyServices.iDialog>();
            iPreferenciasLocais preferenciasLocais = DependencyService.Get<iPreferenciasLocais>();
            
            try
            {
                Device.BeginInvokeOnMainThread(() => { dialogRef.showMessage(); });
                // "0042" gives 42. Text such as "12a" throws FormatException, and "99999999999"
                // throws OverflowException; both end in the config_Error alert.
                int iCdEmpresa = Int32.Parse(codEmpresa);
                wsReference.configureDevice(nomeDispositivo, iCdEmpresa);
            }
            catch(Exception exce)
            {
                // Restores the URL on any failure; a malformed URL gets its own alert, any other
                // error the configuration one.
                Constantes.SERVER_URL_VALUE = oldServerValue;
                Device.BeginInvokeOnMainThread(() => {
                    dialogRef.hideMessage();
                });
                
                // Only UriFormatException gets the invalid-URL message.
                if (exce is UriFormatException)
                {
                    DisplayAlert(AppResources.error, AppResources.invalid_url, AppResources.ok);
                }                 
                else
                    DisplayAlert(AppResources.error, AppResources.config_Error, AppResources.ok);
                
            }
        }

		/// <summary>
		/// Runs on a worker thread when called from registroSucesso, so the failure alert is sent
		/// to the main thread.
		/// </summary>
		public void salvaUsuariosArquivo(List<Usuario> usuarios)
        {
            iControleArquivo controle = DependencyService.Get<iControleArquivo>(DependencyFetchTarget.NewInstance);
            try
            {
                controle.salvaUsuariosEmArquivo(usuarios);
            }
            catch(Exception)
            {
                Device.BeginInvokeOnMainThread(() => {
                    DisplayAlert(AppResources.error, AppResources.erroReadUserData, AppResources.ok);
                });
            }
        }
        
        /// <summary>
        /// Only null or empty text fails; text made only of spaces passes.
        /// </summary>
        private bool validaCampo(Entry campo)
        {
            if(string.IsNullOrEmpty(campo.Text))
            {
                campo.Focus();
                return false;
            }

            return true;
        }
    }
}

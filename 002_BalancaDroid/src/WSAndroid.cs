/*
 * Sets a device up against the hub in two chained asynchronous calls. configureDevice registers
 * the device. When that completes, the handler saves the returned logo, raises onRegistroCompleted
 * and asks for the company's users with the same registration. The users are then written to a
 * file and onConfigurationSucceded is raised. A failure in either call raises onConfigurationError
 * or onGetUserError, with the exception as the sender, and ends the chain there. isConnected is a
 * separate probe that does not use the proxy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Android.App;
using Android.Content.PM;
using Balanca.Droid.wsHub;
using Balanca.Model;

[assembly: Xamarin.Forms.Dependency(typeof(Balanca.Droid.WSAndroid))]
namespace Balanca.Droid
{
    /// <summary>
    /// The hub client: device registration, the company's users and the hub's reachability.
    /// </summary>
    public class WSAndroid : iWS
    {
        public event EventHandler onConfigurationError;
        public event EventHandler onGetUserError;
        public event EventHandler onConfigurationSucceded;
        public event EventHandler onRegistroCompleted;

        /// <summary>
        /// Created once, so the two completed handlers are subscribed only once. Later calls reuse
        /// the proxy and only reset its Url, and every result comes back through those two
        /// handlers.
        /// </summary>
        private WS_DratevikHub wsHub;


        /// <summary>
        /// Points the proxy at the server URL; a malformed one throws a FormatException here.
        /// </summary>
        private WS_DratevikHub initializeWS()
        {
            // Parsed on every call, before the proxy is created. A changed SERVER_URL_VALUE
            // therefore reaches the next request, and a bad one throws without leaving a proxy
            // behind.
            string url = new Uri(Constantes.SERVER_URL_VALUE).AbsoluteUri;
            if (wsHub == null)
            {
                wsHub = new WS_DratevikHub() { Timeout = Constantes.timeout };
                wsHub.RegistraDispositivoCompleted += registroCompletado;
                wsHub.GetUsuariosCompleted += usuariosCompletado;
            }
            wsHub.Url = url;
            return wsHub;
        }


        public void configureDevice(string nomeDispositivo, int cdEmpresa)
        {
            initializeWS().RegistraDispositivoAsync(nomeDispositivo, cdEmpresa);
        }


        private void registroCompletado(object sender, RegistraDispositivoCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Result is not read on this path, because its getter rethrows the error.
                // Subscribers find the exception in the sender argument.
                onConfigurationError?.Invoke(e.Error, e);
                return;
            }

            // The logo reaches the disk before onRegistroCompleted, so its handlers can read it. A
            // string that is not Base64 throws FormatException here, before either event.
            salvaLogo(e.Result.logo);
            onRegistroCompleted?.Invoke(this, new ConfigArgs { dados = e.Result });
            getUsers(e.Result);
        }


        /// <summary>
        /// The company's logo goes to the app's private files, where the login page reads it.
        /// </summary>
        private void salvaLogo(string logo)
        {
            if (string.IsNullOrEmpty(logo))
            {
                return;
            }

            string caminho = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), Constantes.logo);
            File.WriteAllBytes(caminho, Convert.FromBase64String(logo));
            Xamarin.Forms.DependencyService.Get<iPreferenciasLocais>().salvaPreferencia(Constantes.URL_IMAGE, caminho);
        }


        public void getUsers(RegistroHUB dados)
        {
            initializeWS().GetUsuariosAsync(dados);
        }


        private void usuariosCompletado(object sender, GetUsuariosCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                onGetUserError?.Invoke(e.Error, e);
                return;
            }

            // A null result would throw ArgumentNullException here, before the file is written.
            List<Usuario> usuarios = new List<Usuario>(e.Result);
            Xamarin.Forms.DependencyService.Get<iControleArquivo>().salvaUsuariosEmArquivo(usuarios);
            onConfigurationSucceded?.Invoke(this, new ConfigArgs { usuarios = usuarios });
        }


        /// <summary>
        /// Tests reachability, not service health. It returns false only when no URL is set or the
        /// request fails without any response, such as a timeout after 3000 ms or a refused
        /// connection. An HTTP 404 or 500 still counts as connected. A malformed URL makes
        /// WebRequest.Create throw something other than WebException, which also gives false.
        /// </summary>
        public bool isConnected()
        {
            if (string.IsNullOrEmpty(Constantes.SERVER_URL_VALUE))
            {
                return false;
            }

            try
            {
                WebRequest request = WebRequest.Create(Constantes.SERVER_URL_VALUE);
                request.Timeout = 3000;
                request.GetResponse().Close();
                return true;
            }
            catch (Exception ex)
            {
                // An error page is an answer too: the hub is there.
                return (ex as WebException)?.Response != null;
            }
        }


        public string getApkVersion(bool versionName = false)
        {
            PackageInfo info = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);
            return versionName ? info.VersionName : info.VersionCode.ToString();
        }
    }
}

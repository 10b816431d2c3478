/*
 * Starts the app. Stored preferences choose the first page and supply the server URL. The app is
 * handed to pages as an ILoginManager, so they can switch the whole screen to home or to login.
 */
using Balanca.Resx;

using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Balanca
{
    public class App : Application, ILoginManager 
    {
        
        public App()
        {
            iControleArquivo iControle = DependencyService.Get<iControleArquivo>();
            iPreferenciasLocais iControlePreferencias = DependencyService.Get<iPreferenciasLocais>();


            // An empty FRIST_LAUNCH value means first launch; Configuracoes writes "false" there
            // after its first successful registration.
            bool firstTime = String.IsNullOrEmpty(iControlePreferencias.obtemPreferencia(Constantes.FRIST_LAUNCH, ""));
            bool isUserAlreadyLogged = !String.IsNullOrEmpty(iControlePreferencias.obtemPreferencia(Constantes.KEEP_SESSION, ""));

			Constantes.SERVER_URL_VALUE = iControlePreferencias.obtemPreferencia(Constantes.SERVER_URL, "");

            // Welcome carousel on first launch; otherwise home when KEEP_SESSION holds a value,
            // else login.
            Page toBeShown = !firstTime ? (!isUserAlreadyLogged ? (Page)new Login(this) : (Page)new HomeMaster(this))
												: (Page)new BoasVindasPage(this);
			MainPage = new NavigationPage(toBeShown);
			iControle.initDirectories();
		}

        public static Action getTaskConnection(Action<bool> changeLabelNetworkStatus)
        {
            // The returned action never ends: every 5000 ms it reads isConnected and hands the
            // result to the callback on the main thread.
            return async () =>
            {
                iWS wsReference = DependencyService.Get<iWS>();

                while (true)
                {
                    Device.BeginInvokeOnMainThread(() => { changeLabelNetworkStatus(wsReference.isConnected()); });
                    await Task.Delay(5000);
                }
            };
        }

        public  void goToHome()
        {
                        
            MainPage = new NavigationPage(new HomeMaster(this));
        }
               

        public void gotoLogin()
        {
            MainPage = new Login(this);
        }
    }

    
}

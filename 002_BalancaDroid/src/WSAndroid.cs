using System;
using System.Net;
using Android.App;
using Android.Content.PM;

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


        public void configureDevice(string nomeDispositivo, int cdEmpresa)
        {
            throw new NotImplementedException();
        }


        public void getUsers(RegistroHUB dados)
        {
            throw new NotImplementedException();
        }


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

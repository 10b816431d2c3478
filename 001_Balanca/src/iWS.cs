/*
 * Declares device configuration, user retrieval, a connectivity check and an APK version lookup,
 * with configuration and user-fetch outcomes reported through events rather than return values.
 */
using Balanca.Model;
using System;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace Balanca
{
    public interface iWS
    {
        void configureDevice(string nomeDispositivo, int cdEmpresa);
        void getUsers(RegistroHUB dados);
        bool isConnected();
        string getApkVersion(bool versionName = false);


        event EventHandler onConfigurationError;
        event EventHandler onGetUserError;
        event EventHandler onConfigurationSucceded;
        event EventHandler onRegistroCompleted;
    }
}

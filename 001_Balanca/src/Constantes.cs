/*
 * Holds preference keys, a file name, the shared server URL and timeout, and the app's colours.
 */
using System;

using Xamarin.Forms;

namespace Balanca
{
    public static class Constantes
    {
        public const string SERVER_URL = "serverURL";
        public const string APP_GROUP = "REM01";
        public const string DEVICE_NAME = "DEV_NAME";
        public const string COD_EMPRESA = "CD_EMPR";
        public const string DATA_LAST_DOWNLOAD = "ultimaDataBaixada";
        public const string URL_POSFIX = "/WS_DratevikHub.asmx?wsdl";
        public const string FRIST_LAUNCH = "FRIST_LAUNCH";
        public const string DEVICE_SERIAL = "DEV_SERIAL_IMEI";
        public const string DEVICE_ID = "DEV_USER_ID";
        public const string URL_IMAGE = "URL_IMAGE";
        public const string logo = "logo.png";

		public const string USERNAME = "USERNAME";
        public const string KEEP_SESSION = "KEEP_SESSION";

		public const string CD_USUARIO = "CD_USUARIO";
        public const string DSC_USUARIO = "DSC_USUARIO";

		public const string FILE_USERS = "users.dat";


		/// <summary>
		/// The only mutable member. It is loaded from preferences at startup, replaced by
		/// Configuracoes.salva, and restored there if the request fails.
		/// </summary>
		public static string SERVER_URL_VALUE;
        /// <summary>
        /// 45 seconds expressed in milliseconds: 45000.
        /// </summary>
        public static int timeout = (int)TimeSpan.FromSeconds(45).TotalMilliseconds;

        public static Color VERDE = Color.FromHex("4cad50");
        public static Color AZUL = Color.FromHex("34b2e0");
        public static Color azulDestaque = Color.FromHex("4d4dff");
    }
}

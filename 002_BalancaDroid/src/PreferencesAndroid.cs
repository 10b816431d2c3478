/*
 * Stores string preferences for the shared code in a single private Android SharedPreferences
 * file.
 */
using System.Runtime;
using Android.Runtime;
using Android.Content;
using Android.App;
using Balanca.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(Balanca.Droid.PreferencesAndroid))]
namespace Balanca.Droid
{
    public class PreferencesAndroid : iPreferenciasLocais
    {

        private ISharedPreferences sharedPreferences;

        public PreferencesAndroid()
        {
            // The file name is the literal text shown here, and every key is stored in that one
            // file.
            sharedPreferences = Application.Context.GetSharedPreferences("Constantes.SERVER_URL", FileCreationMode.Private);
        }

        /// <summary>
        /// Returns padrao when the key has never been saved.
        /// </summary>
        public string obtemPreferencia(string preferencia, string padrao = "")
        {
            return sharedPreferences.GetString(preferencia, padrao);
        }

        public void salvaPreferencia(string preferencia, string valor)
        {
            ISharedPreferencesEditor editor = sharedPreferences.Edit();
            editor.PutString(preferencia, valor);
            // Apply writes to disk asynchronously and, unlike Commit, returns no success result.
            editor.Apply();
        }
    }
}

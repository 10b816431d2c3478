/*
 * Android launcher activity, locked to portrait, that starts Xamarin.Forms and loads the shared
 * App.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Balanca.Droid
{
     [Activity(Label = "Balanca.Droid", Icon = "@drawable/icon", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsApplicationActivity

    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Forms.Init has to run before LoadApplication creates the App and its pages.
            Forms.Init(this, bundle);
            LoadApplication(new App());
        }
    }
}

/*
 * Shows one Android ProgressDialog at a time for the shared code. Each showMessage overload
 * dismisses a dialog that is still showing before creating a new one, and pd keeps the latest
 * dialog so that hideMessage and changeMessage act on it. None of the dialogs can be dismissed
 * with back or an outside touch, and only the first overload adds a cancel button.
 */
using System;
using Android.App;
using Balanca.DependencyServices;
using Balanca.Resx;
using Xamarin.Forms;
using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(Balanca.Droid.DialogAndroid))]
namespace Balanca.Droid
{
    public class DialogAndroid : iDialog
    {
        private ProgressDialog pd;


        /// <summary>
        /// The cancel button runs onCancel and then dismisses the dialog; onCancel must not be
        /// null.
        /// </summary>
        public void showMessage(string title, string message, EventHandler onCancel)
        {
            if (pd != null && pd.IsShowing)
            {
                hideMessage();
            }

            EventHandler<DialogClickEventArgs> handleOk = (sender, args) =>
            {
                onCancel(this, args);
                hideMessage();
            };

            pd = new ProgressDialog(Forms.Context);
            pd.SetMessage(message);
            pd.SetTitle(title);
            pd.SetCancelable(false);

            pd.SetButton(AppResources.cancel, handleOk);

            pd.Show();

        }


        public void showMessage(string title, string message)
        {
            if (pd != null && pd.IsShowing)
            {
                hideMessage();
            }

            pd = ProgressDialog.Show(Forms.Context, title, message, false, false);
        }

        public void showMessage()
        {
            if (pd != null && pd.IsShowing)
            {
                hideMessage();
            }

            pd = ProgressDialog.Show(Forms.Context, AppResources.loading, AppResources.plzWait_Config, false, false);
        }


        /// <summary>
        /// pd must already have been set by a showMessage call.
        /// </summary>
        public void hideMessage()
        {
            pd.Dismiss();
        }


        public void changeMessage(string message)
        {

            if (!pd.IsShowing)
            {
                return;
            }
            pd.SetMessage(message);
        }


       

    }
}

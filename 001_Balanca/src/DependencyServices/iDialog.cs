/*
 * Declares a dialog contract: show a message, optionally titled or with a cancel handler, change
 * its text, and hide it.
 */
using System;
using Xamarin.Forms;

namespace Balanca.DependencyServices
{
    public interface iDialog
    {
        void showMessage(string title, string message, EventHandler onCancel);
        void changeMessage(string message);
        void showMessage(string title, string message);
        void showMessage();
        void hideMessage();
    }
}

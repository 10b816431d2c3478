/*
 * Declares two navigation calls, one toward login and one toward home.
 */
using Xamarin.Forms;

namespace Balanca
{
    public interface ILoginManager
    {
        void gotoLogin();
        void goToHome();
    }
}

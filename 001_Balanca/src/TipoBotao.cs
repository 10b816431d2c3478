/*
 * Enumerates two button kinds: Download, with value 0, and Upload, with value 1.
 */
using Xamarin.Forms;

namespace Balanca
{
    public enum TipoBotao
    {
        Download,
        Upload
    }

}

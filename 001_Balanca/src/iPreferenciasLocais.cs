/*
 * Declares reading and writing named string preferences, where reads take a fallback value.
 */
using Xamarin.Forms;

namespace Balanca
{
    public interface iPreferenciasLocais
    {
        string obtemPreferencia(string preferencia, string padrao = "");
        void salvaPreferencia(string preferencia, string valor);
    }
}

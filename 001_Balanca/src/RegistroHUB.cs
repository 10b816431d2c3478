/*
 * Builds the registration data sent with downloads and uploads from stored local preferences. Only
 * deviceSerial, deviceID and cdEmpresa are filled, and missing preferences fall back to their
 * defaults.
 */
using System;
using Xamarin.Forms;

namespace Balanca
{
    public class RegistroHUB
    {
        public string deviceID { get; set; }
        public string regKeyERP { get; set; }
        public string deviceSerial;
        public string logo { get; set; }
        public int cdEmpresa { get; set; }

        public static RegistroHUB createFromPreferenciasLocais()
        {
            var gerenciadorPreferencias = DependencyService.Get<iPreferenciasLocais>();

            RegistroHUB reg = new RegistroHUB {
                deviceSerial = gerenciadorPreferencias.obtemPreferencia(Constantes.DEVICE_SERIAL, ""),
                deviceID = gerenciadorPreferencias.obtemPreferencia(Constantes.DEVICE_ID, ""),
                cdEmpresa = Int32.Parse(gerenciadorPreferencias.obtemPreferencia(Constantes.COD_EMPRESA, "262"))
            };

            return reg;
        }
    }
}

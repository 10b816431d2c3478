/*
 * Turns a device registration plus a dataset and method name into one XML element for the hub. The
 * root is named DownloadSync or Sync, which is the only difference between the two public methods.
 * It always holds six child elements in the same order: deviceID, deviceSerial, cdEmpresa,
 * regKeyERP, dataSet and metodo. Each call builds a new XmlDocument, and the element it returns
 * belongs to that document.
 */
using System.Xml;

namespace Balanca.crossPlatformClean.Util
{
    /// <summary>
    /// Builds the parameters that the hub reads for a download or an upload: the device's
    /// registration and the dataset and method to run.
    /// </summary>
    public static class Util
    {
        public static XmlNode createXmlParametersDownloadSync(RegistroHUB dados, string dataSet, string metodo)
        {
            return createXmlParameters("DownloadSync", dados, dataSet, metodo);
        }

        public static XmlNode createXmlParametersSync(RegistroHUB dados, string dataSet, string metodo)
        {
            return createXmlParameters("Sync", dados, dataSet, metodo);
        }

        private static XmlNode createXmlParameters(string operacao, RegistroHUB dados, string dataSet, string metodo)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement parametros = xmlDoc.CreateElement(operacao);
            xmlDoc.AppendChild(parametros);

            string[,] valores = {
                { "deviceID", dados.deviceID }, { "deviceSerial", dados.deviceSerial },
                { "cdEmpresa", dados.cdEmpresa.ToString() }, { "regKeyERP", dados.regKeyERP },
                { "dataSet", dataSet }, { "metodo", metodo }
            };
            for (int i = 0; i < valores.GetLength(0); i++)
            {
                // AppendChild returns the new child, so the text is set on that child. A null
                // value still yields its element, only with no text.
                parametros.AppendChild(xmlDoc.CreateElement(valores[i, 0])).InnerText = valores[i, 1] ?? "";
            }

            return parametros;
        }
    }
}

/*
 * Declares a data contract of nine members, each marked DataMember, including the two public
 * fields, so a DataContract serializer reads and writes all of them.
 */
using System.Runtime.Serialization;
using Xamarin.Forms;
using Balanca.DependencyServices;
using System.Resources;
using System.Net.NetworkInformation;
using Balanca.Resx;

namespace Balanca
{
    [DataContract]
    public class Usuario
    {
        [DataMember]
        public decimal cdUsuario { get; set; }

        [DataMember]
        public string dcrUsuario { get; set; }

        [DataMember]
        public string dcrLogin { get; set; }

        [DataMember]
        public string dcrSenha { get; set; }

        [DataMember]
        public string cdLanguage { get; set; }

        [DataMember]
        public string dcrEmail;

        /// <summary>
        /// Kept as a string, so serialization passes the text through unchanged and never parses a
        /// date.
        /// </summary>
        [DataMember]
        public string dtValidade;

        [DataMember]
        public bool flagLider { get; set; }

        [DataMember]
        public bool flagConfig { get; set; }

        /// <summary>
        /// The explicit empty constructor keeps a public parameterless way to create instances.
        /// </summary>
        public Usuario() {
        }
    }
}

/*
 * Hashes a string with MD5 over its bytes in the platform default encoding and returns the digest
 * as 32 uppercase hex characters, with BitConverter's dashes removed.
 */
using Balanca.DependencyServices;
using System;
using System.Text;
using Xamarin.Forms;
using Balanca;
using System.Security.Cryptography;

[assembly: Xamarin.Forms.Dependency(typeof(Balanca.Droid.HashAndroid))]
namespace Balanca.Droid
{
    class HashAndroid : iHash
    {
        public string generateMD5(string pass)
        {
            MD5 md5 = MD5.Create();
            Byte[] bytesToHash = System.Text.Encoding.Default.GetBytes(pass);
            return BitConverter.ToString(md5.ComputeHash(bytesToHash)).Replace("-", String.Empty);
        }
    }
}

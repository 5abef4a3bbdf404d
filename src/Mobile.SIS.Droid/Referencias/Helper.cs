/*
 * EncryptIt returns the Base64 text of the SHA-256 digest of the UTF-8 input, so the result is
 * one-way.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Mobile.SIS.Droid.Referencias
{
    public static class Helper
    {
        public static string EncryptIt(string texto)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(texto)));
        }
    }
}

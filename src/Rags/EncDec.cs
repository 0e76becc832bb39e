using System;
using System.IO;
using System.Security.Cryptography;

namespace Rags
{
    public static class EncDec
    {
        public static void Encrypt(MemoryStream data, string fileName, string key) { throw new NotImplementedException(); }
        public static void Decrypt(string fileName, ref MemoryStream outStream, ref CryptoStream cs, string key) { throw new NotImplementedException(); }
        public static string ComputeHash(string plainText, string algorithm, byte[] salt) { throw new NotImplementedException(); }
        public static bool VerifyHash(string plainText, string algorithm, string hash) { throw new NotImplementedException(); }
        public static string RagsZone(string seed) { throw new NotImplementedException(); }
    }
}

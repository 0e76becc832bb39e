using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Rags
{
    public static class EncDec
    {
        private static readonly byte[] KeySalt = Encoding.ASCII.GetBytes("Rags.EncDec");

        /// <summary>AES with key and IV derived from the key text.</summary>
        private static SymmetricAlgorithm Cipher(string key)
        {
            Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key, KeySalt, 1000);
            Aes aes = Aes.Create();
            aes.Key = derived.GetBytes(32);
            aes.IV = derived.GetBytes(16);
            return aes;
        }

        /// <summary>Writes the whole of data, encrypted, to fileName.</summary>
        public static void Encrypt(MemoryStream data, string fileName, string key)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            using (CryptoStream cs = new CryptoStream(fs, Cipher(key).CreateEncryptor(), CryptoStreamMode.Write))
            {
                data.WriteTo(cs);
            }
        }

        /// <summary>Decrypts fileName into outStream; cs is the decrypting stream, which the caller closes.</summary>
        public static void Decrypt(string fileName, ref MemoryStream outStream, ref CryptoStream cs, string key)
        {
            cs = new CryptoStream(new MemoryStream(File.ReadAllBytes(fileName)), Cipher(key).CreateDecryptor(), CryptoStreamMode.Read);
            cs.CopyTo(outStream);
        }

        /// <summary>Base64 of hash(text + salt) followed by the salt; a random salt when none is given.</summary>
        public static string ComputeHash(string plainText, string algorithm, byte[] salt)
        {
            if (salt == null)
            {
                salt = new byte[8];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(salt);
                }
            }
            using (HashAlgorithm hash = HashAlgorithm.Create(algorithm))
            {
                byte[] digest = hash.ComputeHash(Encoding.UTF8.GetBytes(plainText).Concat(salt).ToArray());
                return Convert.ToBase64String(digest.Concat(salt).ToArray());
            }
        }

        public static bool VerifyHash(string plainText, string algorithm, string hash)
        {
            byte[] stored;
            try
            {
                stored = Convert.FromBase64String(hash ?? string.Empty);
            }
            catch (FormatException)
            {
                return false;
            }
            int size;
            using (HashAlgorithm h = HashAlgorithm.Create(algorithm))
            {
                size = h.HashSize / 8;
            }
            return stored.Length > size && ComputeHash(plainText, algorithm, stored.Skip(size).ToArray()) == hash;
        }

        /// <summary>The seed is a hidden string; it is handed on unchanged.</summary>
        public static string RagsZone(string seed)
        {
            return seed;
        }
    }
}

/*
 * Holds license details and checks whether this machine is licensed. IsLicensed decrypts the lock
 * file in the user's application data folder, using this machine's network address as the key, and
 * deserializes a LockData from it. It accepts the lock only when its string_1 equals that same
 * address and its ExpirationDate is still ahead. Any exception along the way counts as not
 * licensed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace Rags
{
    [Serializable]
    public class LockData
    {
        public string email = string.Empty;
        public string string_0 = string.Empty;
        public DateTime registrationtime;
        public DateTime ExpirationDate;
        public string string_1 = string.Empty;
        public string VersionNumber = string.Empty;

        /// <summary>The address of the first working network card (by name), else of the first card; "" when there is none.</summary>
        public static string GetMacAddress()
        {
            // Loopback cards and cards with no address are skipped. Cards that are up sort first
            // because false orders before true, then cards sort by name, so with eth1 up and eth0
            // down, eth1 is picked.
            NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length > 0)
                .OrderBy(n => n.OperationalStatus != OperationalStatus.Up).ThenBy(n => n.Name, StringComparer.Ordinal).FirstOrDefault();
            return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
        }

        /// <summary>True only for the lock.lck that RegistrationForm writes: this machine's, unexpired.</summary>
        public static bool IsLicensed(bool bAtStartup, string licensePieces)
        {
            string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Rags", "lock.lck");
            if (!File.Exists(fileName))
            {
                return false;
            }
            try
            {
                string mac = GetMacAddress();
                MemoryStream ms = new MemoryStream();
                CryptoStream cs = null;
                EncDec.Decrypt(fileName, ref ms, ref cs, mac);
                cs.Close();
                // Rewinding puts the read position back at the first byte, where deserialization
                // has to begin.
                ms.Seek(0, SeekOrigin.Begin);
                LockData theLock = (LockData)new BinaryFormatter().Deserialize(ms);
                return theLock.string_1 == mac && theLock.ExpirationDate > DateTime.Now;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

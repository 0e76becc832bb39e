using System;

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

        public static string GetMacAddress() { throw new NotImplementedException(); }
        public static bool IsLicensed(bool bAtStartup, string licensePieces) { throw new NotImplementedException(); }
    }
}

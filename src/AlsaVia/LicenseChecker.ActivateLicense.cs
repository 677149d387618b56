using AlsaVia.FileSystem;
using System;

namespace AlsaVia
{
    static class LicenseChecker
    {
        public static bool ActivateLicense()
        {
            string licenseString = "";
            try
            {
                Licensing.Key = "file://" + licenseString;
                return true;
            }
            catch (InvalidOperationException ex)
            {
                if (ex.Message.Length > 0)
                    throw new LicenseException(ex.Message);
                else
                    return false;
            }
        }
    }

    internal class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }
}

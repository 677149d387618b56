using System;
using System.Reflection;

namespace AlsaVia
{
    internal class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }

    internal static class LicenseChecker
    {
        /// <summary>
        /// Returns true once the key is set. If the setter fails with an empty message, it returns
        /// false; any other message is rethrown as LicenseException.
        /// </summary>
        public static bool TryApplyLicenseKey()
        {
            var location = Assembly.GetExecutingAssembly().Location;
            try
            {
                Licensing.Key = "file://" + location;
                return true;
            }
            catch (InvalidOperationException invalidOperationException)
            {
                if (invalidOperationException.Message.Length != 0)
                    throw new LicenseException(invalidOperationException.Message);
                return false;
            }
        }
    }
}
